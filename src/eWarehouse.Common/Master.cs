namespace eWarehouse.Common
{
    // Imported statically by eWarehouse.Master/UserManager.Add.cs; it holds nothing that file calls.
    public static class Master
    {
    }
}

// Namespaces that the managers import but take nothing from.
namespace eWarehouse.Common.CustomObjects
{
}

namespace eWarehouse.Data.Entity
{
}

namespace eWarehouse.Notification.Application
{
}
