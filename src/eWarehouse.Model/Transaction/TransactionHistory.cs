/*
 * Carries one row of a transaction listing as settable properties with no logic. Each row also
 * holds RowNum and TotalRecords next to its own fields.
 */
using System;

namespace eWarehouse.Model.Transaction
{
    public class TransactionHistory
    {
        public int RowNum { get; set; }
        public int TransactionId { get; set; }
        public int ParentTransactionId { get; set; }
        public int TransactionTypeId { get; set; }
        public int Company { get; set; }
        public string Warehouse { get; set; }
        public int UserId { get; set; }
        public int TotalRecords { get; set; }
        public int SuccessCount { get; set; }
        public int FailureCount { get; set; }
        public string TransactionOrderNo { get; set; }
        /// <summary>
        /// TransactionDate is a non-nullable DateTime, so an unset value reads as
        /// DateTime.MinValue. The bool flags below read as false when unset.
        /// </summary>
        public DateTime TransactionDate { get; set; }
        public string ParentTrnOrderNo { get; set; }
        public string ChildTrnOrderNo { get; set; }
        public bool AllowRetryFlag { get; set; }
        public string TransactionStatus { get; set; }
        public bool AllowRefreshTransactions { get; set; }
    }
}
