/*
 * Context carried by application requests: tenant, culture, user and transaction type as strings.
 * TransactionData names a transaction, its warehouse and its part count.
 */
namespace eWarehouse.Model.Application
{
    public class ApplicationData
    {
        public string TenantCode { get; set; }
        public string Culture { get; set; }
        public string UserId { get; set; }
        public string TransactionTypeId { get; set; }
    }

    public class TransactionData
    {
        public int TransactionId { get; set; }
        public string Warehouse { get; set; }
        public int PartsCount { get; set; }
    }
}
