/*
 * Names of app-database procedures and objects, each value spelled exactly like its constant, odd
 * spellings included.
 */
namespace eWarehouse.Data.Common
{
    public static class DBPropertyLocal
    {
        public const string GetERPCultureCodes = "GetERPCultureCodes";
        public const string GetFailedTransactionDetails = "GetFailedTransactionDetails";
        public const string GetLocalizationAllData = "GetLocalizationAllData";
        public const string GetLocalizationColumns = "GetLocalizationColumns";
        public const string GetLocalizationData = "GetLocalizationData";
        /// <summary>
        /// Run as a stored procedure with the Culture parameter; LocalizationMgr reads ResourceKey
        /// and ResourceValue from its first table.
        /// </summary>
        public const string GetLocalizationList = "GetLocalizationList";
        public const string GetTransactionByOrderNo = "GetTransactionByOrderNo";
        public const string GetTransactionHistory = "GetTransactionHistory";
        public const string InsertUpdateTransaction = "InsertUpdateTransaction";
        public const string SetLocalizationList = "SetLocalizationList";
        public const string SetNewLangauge = "SetNewLangauge";
        public const string SettrnTransaction = "SettrnTransaction";
        public const string TransactionType = "TransactionType";
        public const string UpdateRefreshedTransactions = "UpdateRefreshedTransactions";
        public const string trnTransaction = "trnTransaction";
    }
}
