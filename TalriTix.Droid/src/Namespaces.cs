// Namespaces the files import that hold no type of their own.
namespace TalriTix.Core.ViewModels.Admin
{
}

namespace TalriTix.Core.ViewModels.BidMemorial
{
}

namespace TalriTix.Core.BLL.User
{
}

namespace TalriTix.Core.BLL.BidMemorial
{
}

namespace TalriTix.Core.CommonClasses
{
}

namespace TalriTix.Droid.Helpers
{
}

namespace TalriTix.Droid.Activities.Interaction.Bids.Invitaion
{
}

namespace TalriTix.Core.ViewModels.Common.Beans
{
}

namespace TalriTix.Droid.Resources.Values
{
}
