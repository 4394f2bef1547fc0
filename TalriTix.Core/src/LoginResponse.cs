/*
 * Holds the fields of a login reply and builds a display name from the first, middle and last
 * names.
 */
using System.Collections.Generic;

namespace TalriTix.Core
{
    public class LoginResponse
    {
        public string userkey { get; set; }
        public string userName { get; set; }
        public string sessionId { get; set; }
        public string firstName { get; set; }
        public string middleName { get; set; }
        public string lastName { get; set; }
        public string passportKey { get; set; }
        public string deviceKey { get; set; }
        public string fullUserName { get; private set; }

        //Returned when calling login web service and error returned
        public List<Table1> Table1 { get; set; }

        /// <summary>
        /// Call this after the name fields are set; fullUserName has a private setter and is filled
        /// only here. Only string.Empty counts as missing: first A, middle empty, last C gives "A
        /// C"; middle B with last empty gives "A B"; both empty gives "A " with a trailing space.
        /// </summary>
        public void SetFullUserName()
        {
            fullUserName = firstName;
            if (middleName != string.Empty && lastName != string.Empty)
            {
                fullUserName = fullUserName + " " + middleName + " " + lastName;
            }
            else if (middleName != string.Empty)
            {
                fullUserName = fullUserName + " " + middleName;
            }
            else
            {
                fullUserName = fullUserName + " " + lastName;
            }
        }
    }

    //Returned when calling login web service and error returned
    public class Table1
    {
        public string Error { get; set; }
    }
}
