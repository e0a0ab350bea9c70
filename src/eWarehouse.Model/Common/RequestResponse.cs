// eWarehouse.Master/UserManager.AppSignIn.cs imports these two namespaces but uses none of their types;
// each holds one internal marker so that the namespace exists.
namespace eWarehouse.Model.Common.Request
{
    /// <summary>
    /// Keep this unless another type declares the namespace; a using of an unknown namespace does
    /// not compile.
    /// </summary>
    internal static class RequestNamespace
    {
    }
}

namespace eWarehouse.Model.Common.Response
{
    internal static class ResponseNamespace
    {
    }
}
