/*
 * A key and name pair written to JSON under the lower-case names laborStatusKey and name.
 */
using Newtonsoft.Json;

namespace TalriTix.Core
{
    public class LaborStatus
    {
        [JsonProperty("laborStatusKey")]
        public string LaborStatusKey { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
