/*
 * A data holder for one permission: its key, name and boolean value.
 */
using Newtonsoft.Json;

namespace TalriTix.Core
{
    public class UserPermission
    {
        #region Constructor
        public UserPermission()
        { }

        #endregion

        #region Properties
        public int permissionKey { get; set; }
        public string name { get; set; }
        public bool value { get; set; }
        #endregion
    }
}
