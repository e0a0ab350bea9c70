/*
 * Entity for table MstTransactionType; TransactionTypeId is assigned by the caller.
 */
namespace eWarehouse.Data.Local.Models
{
    public partial class MstTransactionType
    {
        public int TransactionTypeId { get; set; }
        public string TransactionTypeName { get; set; }
    }
}
