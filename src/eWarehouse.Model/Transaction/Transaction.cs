/*
 * Holds one transaction record as plain settable properties with no logic of its own. The nullable
 * ERP notification, verification and retry fields stay null until set, so null there is distinct
 * from false.
 */
using System;

namespace eWarehouse.Model.Transaction
{
    public class Transaction
    {
        public int TransactionId { get; set; }
        public int ParentTransactionId { get; set; }
        public int UserId { get; set; }
        public int TransactionTypeId { get; set; }
        public int Company { get; set; }
        public string Warehouse { get; set; }
        public string TransactionData { get; set; }
        public int PartsCount { get; set; }
        public string CreatedBy { get; set; }
        public bool? ERPNotificationReceived { get; set; }
        public DateTime? ERPNotificationReceivedOn { get; set; }
        public bool? TransactionVerifiedStatus { get; set; }
        /// <summary>
        /// SuccessCount and FailureCount are nullable here, unlike in TransactionHistory, where
        /// they are plain int and default to 0.
        /// </summary>
        public int? SuccessCount { get; set; }
        public int? FailureCount { get; set; }
        public DateTime? TransactionVerifiedStatusOn { get; set; }
        public bool? RetryAttempted { get; set; }
        public DateTime? RetryAttemptedOn { get; set; }
        public bool? RetrySuccessStatus { get; set; }
    }
}
