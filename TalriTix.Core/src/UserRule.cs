/*
 * A data holder for one numbered rule and its description.
 */
using Newtonsoft.Json;

namespace TalriTix.Core
{
    public class UserRule
    {
        #region Properties
        public int ruleNumber { get; set; }
        public string ruleDescription { get; set; }
        #endregion

        #region Constructor
        public UserRule()
        { }

        #endregion
    }
}
