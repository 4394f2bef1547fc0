/*
 * Saves the logged-in user's name, user key and passport key from User.Instance into the private
 * preferences file TalriTixUser, and reads each back as an empty string when it is absent.
 * SetSharedPreferencesFromUserInstance writes the three session values together in one commit. The
 * device key is made by the first GetDeviceKey call and then reused across starts. Every access
 * goes through Application.Context, so the app context must exist before any call.
 */
using System;
using Android.App;
using Android.Content;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// The session kept on the phone between starts: who logged in and with which passport key, and this device's key.
    /// </summary>
    public class UserSharedPreferences
    {
        public static UserSharedPreferences Instance { get; } = new UserSharedPreferences();

        const string KeyUsername = "username", KeyUserkey = "userKey", KeyPassportkey = "passportKey", KeyDeviceKey = "deviceKey";

        static ISharedPreferences Preferences
        {
            get { return Application.Context.GetSharedPreferences("TalriTixUser", FileCreationMode.Private); }
        }

        public string GetUsername() { return Preferences.GetString(KeyUsername, string.Empty); }
        public string GetUserkey() { return Preferences.GetString(KeyUserkey, string.Empty); }
        public string GetPassportkey() { return Preferences.GetString(KeyPassportkey, string.Empty); }

        public string GetDeviceKey()
        {
            string deviceKey = Preferences.GetString(KeyDeviceKey, string.Empty);
            if (deviceKey == string.Empty)
            {
                // A new GUID as 32 hex digits without dashes is committed before it is returned,
                // so every later call reads the same key.
                deviceKey = Guid.NewGuid().ToString("N");
                Preferences.Edit().PutString(KeyDeviceKey, deviceKey).Commit();
            }
            return deviceKey;
        }

        public void SetSharedPreferencesFromUserInstance()
        {
            Preferences.Edit()
                .PutString(KeyUsername, User.Instance.username)
                .PutString(KeyUserkey, User.Instance.userKey)
                .PutString(KeyPassportkey, User.Instance.passportKey)
                .Commit();
        }

        // Forgets the session; the device's key stays.
        public void ClearUserSharedPreferences()
        {
            Preferences.Edit().Remove(KeyUsername).Remove(KeyUserkey).Remove(KeyPassportkey).Commit();
        }
    }
}
