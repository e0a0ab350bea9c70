using System;
using eWarehouse.Model.Master;

namespace eWarehouse.Notification
{
    public class NotificationManager
    {
        public UserDetails SendUserNotification(int eventType, int moduleId, string company, string serviceCenter, string tenantCode, UserDetails user, string url, string comments = "", string expiryHours = "")
        {
            throw new NotImplementedException();
        }
    }
}
