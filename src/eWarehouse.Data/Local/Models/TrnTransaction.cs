/*
 * Entity for table TrnTransaction: one transaction with its order number, user, type, company,
 * warehouse, a TransactionData string and PartsCount. It also has nullable fields for ERP
 * notification, verification, success and failure counts, and a retry. CreatedOn is the only
 * required date.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class TrnTransaction
    {
        public int TransactionId { get; set; }
        public string TransactionOrderNo { get; set; }
        /// <summary>
        /// This is nullable, so a row need not have a parent, and eWarehouseContext configures no
        /// relationship to one.
        /// </summary>
        public int? ParentTransactionId { get; set; }
        public int UserId { get; set; }
        public int TransactionTypeId { get; set; }
        public int Company { get; set; }
        public string Warehouse { get; set; }
        public string TransactionData { get; set; }
        public int PartsCount { get; set; }
        public string TransactionStatus { get; set; }
        public bool? ERPNotificationReceived { get; set; }
        public DateTime? ERPNotificationReceivedOn { get; set; }
        public bool? TransactionVerifiedStatus { get; set; }
        public DateTime? TransactionVerifiedStatusOn { get; set; }
        public int? SuccessCount { get; set; }
        public int? FailureCount { get; set; }
        public bool? RetryAttempted { get; set; }
        public DateTime? RetryAttemptedOn { get; set; }
        public bool? RetrySuccessStatus { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
