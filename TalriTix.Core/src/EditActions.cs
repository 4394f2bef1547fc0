namespace TalriTix.Core
{
    // What a contact editor is opened for.
    public enum ContactEditActions
    {
        csAdd,
        csEdit,
        csNewInLocationChild,
        csWithProjectPrequalEdit,
    }

    // What the company and location editors are opened for; the values are also activity request codes.
    public enum CompanyEditActions
    {
        /// <summary>
        /// Implicit values run from ADD = 0 to ContactUpdated = 6. Inserting or reordering members
        /// shifts the request code of every member after the change.
        /// </summary>
        ADD,
        EDIT,
        ADD_WITH_COMPANY,
        ADD_LOCATION_TO_COMPANY,
        EDIT_LOCATION,
        EDIT_WITH_COMPANY,
        ContactUpdated,
    }

    public enum CertificationEditActions
    {
        Add,
        Edit,
    }
}

namespace TalriTix.Core.ViewModels.CompanyLocation
{
    public static class Constants
    {
        // The certifications a location can still take: those it does not hold.
        public const Response.GetSetOptions defaultGetSetOption = Response.GetSetOptions.Complement;
    }
}

namespace TalriTix.Core
{
    // Imported with "using static" by InvitationDetailEditAddContactActivity, which reads none of its members.
    public static class ApiConstants
    {
    }
}
