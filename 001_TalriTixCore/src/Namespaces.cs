// Namespaces the files import that hold no type of their own.
namespace TalriTix.Core.Services
{
}

namespace TalriTix.Core.ViewModels.Common
{
}
