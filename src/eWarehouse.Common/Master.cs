namespace eWarehouse.Common
{
    // Imported statically by Master/UserManager.2.cs; it holds nothing that file calls.
    public static class Master
    {
    }
}

// Namespaces that first-commit files import but take nothing from.
namespace eWarehouse.Common.CustomObjects
{
}

namespace eWarehouse.Data.Entity
{
}

namespace eWarehouse.Notification.Application
{
}
