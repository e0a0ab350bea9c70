/*
 * Entity for table TrnNotifSetupAdvanced. For one NotifSetupId and SendToId it holds three
 * channels (Email, Sms and Push), each as an on/off flag, a time string and an is-sum flag. It
 * also has an IsDelete flag and audit fields whose dates may be null.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class TrnNotifSetupAdvanced
    {
        public int NotifSetupAdvId { get; set; }
        public int NotifSetupId { get; set; }
        public int SendToId { get; set; }
        public bool Email { get; set; }
        public string EmailTime { get; set; }
        public bool EmailIsSum { get; set; }
        public bool Sms { get; set; }
        public string Smstime { get; set; }
        public bool SmsisSum { get; set; }
        public bool Push { get; set; }
        public string PushTime { get; set; }
        public bool PushIsSum { get; set; }
        public bool IsDelete { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
