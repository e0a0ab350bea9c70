/*
 * Plain data holder for notification recipients per module and functional point, scoped by
 * company, service centre and country code. It holds e-mail and SMS To/Cc strings, default,
 * built-in and soft-delete flags, and audit fields.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class TrnNotifSetup
    {
        public int NotifSetupId { get; set; }
        public short ModuleId { get; set; }
        public int FunctionalPointId { get; set; }
        public bool IsDefault { get; set; }
        public string Company { get; set; }
        public string ServiceCenter { get; set; }
        public string CountryCode { get; set; }
        public string EmailGenTo { get; set; }
        public string EmailGenCc { get; set; }
        public string SmsgenTo { get; set; }
        public string SmsgenCc { get; set; }
        public bool BuiltIn { get; set; }
        public bool IsDelete { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
