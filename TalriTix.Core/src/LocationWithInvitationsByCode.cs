/*
 * A data holder for one location tied to an invitation. It also builds a display name from the
 * company and location.
 */
using Newtonsoft.Json;

namespace TalriTix.Core
{
    public class LocationWithInvitationsByCode
    {
        #region Constructor
        public LocationWithInvitationsByCode()
        { }

        #endregion


        public string invitationKey { get; set; }
        public string invitationDetailKey { get; set; }
        public string companyName { get; set; }
        public string locationName { get; set; }
        public string locationKey { get; set; }
        public InvitationStatus invitationStatus { get; set; }

        /// <summary>
        /// Returns an empty string when companyName is null or empty. Otherwise it returns the
        /// company, then the location in parentheses. For example, company "A" and location "B"
        /// give "A (B)". A null location gives "A ()".
        /// </summary>
        public string GetFullName()
        {
            string full = string.Empty;
            if (!string.IsNullOrEmpty(this.companyName))
            {
                full = this.companyName + " (" + this.locationName + ")";
            }

            return full;
        }
    }
}
