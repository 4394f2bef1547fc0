/*
 * Links a certification to a number, an agency and an expiration date, serialized under explicit
 * lower-case JSON names. The expiration is held as text in a private serialized property. It is
 * exposed as a nullable DateTime that parses and formats the "yyyy-MM-dd" pattern with the
 * invariant culture. Equality is checked either field by field, with the nested certification
 * compared by its own IsEqualTo, or by comparing whole JSON strings.
 */
using System;
using Newtonsoft.Json;
using System.Globalization;
using TalriTix.Core.ViewModels.Global;

namespace TalriTix.Core
{
    [JsonObject(MemberSerialization.OptOut)]
    public class LocationCertification
    {
        [JsonProperty("locationCertificationKey")]
        public string LocationCertificationKey { get; set; }

        [JsonProperty("certification")]
        public Certification certification { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        /// <summary>
        /// Private, yet serialized under "expiration" because of JsonProperty; null and empty text
        /// both read back through Expiration as null.
        /// </summary>
        [JsonProperty("expiration")]
        private string expiration { get; set; }

        [JsonIgnore]
        public DateTime? Expiration
        {
            get
            {
                DateTime date;
                // Text that is null, empty, or not exactly a four-digit year, month and day joined
                // by dashes yields null instead of throwing.
                if(!DateTime.TryParseExact(expiration, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return null;

                return date;
            }
            set
            {
                // Null stores null and default(DateTime) stores empty text; any other value keeps
                // only its date part, so a value with a time of day reads back at midnight.
                expiration = value.HasValue ? (value.Value != default(DateTime) ? value.Value.ToString("yyyy-MM-dd") : string.Empty) : null;
            }
        }

        [JsonProperty("agency")]
        public string Agency { get; set; }

        /// <summary>
        /// Has no JsonIgnore, so under OptOut it is serialized and affects IsEqualTo_ByJSON, though
        /// IsEqualTo ignores it.
        /// </summary>
        public bool Selected
        {
            get;
            set;
        }

        /// <summary>
        /// Leaves the expiration text null, so Expiration reads as null until it is set.
        /// </summary>
        public LocationCertification()
        {
            LocationCertificationKey = string.Empty;
            certification = new Certification();
            Number = string.Empty;
            Agency = string.Empty;
        }


        public bool SetLocationCertificationKey(string locationCertificationKey)
        {
            bool success = true;
            if(success)
            {
                LocationCertificationKey = locationCertificationKey;
            }
            return success;
        }
        public bool SetAgency(string agency)
        {
            bool success = true;
            if (success)
            {
                Agency = agency;
            }
            return success;
        }
        public bool SetNumber(string number)
        {
            bool success = true;
            if (success)
            {
                Number = number;
            }
            return success;
        }
        public string  Serialize()
        {
            return ZALLENEXToolBox.SerializeToJSON(this);
        }
        public bool IsEqualTo_ByJSON(LocationCertification aCertification)
        {
            string jsonThis = ZALLENEXToolBox.SerializeToJSON(this);
            string jsonOther = ZALLENEXToolBox.SerializeToJSON(aCertification);

            if (object.Equals(jsonThis, jsonOther))
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Compares expirations as parsed dates, so stored null and empty text count as equal; this
        /// object's certification must be non-null for the nested call.
        /// </summary>
        public bool IsEqualTo(LocationCertification aLocationCertification)
        {
            if (object.Equals(LocationCertificationKey,aLocationCertification.LocationCertificationKey) &&
                object.Equals(Number, aLocationCertification.Number)                       &&
                object.Equals(Expiration, aLocationCertification.Expiration)               &&
                object.Equals(Agency, aLocationCertification.Agency)                       &&
                certification.IsEqualTo(aLocationCertification.certification))
            {
                return true;
            }
            else
                return false;
        }




        public static string  ValidAllData(LocationCertification myNewCertificationToValidate)
        {
            string errormessage = null;
             
            return errormessage;
        }
        
    }
}
