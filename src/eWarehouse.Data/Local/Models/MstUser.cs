/*
 * Plain data holder for a user account: login and principal names, employee details, role and
 * edition ids, culture and time zone, mobile device token and type, status flags and audit dates.
 * NotificationManager reads it to find a user's stored culture, matching UserName among rows whose
 * IsDelete is false.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class MstUser
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string PrincipalName { get; set; }
        public string Password { get; set; }
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string EmpCompany { get; set; }
        public int RoleId { get; set; }
        public int EditionID { get; set; }
        /// <summary>
        /// When a notification request brings no culture, NotificationManager uses this value; if
        /// it is empty too, en-US is used.
        /// </summary>
        public string Culture { get; set; }
        public string TimeZone { get; set; }
        public string Email { get; set; }
        public string Shift { get; set; }
        public string TechnicianType { get; set; }
        public string DefaultMenu { get; set; }
        public string IxberiaUserId { get; set; }
        public string IxberiaDistributerId { get; set; }
        public string MobileDeviceToken { get; set; }
        public string MobileDeviceType { get; set; }
        public bool IsActive { get; set; }
        public bool IsDelete { get; set; }
        public bool IsSuperAdmin { get; set; }
        /// <summary>
        /// These two flags are nullable, so null is a third state beside true and false.
        /// </summary>
        public bool? IsADUser { get; set; }
        public bool? IsAzureADuser { get; set; }
        public bool ShowIntro { get; set; }
        public bool MobileView { get; set; }
        public DateTime? LastActivityDate { get; set; }
        public DateTime? InActiveDate { get; set; }
        public DateTime? ForgotPwdLinkDate { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
