/*
 * Application-wide constants: a default AD service name and two module numbers.
 */
namespace eWarehouse.Common
{
    public static class AppEnums
    {
        public const string DefaultADService = "AzureAD";

        public enum Module
        {
            ServiceOrder = 1,
            UserApprovalMail = 4
        }
    }
}
