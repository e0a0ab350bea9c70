/*
 * Models notification and message-template setup records, together with the dropdown lists a form
 * needs to edit them. NotificationSetUp owns a list of NotifAdvSetUp rows, each keyed by SendToId,
 * with per-channel flags, times and summary switches for email, SMS and push. TemplateSetUp owns a
 * list of TemplateAttribute value and text pairs. Every list property in both setup classes starts
 * as an empty list, so views can iterate without null checks, while the audit dates stay null
 * until set.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace eWarehouse.Model.Common
{
    public class NotificationSetUp
    {
        public int NotifSetUpId { get; set; }
        /// <summary>
        /// ModuleId is a short while ActionId is an int, so a module identifier above 32767 will
        /// not fit.
        /// </summary>
        public short ModuleId { get; set; }
        public string ModuleName { get; set; }
        public int ActionId { get; set; }
        public string ActionName { get; set; }
        public string Company { get; set; }
        public string ServiceCenter { get; set; }
        public string CountryCode { get; set; }
        /// <summary>
        /// The To and Cc recipient fields for email and SMS are single strings each, and this class
        /// neither splits nor validates them.
        /// </summary>
        public string EmailGenTo { get; set; }
        public string EmailGenCc { get; set; }
        public string SMSGenTo { get; set; }
        public string SMSGenCc { get; set; }
        public int SendToId { get; set; }
        public bool IsDefault { get; set; }
        public bool BuiltIn { get; set; }
        public bool IsDelete { get; set; }
        /// <summary>
        /// ChkDuplicateRecord is a plain flag carried with the record, and nothing in this class
        /// acts on it.
        /// </summary>
        public bool ChkDuplicateRecord { get; set; }
        public string FunctionalPointSendToMapping { get; set; }
        public string TenantCode { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// TotalCount belongs to each row itself, not to a list wrapper.
        /// </summary>
        public int TotalCount { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        /// <summary>
        /// Starts empty, so an unset record has zero advanced rows rather than a null list.
        /// </summary>
        public List<NotifAdvSetUp> ListNotifAdv { get; set; } = new List<NotifAdvSetUp>();
        public List<SelectListItem> Modules { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> Actions { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> Companies { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> ServiceCenters { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> SendToList { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> CountryCodes { get; set; } = new List<SelectListItem>();
    }

    public class NotifAdvSetUp
    {
        public int NotifSetupAdvId { get; set; }
        public int SendToId { get; set; }
        public string SendToName { get; set; }
        public bool Email { get; set; }
        /// <summary>
        /// The times are strings, not TimeSpan or DateTime values, so any parsing of EmailTime,
        /// SMSTime and PushTime happens outside this class.
        /// </summary>
        public string EmailTime { get; set; }
        public bool EmailIsSum { get; set; }
        public bool SMS { get; set; }
        public string SMSTime { get; set; }
        public bool SMSIsSum { get; set; }
        public bool Push { get; set; }
        public string PushTime { get; set; }
        public bool PushIsSum { get; set; }
        /// <summary>
        /// IsEnable is separate from the three channel flags, so a row can be disabled while Email,
        /// SMS or Push is still true.
        /// </summary>
        public bool IsEnable { get; set; }
    }

    public class TemplateSetUp
    {
        public int TemplateSetUpId { get; set; }
        public short ModuleId { get; set; }
        public string ModuleName { get; set; }
        public int ActionId { get; set; }
        public string ActionName { get; set; }
        public string Company { get; set; }
        public string ServiceCenter { get; set; }
        /// <summary>
        /// Type and LanguageCode are free strings, while Types and Languages hold the options
        /// offered for them.
        /// </summary>
        public string Type { get; set; }
        public string LanguageCode { get; set; }
        public int SendToId { get; set; }
        public string SendToName { get; set; }
        /// <summary>
        /// DeviceId is an int, but DeviceTypes offers its choices as SelectListItem entries, whose
        /// values are strings, so mapping between them needs a conversion.
        /// </summary>
        public int DeviceId { get; set; }
        public bool IsSummarized { get; set; }
        public bool IsDefault { get; set; }
        public bool IsActive { get; set; }
        public bool BuiltIn { get; set; }
        public bool IsDelete { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Subject and TemplateBody are stored exactly as given, and no placeholder substitution
        /// happens here.
        /// </summary>
        public string TemplateBody { get; set; }
        public bool ChkDuplicateRecord { get; set; }
        public string FunctionalPointSendToMapping { get; set; }
        public string TenantCode { get; set; }
        public int UserId { get; set; }
        public int TotalCount { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        /// <summary>
        /// Starts empty; each TemplateAttribute pairs an AttributeValue with its AttributeText.
        /// </summary>
        public List<TemplateAttribute> TempAttrib { get; set; } = new List<TemplateAttribute>();
        public List<SelectListItem> Modules { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> Actions { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> Types { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> Companies { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> ServiceCenters { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> DeviceTypes { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> Languages { get; set; } = new List<SelectListItem>();
        public List<SelectListItem> SendToList { get; set; } = new List<SelectListItem>();
    }

    public class TemplateAttribute
    {
        public int TemplateAttributeId { get; set; }
        public string AttributeValue { get; set; }
        public string AttributeText { get; set; }
    }
}
