/*
 * Data models for companies and their locations as the backend's JSON carries them, plus the small
 * lookup types they point to. CompanyInfo holds a headquarters LocationInfo and a list of further
 * locations; LocationInfo holds an address, offices and the user who manages it. The editors
 * change these objects through Set methods, compare an edited copy with the loaded one by their
 * JSON, and check them with ValidAllData. Most property names are lower-case to match the JSON;
 * the capitalized ones carry a JsonProperty name instead.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TalriTix.Core.ViewModels.Global;

namespace TalriTix.Core
{
    public class CompanyForList
    {
        public string companyKey { get; set; }
        public string companyName { get; set; }
        public string name { get; set; }
    }

    public class CompanyGroup
    {
        public string companyGroupKey { get; set; }
        public string name { get; set; }
    }

    public class DuplicateCompany
    {
        public string companyKey { get; set; }
        public string name { get; set; }
        public string locationName { get; set; }
    }

    public class Qualification
    {
        public string qualificationKey { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// OptOut serializes every public property unless it is marked ignored, so any property added
    /// here becomes part of the object's JSON and of the IsEqualTo_ByJSON comparison.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class CompanyInfo
    {
        public string companyKey { get; set; }
        public string name { get; set; }
        public string website { get; set; }
        /// <summary>
        /// These flags are nullable, so an unset flag can be told apart from false.
        /// </summary>
        public bool? doNotUse { get; set; }
        public bool? outOfBusiness { get; set; }
        public string fein { get; set; }
        public string contractLimit { get; set; }
        /// <summary>
        /// The JSON name stays lower-case while the C# property is capitalized.
        /// </summary>
        [JsonProperty("expirationDate")]
        public DateTime? ExpirationDate { get; set; }
        public string organization { get; set; }
        public Qualification qualification { get; set; }
        public string decisionNote { get; set; }
        public bool? smartInsight { get; set; }
        public LocationInfo headquarters { get; set; }
        public List<LocationInfo> locations { get; set; }

        /// <summary>
        /// Headquarters and locations start non-null, so a new CompanyInfo already has an empty
        /// headquarters and an empty location list to fill without null checks.
        /// </summary>
        public CompanyInfo()
        {
            headquarters = new LocationInfo();
            locations = new List<LocationInfo>();
        }

        /// <summary>
        /// Each setter stores its value as given and returns true unconditionally. None of them
        /// validates.
        /// </summary>
        public bool SetUpdateKey(string companyKey) { this.companyKey = companyKey; return true; }
        public bool SetCompanyName(string name) { this.name = name; return true; }
        public bool SetWebsite(string website) { this.website = website; return true; }
        public bool SetDoNotUse(bool doNotUse) { this.doNotUse = doNotUse; return true; }
        public bool SetOutOfBusiness(bool outOfBusiness) { this.outOfBusiness = outOfBusiness; return true; }
        public bool SetFein(string fein) { this.fein = fein; return true; }
        public bool SetContractLimit(string contractLimit) { this.contractLimit = contractLimit; return true; }
        public bool SetOrganization(string organization) { this.organization = organization; return true; }
        public bool SetDecisionNote(string decisionNote) { this.decisionNote = decisionNote; return true; }

        public bool IsEqualTo_ByJSON(CompanyInfo company)
        {
            return ZALLENEXToolBox.IsEqualTo_ByJSON(this, company);
        }

        /// <summary>
        /// Only the name is required. A null, empty or whitespace-only name adds the company-name
        /// label, and ConcatRequiredFieldsForMessage turns the collected labels into the message.
        /// </summary>
        public static string ValidAllData(CompanyInfo company)
        {
            var requiredFields = new List<string>();
            if (string.IsNullOrWhiteSpace(company.name))
            {
                requiredFields.Add(CompanyDetailString.LabelCompanyName);
            }
            return ZALLENEXToolBox.ConcatRequiredFieldsForMessage(requiredFields);
        }
    }

    public class PhysicalAddress
    {
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string city { get; set; }
        public string county { get; set; }
        public string zipCode { get; set; }
        public string plusFour { get; set; }
        public Country country { get; set; }
        public State state { get; set; }
    }

    [JsonObject(MemberSerialization.OptOut)]
    public class LocationInfo
    {
        public string locationKey { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public string fax { get; set; }
        /// <summary>
        /// This is a plain bool, so a location always serializes isPublic, as false when unset.
        /// </summary>
        public bool isPublic { get; set; }
        public List<string> duns { get; set; }
        [JsonProperty("physicalAddress")]
        public PhysicalAddress PhysicalAddress { get; set; }
        public InternalOffice internalOffice { get; set; }
        public List<InternalOffice> sharedOffices { get; set; }
        [JsonProperty("userLocationManager")]
        public UserLocationManager UserLocationManager { get; set; }

        /// <summary>
        /// Every list and nested object except internalOffice starts non-null.
        /// </summary>
        public LocationInfo()
        {
            duns = new List<string>();
            PhysicalAddress = new PhysicalAddress();
            sharedOffices = new List<InternalOffice>();
            UserLocationManager = new UserLocationManager();
        }

        public bool SetLocationKey(string locationKey) { this.locationKey = locationKey; return true; }
        public bool SetLocationName(string name) { this.name = name; return true; }
        public bool SetPhone(string phone) { this.phone = phone; return true; }
        public bool SetFax(string fax) { this.fax = fax; return true; }
        /// <summary>
        /// The caller's list itself is stored, not a copy, so later changes to that list show here.
        /// </summary>
        public bool SetDUNS(List<string> duns) { this.duns = duns; return true; }
        public bool SetUserLocationManager(UserLocationManager manager) { UserLocationManager = manager; return true; }

        /// <summary>
        /// A new InternalOffice is built rather than the current one being changed, so an office
        /// object that is also referenced elsewhere is left untouched.
        /// </summary>
        public bool SetInternalOffice(string internalOfficeKey, string name)
        {
            internalOffice = new InternalOffice() { internalOfficeKey = internalOfficeKey, name = name };
            return true;
        }

        public bool IsEqualTo_ByJSON(LocationInfo location)
        {
            return ZALLENEXToolBox.IsEqualTo_ByJSON(this, location);
        }

        /// <summary>
        /// As for companies, only the location name is required, and whitespace-only counts as
        /// missing.
        /// </summary>
        public static string ValidAllData(LocationInfo location)
        {
            var requiredFields = new List<string>();
            if (string.IsNullOrWhiteSpace(location.name))
            {
                requiredFields.Add(CompanyDetailString.LabelLocationName);
            }
            return ZALLENEXToolBox.ConcatRequiredFieldsForMessage(requiredFields);
        }
    }

    public class UserLocationManager
    {
        [JsonProperty("userKey")]
        public string UserKey { get; set; }
        public string username { get; set; }
        public string firstName { get; set; }
        public string middleName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }

        public string GetFullName()
        {
            // The three parts are joined with spaces, then a doubled space is collapsed and the
            // result trimmed. A null part joins as empty, so "Ann", null, "Lee" gives "Ann  Lee"
            // and then "Ann Lee".
            return string.Join(" ", new[] { firstName, middleName, lastName }).Replace("  ", " ").Trim();
        }
    }

    public class InternalOffice
    {
        public string internalOfficeKey { get; set; }
        public string name { get; set; }
        /// <summary>
        /// This is selection state for the screen only. JsonIgnore keeps it out of request bodies
        /// and out of JSON comparisons.
        /// </summary>
        [JsonIgnore]
        public bool selected { get; set; }
    }

    public class Country
    {
        public string countryKey { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string phoneCode { get; set; }
    }

    public class State
    {
        public string stateKey { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string phoneCode { get; set; }
    }

    public class Certification
    {
        public string certificationKey { get; set; }
        public string name { get; set; }
        public string abbreviation { get; set; }
        public string type { get; set; }

        public bool IsEqualTo(Certification certification)
        {
            // Two certifications are equal when both key and name match. object.Equals counts two
            // nulls as equal, so two certifications with neither key nor name compare equal.
            return object.Equals(certificationKey, certification.certificationKey) && object.Equals(name, certification.name);
        }
    }
}
