/*
 * Defines three JSON-serializable types: a time zone record, a role record, and a contact that
 * embeds one of each. A contact is built with empty strings and a role whose key is "0", then
 * filled through Set methods that assign and return true. Most contact properties have private
 * setters, which Newtonsoft.Json can still fill because they carry JsonProperty. The role lives in
 * a private field that is serialized under "role", while the public property hides a null field
 * behind a fresh empty Role. Validation checks the first and last names, then the email format,
 * and builds its message from labels in ContactInfoString and GeneralString.
 */
using System;
using Newtonsoft.Json;
using TalriTix.Core.ViewModels.Global;
using System.Collections.Generic;

namespace TalriTix.Core
{
    /// <summary>
    /// A time zone record with a key, two names, a minute count and an order number; only
    /// timeZoneKey takes part in Contact.IsEqualTo.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class ZALLENEXTimeZone
    {
        [JsonProperty]
        public string timeZoneKey
        {
            get;
            set;
        }

        [JsonProperty]
        public string fullName
        {
            get;
            set;
        }
        [JsonProperty]
        public string shortName
        {
            get;
            set;
        }
        [JsonProperty]
        public int minuteDifference
        {
            get;
            set;
        }

        [JsonProperty]
        public int order
        {
            get;
            set;
        }
    }
    /// <summary>
    /// A key and name pair; Contact compares roles by roleKey alone, and the contact constructors
    /// give a new role the key "0".
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class Role
    {
        [JsonProperty]
        public string roleKey
        {
            get;
            set;
        }

        [JsonProperty]
        public string name
        {
            get;
            set;
        }
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class Contact
    {
        [JsonProperty]
        public string contactKey
        {
            get;
            set;
        }

        /// <summary>
        /// Excluded from JSON and not set by this class; GetFullName builds the name from its parts
        /// instead of reading this.
        /// </summary>
        [JsonIgnore]
        public string fullName { get; set; }

        [JsonProperty]
        public string firstName { get; private set; }

        [JsonProperty]
        public string middleName { get; private set; }

        [JsonProperty]
        public string lastName { get; private set; }

        [JsonProperty]
        public string title { get; private set; }

        /// <summary>
        /// No method in this class sets it, so it keeps its default false unless deserialization
        /// fills it.
        /// </summary>
        [JsonProperty]
        public bool isPublic { get; private set; }

        /// <summary>
        /// The backing field, not the property, is what gets serialized under "role"; a private
        /// member needs JsonProperty to be included under OptOut.
        /// </summary>
        [JsonProperty("role")]
        Role _role;

        [JsonIgnore]
        public Role role {
            // When no role is stored, the getter returns a new empty Role without keeping it, so
            // changes made to that object are lost; once a role is assigned, the same object comes
            // back on each read.
            get
            {
                if (_role == null)
                {
                    return new Role();
                }
                return _role;
            }
            private set
            {
                _role = value;
            }
        }

        [JsonProperty]
        public bool projectRecipient { get; set; }

        /// <summary>
        /// Nullable, so JSON can carry true, false or null here; both constructors start it at
        /// false.
        /// </summary>
        [JsonProperty]
        public bool? prequalRecipient { get; private set; }

        [JsonProperty]
        public bool generalOrUpdateRecipient { get; set; }

        [JsonProperty]
        public string email { get; private set; }

        [JsonProperty]
        public string phone { get; private set; }

        [JsonProperty]
        public string fax { get; private set; }

        [JsonProperty]
        public string mobile { get; private set; }

        [JsonProperty]
        public ZALLENEXTimeZone timeZone { get; private set; }

        /// <summary>
        /// Joins the parts that are present with single spaces: "Ann", "B", "Lee" gives "Ann B
        /// Lee", an empty or null middle name gives "Ann Lee", and an empty last name gives "Ann
        /// B".
        /// </summary>
        public string GetFullName()
        {
            string kFullName = firstName;

            if (!string.IsNullOrEmpty(middleName) && !string.IsNullOrEmpty(lastName)) {
                kFullName = kFullName +" " + middleName +" " + lastName;
            } else if (string.IsNullOrEmpty(middleName)){
                kFullName = kFullName +" " + lastName;
            }  else {
                kFullName = kFullName +" " + middleName;
            }

            return kFullName;
        }

        /// <summary>
        /// Excluded from JSON, so it affects neither stored data nor IsEqualTo_ByJSON.
        /// </summary>
        [JsonIgnore]
        public bool selected
        {
            get;
			set;
        }

        /// <summary>
        /// Fills the strings with empty text and gives the contact its own role and time zone
        /// objects, so every field that IsEqualTo reads starts non-null.
        /// </summary>
        public Contact()
        {
            contactKey = string.Empty;
            firstName = string.Empty;
            middleName = string.Empty;
            lastName = string.Empty;
            title = string.Empty;
            phone = string.Empty;
            mobile = string.Empty;
            email = string.Empty;
            // The role must be assigned before its key and name are written, because the getter
            // returns the stored instance only once one exists; otherwise these writes would go to
            // a throwaway Role.
            role = new Role();
            role.roleKey = "0";
            role.name = string.Empty;
            fax = string.Empty;
            timeZone = new ZALLENEXTimeZone();
            timeZone.timeZoneKey = string.Empty;
            timeZone.fullName = string.Empty;
            timeZone.shortName = string.Empty;
            timeZone.minuteDifference = 0;
            timeZone.order = 0;
            projectRecipient = false;
            prequalRecipient = false;
            generalOrUpdateRecipient = false;

        }

        /// <summary>
        /// Uses the same defaults as the parameterless constructor, except that the contact starts
        /// as a project recipient and a general-or-update recipient.
        /// </summary>
        public Contact(string LocationUpdateKey, string CompanyLocationName)
        {
            contactKey = string.Empty;
            firstName = string.Empty;
            middleName = string.Empty;
            lastName = string.Empty;
            title = string.Empty;
            phone = string.Empty;
            mobile = string.Empty;
            email = string.Empty;
            role = new Role();
            role.roleKey = "0";
            role.name = string.Empty;
            fax = string.Empty;
            timeZone = new ZALLENEXTimeZone();
            timeZone.timeZoneKey = string.Empty;
            timeZone.fullName = string.Empty;
            timeZone.shortName = string.Empty;
            timeZone.minuteDifference = 0;
            timeZone.order = 0;
            projectRecipient = true;
            prequalRecipient = false;
            generalOrUpdateRecipient = true;

        }
        
        public string  Serialize()
        {
            return ZALLENEXToolBox.SerializeToJSON(this);
        }
        /// <summary>
        /// Compares whole serialized forms, so unlike IsEqualTo it also sees isPublic, the role
        /// name and every time zone field; selected and fullName are not serialized and never
        /// matter here.
        /// </summary>
        public bool IsEqualTo_ByJSON(Contact contact)
        {
            string jsonThis = ZALLENEXToolBox.SerializeToJSON(this);
            string jsonOther = ZALLENEXToolBox.SerializeToJSON(contact);

            if (object.Equals(jsonThis, jsonOther))
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Compares field by field, checking the role and the time zone by their keys alone and
        /// leaving out isPublic, fullName and selected; contact must not be null.
        /// </summary>
        public bool IsEqualTo(Contact contact)
        {
            if (object.Equals(contactKey,                   contact.contactKey)                         &&
                object.Equals(firstName,                    contact.firstName)                          &&
                object.Equals(middleName,                   contact.middleName)                         &&
                object.Equals(lastName,                     contact.lastName)                           &&
                object.Equals(title,                        contact.title)                              &&
                object.Equals(phone,                        contact.phone)                              &&
                object.Equals(mobile,                       contact.mobile)                             &&
                object.Equals(email,                        contact.email)                              &&
                object.Equals(role?.roleKey,                contact.role?.roleKey)                      &&
                object.Equals(fax,                          contact.fax)                                &&
                object.Equals(timeZone?.timeZoneKey,        contact.timeZone?.timeZoneKey)              &&
                object.Equals(projectRecipient,             contact.projectRecipient)                   &&
                object.Equals(prequalRecipient,             contact.prequalRecipient)                   &&
                object.Equals(generalOrUpdateRecipient,     contact.generalOrUpdateRecipient))
            {
                return true;
            }
            else
                return false;
        }

        public bool SetUpdateKey(string UpdateKey )
        {
            bool success = true;
            if (success)
            {
                contactKey = UpdateKey;
            }
            return success;
        }

        /// <summary>
        /// Trims only space characters from both ends, so "  Ann " becomes "Ann" while tabs stay; a
        /// null argument throws on TrimStart.
        /// </summary>
        public bool SetFirstName(string FirstName)
        {
            bool success = true;
            if (success)
            {
                FirstName = FirstName.TrimStart(new char[] { ' ' });
                FirstName = FirstName.TrimEnd(new char[] { ' ' });
                firstName = FirstName;
            }
            return success;
        }
        public bool SetMiddleName(string MiddleName)
        {
            bool success = true;
            if (success)
            {
                MiddleName = MiddleName.TrimStart(new char[] { ' ' });
                MiddleName = MiddleName.TrimEnd(new char[] { ' ' });
                middleName = MiddleName;
            }
            return success;
        }
        public bool SetLastName(string LastName)
        {
            bool success = true;
            if (success)
            {
                LastName = LastName.TrimStart(new char[] { ' ' });
                LastName = LastName.TrimEnd(new char[] { ' ' });
                lastName = LastName;
            }
            return success;
        }

        /// <summary>
        /// Trims spaces the same way as the name setters before storing the title.
        /// </summary>
        public bool SetTitle(string Title)
        {
            bool success = true;
            if (success)
            {
                Title = Title.TrimStart(new char[] { ' ' });
                Title = Title.TrimEnd(new char[] { ' ' });
                title = Title;
            }
            return success;
        }

        /// <summary>
        /// Phone, mobile, email and fax are stored exactly as given, with no trimming.
        /// </summary>
        public bool SetPhone(string Phone)
        {
            bool success = true;
            if (success)
            {
                phone = Phone;
            }
            return success;
        }

        public bool SetMobile(string Mobile)
        {
            bool success = true;
            if (success)
            {
                mobile = Mobile;
            }
            return success;
        }
        public bool SetEmail(string Email)
        {
            bool success = true;
            if (success)
            {
                email = Email;
            }
            return success;
        }

        public bool SetFax(string fax)
        {
            bool success = true;
            if (success)
            {
                this.fax = fax;
            }
            return success;
        }

        public bool SetIsProjectRecipient(bool isProjectRecipient)
        {
            bool success = true;
            if (success)
            {
                projectRecipient = isProjectRecipient;
            }
            return success;
        }

        public bool SetIsPrequalRecipient(bool? isPrequalRecipient)
        {
            bool success = true;
            if (success)
            {
                prequalRecipient = isPrequalRecipient;
            }
            return success;
        }

        public bool SetIsGeneralUpdateRecipient(bool isGeneralUpdateRecipient)
        {
            bool success = true;
            if (success)
            {
                generalOrUpdateRecipient = isGeneralUpdateRecipient;
            }
            return success;
        }

        /// <summary>
        /// Stores the given object itself; if it is null, the role getter later reads back a fresh
        /// empty Role.
        /// </summary>
        public bool SetCompanyRole(Role companyRole)
        {
            bool success = true;
            if (success)
            {
                role = companyRole;
            }
            return success;
        }
        /// <summary>
        /// Stores the reference itself, so the caller's object and this contact share any later
        /// changes to it.
        /// </summary>
        public bool SetTimeZone(ZALLENEXTimeZone timeZone)
        {
            bool success = true;
            if (success)
            {
                this.timeZone = timeZone;
            }
            return success;
        }

        /// <summary>
        /// Lists a first or last name that is null, empty or whitespace only, and turns that list
        /// into a message through ConcatRequiredFieldsForMessage. Only when no name is missing does
        /// it check a non-empty email with ValidateEmailAddress.
        /// </summary>
        public static string ValidAllData(Contact myNewContactToValidate)
        {
            string errormessage = null;

            List<string> requiredFieldsList = new List<string>();

            if (string.IsNullOrWhiteSpace(myNewContactToValidate.firstName) || string.IsNullOrEmpty(myNewContactToValidate.firstName))
            {
                requiredFieldsList.Add(ContactInfoString.LabelFirstName);
            }
            if (string.IsNullOrWhiteSpace(myNewContactToValidate.lastName) || string.IsNullOrEmpty(myNewContactToValidate.lastName))
            {
                requiredFieldsList.Add(ContactInfoString.LabelLastName);
            }

            errormessage = ZALLENEXToolBox.ConcatRequiredFieldsForMessage(requiredFieldsList);

            // The email is not checked while a name is missing, and a null or empty email is never
            // checked at all.
            if (requiredFieldsList.Count < 1)
            {
                if (!string.IsNullOrEmpty(myNewContactToValidate.email))
                {
                    if (!ZALLENEXToolBox.ValidateEmailAddress(myNewContactToValidate.email))
                    {
                        if (errormessage == null)
                        {
                            errormessage = GeneralString.LabelFeedbackValidEmail;
                        }
                        else
                        {
                            errormessage = GeneralString.LabelAnd + " " + GeneralString.LabelFeedbackValidEmail;
                        }
                        
                    }
                }
            }

           
            return errormessage;
        }
    }
}
