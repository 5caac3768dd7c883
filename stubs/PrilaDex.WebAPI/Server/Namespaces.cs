// Namespaces of the server that the module's files import without using anything from them: a namespace exists only with a type in it.
namespace PrilaDex.WebAPI.Core.Services
{
    internal static class ImportedNamespace
    {
    }
}

namespace PrilaDex.WebAPI.Interface.Exceptions
{
    internal static class ImportedNamespace
    {
    }
}

namespace PrilaDex.WebAPI.Interface.Extensions
{
    internal static class ImportedNamespace
    {
    }
}

namespace PrilaDex.WebAPI.Interface.FKF.Enums
{
    internal static class ImportedNamespace
    {
    }
}

namespace PrilaDex.WebAPI.Module.FKF.Common.Comparers
{
    internal static class ImportedNamespace
    {
    }
}

namespace PrilaDex.WebAPI.Module.FKF.Common.Extensions
{
    internal static class ImportedNamespace
    {
    }
}
