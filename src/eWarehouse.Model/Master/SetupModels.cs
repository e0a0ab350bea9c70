/*
 * Gathers configuration-screen shapes: key and value settings with metadata, enum option rows,
 * functional points, vendor mappings, introduction slides with a count, job codes, a paging
 * request and key vault connection details. CompSCAppConViewModel bundles company and
 * service-center lists, settings, localization and vendors. For each warehouse feature it adds an
 * Is…Updated flag and a parameter string, plus an int parameter ID for every feature except
 * location transfer.
 */
using System;
using System.Collections.Generic;
using eWarehouse.Model.Common;

namespace eWarehouse.Model.Master
{
    public class ApplicationConfiguration
    {
        public int ConfigurationId { get; set; }
        public string Key { get; set; }
        /// <summary>
        /// Value and DefaultValue are strings whatever ValueType says, so typed reading happens in
        /// callers.
        /// </summary>
        public string Value { get; set; }
        public string Description { get; set; }
        public string GroupName { get; set; }
        public string Company { get; set; }
        public string ValueType { get; set; }
        public string DefaultValue { get; set; }
        public bool IsEETSettings { get; set; }
        public int OrderSequence { get; set; }
        public bool IsVisible { get; set; }
        public bool IsDefault { get; set; }
        public bool IsKeyVault { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        /// <summary>
        /// This EnumData property is a string, distinct from the EnumData class declared in the
        /// same namespace.
        /// </summary>
        public string EnumData { get; set; }
        public string TenantCode { get; set; }
    }

    public class EnumData
    {
        public int EnumDataId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Value and DisplayValue are separate strings, so the stored value and the shown text can
        /// differ.
        /// </summary>
        public string DisplayValue { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class FunctionalPoint
    {
        public int FunctionalPointNo { get; set; }
        public string FunctionalPointDesc { get; set; }
        public bool IsAllowForAbsentEqp { get; set; }
        public bool IsVisible { get; set; }
    }

    public class ServiceOrder
    {
    }

    public class ActivityAppConfList
    {
        /// <summary>
        /// All three lists stay null until assigned.
        /// </summary>
        public List<ApplicationConfiguration> ApplicationConfigurations { get; set; }
        public List<FunctionalPoint> FunctionalPoints { get; set; }
        public List<ServiceOrder> SOAuthorization { get; set; }
    }

    public class Vendors
    {
        public int VendorMappingID { get; set; }
        public string DeviceType { get; set; }
        public string Vendor { get; set; }
        public string EnumData { get; set; }
    }

    public class CompSCAppConViewModel
    {
        /// <summary>
        /// listCompServiceCenters and listDefaultCmpanies share the ComServCentr type, which
        /// carries default company and default service center fields as well.
        /// </summary>
        public List<ComServCentr> listCompServiceCenters { get; set; }
        public List<ComServCentr> listDefaultCmpanies { get; set; }
        public List<ApplicationConfiguration> listAppConfig { get; set; }
        public List<Localization> listlocal { get; set; }
        public List<Vendors> listVendors { get; set; }
        public bool IsPutAwayUpdated { get; set; }
        public bool IsCycleCountUpdated { get; set; }
        public bool IsPutAwayShippingUpdated { get; set; }
        public bool IsBranchTransferIssueUpdated { get; set; }
        public bool IsBranchTransferReceiptUpdated { get; set; }
        public bool IsLocationTransferUpdated { get; set; }
        public string EwarehousePutAwayParameter { get; set; }
        public int PutAwayParameterID { get; set; }
        public string eWarehouseCycleCountParam { get; set; }
        public int CycleCountParameterID { get; set; }
        public string EwarehousePutAwayShippingParameter { get; set; }
        public int putAwayShippingParameterID { get; set; }
        public string eWarehouseBranchTransferIssueParam { get; set; }
        public int TransferIssueParameterID { get; set; }
        public string eWarehouseBranchTransferReceiptParam { get; set; }
        public int TransferReceiptParameterID { get; set; }
        /// <summary>
        /// locationTransferEnabled is a string with no matching parameter ID, unlike the other five
        /// feature groups.
        /// </summary>
        public string locationTransferEnabled { get; set; }
    }

    public class Introduction
    {
        public int id { get; set; }
        public string Key { get; set; }
        public string IntroText { get; set; }
        public string ImageUrl { get; set; }
        public int SortOrder { get; set; }
    }

    public class IntroductionList
    {
        public List<Introduction> Introductions { get; set; }
        public int TotalCount { get; set; }
    }

    public class JobCodeDetails
    {
        public string JobID { get; set; }
        public string JobCode { get; set; }
        public string JobCodeDescription { get; set; }
    }

    public class MasterRequest
    {
        public string TenantCode { get; set; }
        /// <summary>
        /// Sorting and SortOrder are free strings that this class does not restrict, and PageIndex
        /// and PageSize are 0 unless set.
        /// </summary>
        public string Sorting { get; set; }
        public string SortOrder { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    public class KeyVaultInfo
    {
        /// <summary>
        /// IsEnabled defaults to false, so a KeyVaultInfo built without values reports the key
        /// vault as off.
        /// </summary>
        public bool IsEnabled { get; set; }
        public string KeyVaultUrl { get; set; }
        public string TenantID { get; set; }
        public string ClientID { get; set; }
        public string ClientSecret { get; set; }
    }
}
