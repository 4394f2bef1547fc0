/*
 * Holds one code entry (a key, a type, a code value, a name and a stats string) that
 * Newtonsoft.Json writes to and reads from JSON. Values are changed through the Set methods, each
 * of which assigns and returns true. The private setters can still be filled by the serializer
 * because each property carries JsonProperty. IsEqualTo matches on key and name only, while
 * IsEqualTo_ByJSON compares the whole serialized form.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using TalriTix.Core.ViewModels.Global;
namespace TalriTix.Core
{
    [JsonObject(MemberSerialization.OptOut)]
    public class Code
    {
        
        [JsonProperty]
        public string codeKey
        {
            get;
            set;
        }

        [JsonProperty]
        public string type
        {
            get;
            private set;
        }
        [JsonProperty]
        public string code
        {
            get;
            private set;
        }
        [JsonProperty]
        public string name
        {
            get;
            private set;
        }
        [JsonProperty]
        public string stats
        {
            get;
            private set;
        }
        /// <summary>
        /// This flag has no JsonIgnore, so under OptOut it is written to JSON, and two codes that
        /// differ only here are unequal by IsEqualTo_ByJSON.
        /// </summary>
        public bool selected
        {
            get;
            set;
        }

        /// <summary>
        /// Every string starts empty rather than null, so GetCodeName and serialization see text
        /// until a setter stores something else.
        /// </summary>
        public Code()
        {
            codeKey = string.Empty;
            name  = string.Empty;
            type = string.Empty;
            code = string.Empty;
            stats = string.Empty;
        }
        public string Serialize()
        {
            return ZALLENEXToolBox.SerializeToJSON(this);
        }
        /// <summary>
        /// Returns true only when both JSON strings match exactly, so every serialized property
        /// counts, including selected.
        /// </summary>
        public bool IsEqualTo_ByJSON(Code code)
        {
            string jsonThis = ZALLENEXToolBox.SerializeToJSON(this);
            string jsonOther = ZALLENEXToolBox.SerializeToJSON(code);

            if (object.Equals(jsonThis, jsonOther))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Compares only codeKey and name, so codes that differ in type, code or stats still count
        /// as equal; aCode must not be null.
        /// </summary>
        public bool IsEqualTo(Code aCode)
        {
            if(object.Equals(codeKey,aCode.codeKey) &&
               object.Equals(name,aCode.name))
            {
                return true;
            }
            else
                return false;
        }
        public bool SetUpdateKey(string updateKey)
        {
            bool success = true;
            if (success)
            {
                codeKey = updateKey;
            }
            return success;
        }
        public bool SetCodeName(string codeName)
        {
            bool success = true;
            if (success)
            {
                name = codeName;
            }
            return success;
        }
        public bool SetInvStatus(string invstat)
        {
            bool success = true;
            if (success)
            {
                stats = invstat;
            }
            return success;
        }
        public bool SetCode(string code)
        {
            bool success = true;
            if (success)
            {
                this.code = code;
            }
            return success;
        }
        public bool SetCodeType(string codeType)
        {
            bool success = true;
            if(success)
            {
                type = codeType;
            }
            return success;
        }
        /// <summary>
        /// Joins code and name with a spaced dash: code "A1" and name "Paint" give "A1 - Paint",
        /// and two empty strings give " - ".
        /// </summary>
        public string GetCodeName()
        {
            return code +" - "+name;
        }
        public string GetCodeStats()
        {
            return stats;
        }
        public static string ValidAllData(List<string> myCodeListToAdd)
        {
            string errormessage = null;

           

            return errormessage;


        }

    }
}
