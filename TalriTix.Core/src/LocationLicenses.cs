/*
 * Holds one location license as read from and written to JSON: key, country, state, number, class
 * and an optional expiration date, each bound to a camel-case JSON name.
 */
using System;
using Newtonsoft.Json;

namespace TalriTix.Core
{
    public class LocationLicenses
    {
        [JsonProperty("locationLicenseKey")]
        public int LocationLicenseKey { get; set; }
        [JsonProperty("country")]
        public Country Country { get; set; }
        [JsonProperty("state")]
        public State State { get; set; }
        [JsonProperty("number")]
        public String Number;
        [JsonProperty("licenseClass")]
        public String LicenseClass { get; set; }
        [JsonProperty("expirationDate")]
        public DateTime? ExpirationDate { get; set; }
    }
}
