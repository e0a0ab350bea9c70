/*
 * Parameter names for app-database commands; each value is spelled exactly like its constant.
 * LocalizationMgr passes Culture through DBHelper.GetParameter to a stored procedure.
 */
namespace eWarehouse.Data.Common
{
    public static class DBParameterLocal
    {
        public const string Company = "Company";
        public const string CreatedBy = "CreatedBy";
        public const string Culture = "Culture";
        public const string DeleteKeyList = "DeleteKeyList";
        public const string Description = "Description";
        public const string ERPLanguageCode = "ERPLanguageCode";
        public const string ERPNotificationReceived = "ERPNotificationReceived";
        public const string ERPNotificationReceivedOn = "ERPNotificationReceivedOn";
        public const string FailureCount = "FailureCount";
        /// <summary>
        /// FilterValue, FromDate, ToDate, PageIndex, PageSize, UserId, Company, Warehouse and
        /// TransactionTypeId share their spelling with the request keys Program.cs sends to
        /// GetTransactionsHistory.
        /// </summary>
        public const string FilterValue = "FilterValue";
        /// <summary>
        /// Program.cs fills FromDate and ToDate with text in the form yyyy-MM-dd.
        /// </summary>
        public const string FromDate = "FromDate";
        public const string GMAPLanguageCode = "GMAPLanguageCode";
        public const string InsertedBy = "InsertedBy";
        public const string IsForMobileWebList = "IsForMobileWebList";
        public const string LanguageCode = "LanguageCode";
        public const string LastSyncDate = "LastSyncDate";
        public const string ModifiedBy = "ModifiedBy";
        public const string PageIndex = "PageIndex";
        public const string PageSize = "PageSize";
        public const string ParentTransactionId = "ParentTransactionId";
        public const string PartsCount = "PartsCount";
        public const string ResourceKeyList = "ResourceKeyList";
        public const string ResourceValueList = "ResourceValueList";
        public const string RetryAttempted = "RetryAttempted";
        public const string RetryAttemptedOn = "RetryAttemptedOn";
        public const string RetrySuccessStatus = "RetrySuccessStatus";
        public const string SuccessCount = "SuccessCount";
        public const string ToDate = "ToDate";
        public const string TransactionData = "TransactionData";
        public const string TransactionId = "TransactionId";
        public const string TransactionOrderNo = "TransactionOrderNo";
        public const string TransactionType = "TransactionType";
        public const string TransactionTypeId = "TransactionTypeId";
        public const string TransactionVerifiedStatus = "TransactionVerifiedStatus";
        public const string TransactionVerifiedStatusOn = "TransactionVerifiedStatusOn";
        public const string UserId = "UserId";
        public const string Username = "Username";
        public const string Warehouse = "Warehouse";
        /// <summary>
        /// Both usrTrn names keep their lower-case start in the value too.
        /// </summary>
        public const string usrTrnFailedTransactions = "usrTrnFailedTransactions";
        public const string usrTrnTransaction = "usrTrnTransaction";
    }
}
