using System;

#if FORMS
using Xamarin.Forms;
#endif

namespace TalriTix.Core
{
    public class LocationForList
    {
        public string locationKey { get; set; }
        public string companyName { get; set; }
        public string locationName { get; set; }

        public bool SetLocationKey(string locationKey)
        {
            bool result = true;
            if (result)
                this.locationKey = locationKey;
            return result;
        }
        public bool SetCompanyName(string companyName)
        {
            bool result = true;
            if (result)
                this.companyName = companyName;
            return result;
        }
        public bool SetLocationName(string locationName)
        {
            bool result = true;
            if (result)
                this.locationName = locationName;
            return result;
        }
        public string GetCompanyLocationName()
        {
            string companyName = this.companyName;
            if (!string.IsNullOrEmpty(this.locationName))
                companyName += @" (" + this.locationName + ") ";
            return companyName.ToLower();
        }
    }
    
    public class ProjectsStatus
    {
        public string statusKey { get; set; }
        public string name { get; set; }
        public int projectCount { get; set; }
    }
}
