/*
 * A serializable pair of a title key and its name, both freely settable and written to JSON.
 */
using Newtonsoft.Json;


namespace TalriTix.Core
{
    [JsonObject(MemberSerialization.OptOut)]
    public class CompanyTitle
    {
        [JsonProperty]
        public string titleKey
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
}
