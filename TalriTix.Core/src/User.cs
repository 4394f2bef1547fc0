/*
 * Holds the signed-in user as one shared object and answers permission checks from the rule
 * numbers granted to that user. Instance creates the object on first use. Initialize copies the
 * profile fields from a deserialized User into it, while UserRulesList is filled separately and
 * kept out of JSON. Each Can method looks up its Rule number in that list. Six of them also grant
 * access when the given manager key equals the user's own key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalriTix.Core
{
    /// <summary>
    /// With OptOut, every public property is serialized unless it is marked JsonIgnore, which is
    /// how UserRulesList stays out of the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class User
    {
        // The rule numbers the backend grants (GET user/rule) and the permission each one gives.
        enum Rule
        {
            AddCompany = 1,
            AddLocation = 2,
            DeleteCompany = 3,
            ManageCompanyLocation = 4,
            ManageCompanyQualifications = 5,
            ManageContact = 6,
            ManageContactPrequal = 7,
            ManageContactProjectRecipient = 8,
            ManageLocationCertification = 9,
            ManageLocationCodes = 10,
            ManageLocationDoNotUse = 11,
            ManageLocationOutOfBusiness = 12,
            ManageLocationInternalOffice = 13,
            ManageProjectPlanRoom = 14,
            ViewCompanyLocation = 15,
        }

        /// <summary>
        /// Created on first read of Instance with no locking, and then shared by every caller of
        /// Instance.
        /// </summary>
        static User instance;

        public static User Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new User();
                }
                return instance;
            }
        }

        public string userKey { get; set; }
        public string username { get; set; }
        [JsonProperty("fullName")]
        public string FullName { get; set; }
        public string passportKey { get; set; }
        public SystemSettings systemSettings { get; set; }

        [JsonIgnore]
        public List<int> UserRulesList { get; set; }

        /// <summary>
        /// Copies the fields rather than replacing the object, so code already holding Instance
        /// sees the new profile. UserRulesList is left as it was.
        /// </summary>
        public void Initialize(User user)
        {
            userKey = user.userKey;
            username = user.username;
            FullName = user.FullName;
            passportKey = user.passportKey;
            systemSettings = user.systemSettings;
        }

        bool Has(Rule rule)
        {
            // With no rules loaded (a null list), every check is false. A rule number listed twice
            // counts the same as once.
            return UserRulesList != null && UserRulesList.Contains((int)rule);
        }

        // A location's manager may change what the rule grants on the locations they manage.
        bool HasOrManages(Rule rule, string managerUserKey)
        {
            // A null or empty manager key never passes the second test, even when the user's own
            // key is also empty. Example: rule 9 is not granted, but the manager key equals
            // userKey, so the result is true.
            return Has(rule) || (!string.IsNullOrEmpty(managerUserKey) && managerUserKey == userKey);
        }

        public bool CanAddCompany() { return Has(Rule.AddCompany); }
        public bool CanAddLocation() { return Has(Rule.AddLocation); }
        public bool CanDeleteCompany(string locationKey) { return Has(Rule.DeleteCompany); }
        public bool CanManageCompanyLocation(string locationKey) { return Has(Rule.ManageCompanyLocation); }
        public bool CanManageContact(string locationKey) { return Has(Rule.ManageContact); }
        public bool CanManageContactPrequal() { return Has(Rule.ManageContactPrequal); }
        public bool CanManageContactProjectRecipient() { return Has(Rule.ManageContactProjectRecipient); }
        public bool CanManageProjectPlanRoom() { return Has(Rule.ManageProjectPlanRoom); }
        public bool CanViewCompanyLocation() { return Has(Rule.ViewCompanyLocation); }
        /// <summary>
        /// The parameter is the location manager's key. Inside these six methods it shadows the
        /// userKey property, and HasOrManages compares it against that property.
        /// </summary>
        public bool CanManageCompanyQualifications(string userKey) { return HasOrManages(Rule.ManageCompanyQualifications, userKey); }
        public bool CanManageLocationCertification(string userKey) { return HasOrManages(Rule.ManageLocationCertification, userKey); }
        public bool CanManageLocationCodes(string userKey) { return HasOrManages(Rule.ManageLocationCodes, userKey); }
        public bool CanManageLocationDoNotUse(string userKey) { return HasOrManages(Rule.ManageLocationDoNotUse, userKey); }
        public bool CanManageLocationOutOfBusiness(string userKey) { return HasOrManages(Rule.ManageLocationOutOfBusiness, userKey); }
        public bool CanManageLocationInternalOffice(string userKey) { return HasOrManages(Rule.ManageLocationInternalOffice, userKey); }
    }
}
