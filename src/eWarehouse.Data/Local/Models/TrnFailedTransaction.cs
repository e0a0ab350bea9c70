/*
 * Entity for table TrnFailedTransaction. Each row holds an error message for one part, tied to a
 * transaction by TransactionId and TransactionOrderNo.
 */
using System;

namespace eWarehouse.Data.Local.Models
{
    public partial class TrnFailedTransaction
    {
        public int FailedTransactionId { get; set; }
        public int TransactionId { get; set; }
        public string TransactionOrderNo { get; set; }
        public string Part { get; set; }
        public string ErrorMessage { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
