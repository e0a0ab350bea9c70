/*
 * Plain data holder for a notification template: module and functional point, culture, company,
 * service centre, channel type, and subject and body text, with active, built-in and soft-delete
 * flags. NotificationManager picks one whose Type is "email", IsActive is true and IsDelete is
 * false. It prefers an exact company, service centre and culture over "All" and en-US.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class TrnNotifTemplateSetup
    {
        public int TemplateSetupId { get; set; }
        public short ModuleId { get; set; }
        public int FunctionalPointNo { get; set; }
        public bool IsDefault { get; set; }
        public string Culture { get; set; }
        public string Company { get; set; }
        public string ServiceCenter { get; set; }
        public string Type { get; set; }
        public int SendToId { get; set; }
        public int DeviceId { get; set; }
        public bool IsSummarized { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsActive { get; set; }
        public bool BuiltIn { get; set; }
        public bool IsDelete { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
