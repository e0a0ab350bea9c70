namespace eWarehouse.Common.Constants
{
    public static class Constants
    {
        // Notification events: the functional point numbers of the user-mail module (AppEnums.Module.UserApprovalMail).
        public static class NotificationEventType
        {
            public const int UserAccountCreatedNotification = 1;
            public const int NonEwarehouseUserAccountCreated = 2;
            public const int ForgotPassword = 6;
        }
    }
}
