/*
 * Two plain shapes: a transaction type id with its name, and a count per type name.
 */
namespace eWarehouse.Model.Transaction
{
    public class TransactionType
    {
        public int TransactionTypeId { get; set; }
        public string TransactionTypeName { get; set; }
    }

    public class DashboardData
    {
        public string TransactionType { get; set; }
        public int Count { get; set; }
    }
}
