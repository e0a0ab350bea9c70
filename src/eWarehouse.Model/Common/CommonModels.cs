/*
 * Holds shared reference and lookup shapes: tenant connection details, companies and warehouses,
 * paged service-center and app-version lists, localization entries and language pickers. The paged
 * wrappers pair a list with TotalCount, and ServiceCenterList also carries PageNo and PageSize.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace eWarehouse.Model.Common
{
    public class TenantData
    {
        public string TenantCode { get; set; }
        /// <summary>
        /// Both connection values are plain strings, and TenantData ties one TenantCode to its two
        /// databases.
        /// </summary>
        public string AppDbConnection { get; set; }
        public string ErpDbConnection { get; set; }
    }

    public class Company
    {
        public string CompanyId { get; set; }
        public string DefaultCompany { get; set; }
    }

    public class WareHouseModel
    {
        public string Company { get; set; }
        public string WareHouse { get; set; }
        public string WareHouseDesc { get; set; }
        public string DefaultCompany { get; set; }
        public string DefaultWareHouse { get; set; }
        /// <summary>
        /// Selected is false unless set.
        /// </summary>
        public bool Selected { get; set; }
    }

    public class ServiceCenterList
    {
        public List<WareHouseModel> ServiceCenters { get; set; }
        public int TotalCount { get; set; }
        public int PageNo { get; set; }
        public int PageSize { get; set; }
    }

    public class Localization
    {
        public string ResourceKey { get; set; }
        public string ResourceValue { get; set; }
        public List<string> ResourceValueList { get; set; }
        /// <summary>
        /// IsForMobileWeb is an int, not a bool, so any integer can be stored here and readers must
        /// choose their own test.
        /// </summary>
        public int IsForMobileWeb { get; set; }
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// ModifiedOn is nullable while CreatedOn is not, so an unset CreatedOn reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? ModifiedOn { get; set; }
    }

    public class MultiLanguage
    {
        /// <summary>
        /// Only ERPLanguageList starts as an empty list; LangColumns and Locals stay null until
        /// assigned, so check them before iterating.
        /// </summary>
        public List<SelectListItem> ERPLanguageList { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> LangColumns { get; set; }
        public List<Localization> Locals { get; set; }
    }

    public class AppVersions
    {
        public int AppVersionId { get; set; }
        public string AppPlatform { get; set; }
        public string VersionId { get; set; }
        public string BuildNo { get; set; }
        public bool IsActive { get; set; }
        public bool UpdateWarning { get; set; }
        public bool UpdateMandatory { get; set; }
        public DateTime UpdateDate { get; set; }
        public string AppDownloadURL { get; set; }
    }

    public class AppVersionsList
    {
        public List<AppVersions> AppVersions { get; set; }
        public int TotalCount { get; set; }
    }
}
