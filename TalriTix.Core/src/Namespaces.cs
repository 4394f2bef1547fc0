// A namespace the files import that holds no type of its own.
namespace TalriTix.Core.Services
{
}
