/*
 * Entity for table TrnSessionLog: one row per login with the user, cookie hash, reason, browser,
 * and the IP address and host at login and at logout. Both times are nullable, so either may be
 * left empty.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class TrnSessionLog
    {
        public int SessionLogId { get; set; }
        public string UserName { get; set; }
        public string CookieHash { get; set; }
        public string Reason { get; set; }
        public string BrowserDetails { get; set; }
        public string LoginIpaddress { get; set; }
        public string LoginHostName { get; set; }
        public DateTime? LoginStartTime { get; set; }
        public string LogoutIpaddress { get; set; }
        public string LogoutHostName { get; set; }
        public DateTime? LoginEndTime { get; set; }
    }
}
