/*
 * Holds one company location's data (company info, location info, and lists of contacts, codes,
 * certifications and licenses) and lets callers edit it and compare it through JSON. With opt-out
 * serialization, the lowercase members carry the JSON shape. The PascalCase wrappers are ignored
 * by JSON and re-create an empty object or list when the backing member is null. The constructor
 * fills every member, so the keyed Update, Delete and Get methods can work on the backing lists
 * directly. Each Update inserts when the item has no key and replaces by key otherwise, while
 * copying and every equality check go through ZALLENEXToolBox JSON strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace TalriTix.Core
{
    /// <summary>
    /// OptOut serializes every public member not marked JsonIgnore, and the private list properties
    /// are included because they carry JsonProperty, so the JSON holds the six lowercase members
    /// and none of the wrappers.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class CompanyLocationDetails
    {
        /// <summary>
        /// Reads the backing members directly, so a null companyInformation or locationInformation
        /// assigned through a setter throws here instead of being re-created. For names X and Y it
        /// returns "X (Y) ", trailing space included.
        /// </summary>
        public string GetCompanyAndLocationName()
        {
            return companyInformation.name + " (" + locationInformation.name + ") ";
        }
    
        [JsonProperty]
        public CompanyInfo companyInformation { get; set; }

        /// <summary>
        /// The getter creates and stores an empty CompanyInfo whenever the backing member is null,
        /// so code using this wrapper never receives null; the wrappers below repeat this pattern
        /// for their own members.
        /// </summary>
        [JsonIgnore]
        public CompanyInfo CompanyInformation
        {
            get
            {
                if (companyInformation == null)
                {
                    return companyInformation = new CompanyInfo();
                }
                else
                {
                    return companyInformation;
                }
            }
            set
            {
                companyInformation = value;
            }
        }

        [JsonProperty]
        public LocationInfo locationInformation { get; set; }

        [JsonIgnore]
        public LocationInfo LocationInformation
        {
            get
            {
                if (locationInformation == null)
                {
                    return locationInformation = new LocationInfo();
                }
                else
                {
                    return locationInformation;
                }
            }
            set
            {
                locationInformation = value;
            }
        }

        /// <summary>
        /// Private, but serialized through JsonProperty; outside code reaches it through Contacts.
        /// </summary>
        [JsonProperty]
        private List<Contact> contacts { get; set; }

        [JsonIgnore]
        public List<Contact> Contacts
        {
            get
            {
                if (contacts == null)
                {
                    return contacts = new List<Contact>();
                }
                else
                {
                    return contacts;
                }
            }
            set
            {
                contacts = value;
            }
        }

        [JsonProperty]
        private List<Code> codes { get; set; }

        [JsonIgnore]
        public List<Code> Codes
        {
            get
            {
                if (codes == null)
                {
                    return codes = new List<Code>();
                }
                else
                {
                    return codes;
                }
            }
            set
            {
                codes = value;
            }
        }

        [JsonProperty]
        private List<LocationCertification> locationCertifications { get; set; }

        [JsonIgnore]
        public List<LocationCertification> LocationCertifications
        {
            get
            {
                if (locationCertifications == null)
                {
                    return locationCertifications = new List<LocationCertification>();
                }
                else
                {
                    return locationCertifications;
                }
            }
            set
            {
                locationCertifications = value;
            }
        }

        [JsonProperty]
        private List<LocationLicenses> locationLicenses { get; set; }

        [JsonIgnore]
        public List<LocationLicenses> LocationLicenses
        {
            get
            {
                if (locationLicenses == null)
                {
                    return locationLicenses = new List<LocationLicenses>();
                }
                else
                {
                    return locationLicenses;
                }
            }
            set
            {
                locationLicenses = value;
            }
        }

        /// <summary>
        /// Fills every member so the Update, Delete and Get methods, which use the backing lists
        /// directly, find non-null lists on a fresh instance.
        /// </summary>
        public CompanyLocationDetails()
        {
            companyInformation = new CompanyInfo();
            locationInformation = new LocationInfo();
            contacts = new List<Contact>();
            codes = new List<Code>();
            locationCertifications = new List<LocationCertification>();
            locationLicenses = new List<LocationLicenses>();
            // Runs after locationInformation is assigned, giving the new LocationInfo its own
            // UserLocationManager instance.
            locationInformation.SetUserLocationManager(new UserLocationManager());
        }

        public CompanyLocationDetails CopyLocation()
        {
            return ViewModels.Global.ZALLENEXToolBox.CloneByJson<CompanyLocationDetails>(this);
        }
        
        /// <summary>
        /// Each Serialize method hands one member to the toolbox's SerializeToJSON with its
        /// declared type: Serialize covers the whole object and the others cover one part each.
        /// </summary>
        public string Serialize()
        {
            return ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<CompanyLocationDetails>(this);
        }
        public string SerializeCompanyInfo()
        {
            return ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<CompanyInfo>(companyInformation);
        }
        public string SerializeLocationInfo()
        {
            return ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<LocationInfo>(locationInformation);
        }
        public string SerializeContactsList()
        {
            return ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<List<Contact>>(contacts);
        }
        public string SerializeCodesList()
        {
            return ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<List<Code>>(codes);
        }
        public string SerializeCertificationsList()
        {
            return ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<List<LocationCertification>>(locationCertifications);
        }

        /// <summary>
        /// Insert-or-replace keyed on contactKey. A null or empty key appends the contact and
        /// returns that same null or empty key, so a null result does not on its own mean nothing
        /// was stored. A known key with a changed contact replaces it and returns the key, while an
        /// unknown key or an IsEqualTo match returns null and leaves the list untouched.
        /// </summary>
        public string Update(Contact newContact) //Inserts or updates contact to list of location contacts
        {
            if (string.IsNullOrEmpty(newContact.contactKey))
            {
                contacts.Add(newContact);
            }
            else
            {
                Contact contact = GetContactByKey(newContact.contactKey);

                if (contact == null)
                {
                    return null;
                }
                else
                {
                    if (contact.IsEqualTo(newContact))
                    {
                        return null;
                    }
                    else
                    {
                        // Replacing at the found index keeps the contact's slot in the list
                        // instead of moving it to the end.
                        int i = contacts.IndexOf(contact);
                        contacts[i] = newContact;
                    }
                }
            }

            return newContact.contactKey;            
        }

        /// <summary>
        /// Returns false for an unknown key; otherwise returns the result of List.Remove, which
        /// removes one occurrence.
        /// </summary>
        public bool DeleteContactByKey(string contactKey)
        {
            Contact contact = GetContactByKey(contactKey);

            if (contact == null)
            {
                return false;
            }

            return contacts.Remove(contact);
        }

        public Contact GetContactByKey(string contactKey)
        {
            // Case-sensitive ordinal match; when several contacts share a key the first in list
            // order wins, and no match yields null.
            Contact contact = contacts.FirstOrDefault(c => c.contactKey == contactKey);
            if (contact == null)
            {
                return null;
            }
            else
                return contact;
        }
        
        public Contact GetContactByFullName(string FirstName, string LastName)
        {
            // Both names must match exactly, case included.
            Contact contact = contacts.FirstOrDefault(c => c.firstName == FirstName && c.lastName == LastName);
            if (contact == null)
            {
                return null;
            }
            else
                return contact;
        }
                
        public IList<Contact> GetContactsByFirstName(string FirstName)
        {
            // ToList yields an empty list, not null, when no first name matches.
            IList<Contact> contactList = contacts.Where(c => c.firstName == FirstName).ToList();
            if (contactList == null)
            {
                return null;
            }
            else
                return contactList;
        }

        public IList<Contact> GetContactsByLastName(string LastName)
        {
            IList<Contact> contactList = contacts.Where(c => c.lastName == LastName).ToList();
            if (contactList == null)
            {
                return null;
            }
            else
                return contactList;
        }

        /// <summary>
        /// Same insert-or-replace rules as the contact overload, keyed on codeKey and compared with
        /// Code.IsEqualTo.
        /// </summary>
        public string Update(Code newCode) //Inserts or updates code to list of location codes
        {
            if (string.IsNullOrEmpty(newCode.codeKey))
            {
                codes.Add(newCode);
            }
            else
            {
                Code code = GetCodeByKey(newCode.codeKey);

                if (code == null)
                {
                    return null;
                }
                else
                {
                    if (code.IsEqualTo(newCode))
                    {
                        return null;
                    }
                    else
                    {
                        int i = codes.IndexOf(code);
                        codes[i] = newCode;
                    }
                }
            }

            return newCode.codeKey;
        }

        public bool DeleteCodeByKey(string codeKey)
        {
            Code code = GetCodeByKey(codeKey);

            if (code == null)
            {
                return false;
            }

            return codes.Remove(code);
        }

        public Code GetCodeByKey(string codeKey)
        {
            Code code = codes.FirstOrDefault(c => c.codeKey == codeKey);
            if (code == null)
            {
                return null;
            }
            else
                return code;
        }

        public Code GetCodeByName(string codeName)
        {
            // Matches on the value GetCodeName returns, first match only, and null when none
            // matches.
            Code code = codes.FirstOrDefault(c => c.GetCodeName() == codeName);
            if (code == null)
            {
                return null;
            }
            else
                return code;
        }

        /// <summary>
        /// The key and the comparison both come from the nested certification, so that member must
        /// be non-null. A change only in other members of LocationCertification counts as no change
        /// and returns null. Otherwise the contact overload's rules apply: an empty key appends and
        /// a known changed key replaces in place.
        /// </summary>
        public string Update(LocationCertification locationCertification) //Inserts or updates certification to list of certifications
        {
            if (string.IsNullOrEmpty(locationCertification.certification.certificationKey))
            {
                locationCertifications.Add(locationCertification);
            }
            else
            {
                LocationCertification certification = GetCertificationByKey(locationCertification.certification.certificationKey);

                if (certification == null)
                {
                    return null;
                }
                else
                {
                    if (certification.certification.IsEqualTo(locationCertification.certification))
                    {
                        return null;
                    }
                    else
                    {
                        int i = locationCertifications.IndexOf(certification);
                        locationCertifications[i] = locationCertification;
                    }
                }
            }

            return locationCertification.certification.certificationKey;
        }

        public bool DeleteCertificationByKey(string certificationKey)
        {
            LocationCertification certification = GetCertificationByKey(certificationKey);

            if (certification == null)
            {
                return false;
            }

            return locationCertifications.Remove(certification);
        }

        public LocationCertification GetCertificationByKey(string certificationKey)
        {
            // Reads c.certification for each entry, so every stored item needs a non-null
            // certification for the lookup to run.
            LocationCertification certification = locationCertifications.FirstOrDefault(c => c.certification.certificationKey == certificationKey);
            if (certification == null)
            {
                return null;
            }
            else
                return certification;
        }

        public IList<LocationCertification> GetCertificationByType(string type)
        {
            // Returns all entries whose certification type equals the argument exactly, or an
            // empty list when none do.
            return locationCertifications.Where(c => c.certification.type == type).ToList();
        }

        /// <summary>
        /// Compares the two objects' serialized JSON strings with string value equality. List order
        /// counts: the same contacts in a different order produce different text, so the result is
        /// false.
        /// </summary>
        public Boolean IsEqualTo(CompanyLocationDetails location)
        {
            String myParsedObject = ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<CompanyLocationDetails>(this);
            String anotherParsedObject = ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<CompanyLocationDetails>(location);

            if (Object.Equals(myParsedObject, anotherParsedObject))
                return true;
            else
                return false;
        }

        public Boolean ContactsListIsEqualTo(IList<Contact> anotherContactsList)
        {
            String myParsedObject = ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<List<Contact>>(this.contacts);
            // The other list is serialized as IList<Contact> while this one goes as List<Contact>;
            // equality holds only if both produce identical text, element order included.
            String anotherParsedObject = ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<IList<Contact>>(anotherContactsList);

            if (Object.Equals(myParsedObject, anotherParsedObject))
                return true;
            else
                return false;
        }

        public Boolean CodesListIsEqualTo(IList<Code> anotherCodesList)
        {
            String myParsedObject = ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<List<Code>>(this.codes);
            String anotherParsedObject = ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<IList<Code>>(anotherCodesList);

            if (Object.Equals(myParsedObject, anotherParsedObject))
                return true;
            else
                return false;
        }

        public Boolean CertificationsListIsEqualTo(IList<Certification> anotherCertificationsList)
        {
            // Projects each LocationCertification to its nested certification before serializing,
            // so only certifications take part and other LocationCertification members are
            // ignored.
            String myParsedObject = ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<List<Certification>>(this.locationCertifications.Select(c => c.certification).ToList());
            String anotherParsedObject = ViewModels.Global.ZALLENEXToolBox.SerializeToJSON<IList<Certification>>(anotherCertificationsList);

            if (Object.Equals(myParsedObject, anotherParsedObject))
                return true;
            else
                return false;
        }
    }
}
