/*
 * Parameter names for ERP-database commands. Company, PageIndex, PageSize, TransactionTypeId and
 * Warehouse are also in DBParameterLocal with the same values.
 */
namespace eWarehouse.Data.ERP
{
    public static class DBParameter
    {
        public const string AllowCCOrderCreation = "AllowCCOrderCreation";
        public const string Company = "Company";
        public const string EmpCode = "EmpCode";
        public const string ExactMatch = "ExactMatch";
        public const string JobCode = "JobCode";
        public const string Location = "Location";
        public const string OrderNo = "OrderNo";
        public const string OrderSelection = "OrderSelection";
        public const string PageIndex = "PageIndex";
        public const string PageSize = "PageSize";
        public const string Part = "Part";
        public const string SearchCriteria = "SearchCriteria";
        public const string SearchField = "SearchField";
        public const string SearchType = "SearchType";
        public const string ServCntrList = "ServCntrList";
        public const string Set = "Set";
        public const string Sorting = "Sorting";
        public const string TransactionNos = "TransactionNos";
        public const string TransactionTypeId = "TransactionTypeId";
        public const string Warehouse = "Warehouse";
    }
}
