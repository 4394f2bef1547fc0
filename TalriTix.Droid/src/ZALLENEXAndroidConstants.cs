using System.Collections.Generic;
using Android;

namespace TalriTix.Droid
{
    public static class ZALLENEXAndroidConstants
    {
        // Request codes of the permissions the app asks for (AddNewFileOrPhotoActivity answers request 1).
        public enum PERMISSION_CODES
        {
            STORAGE_ADD_FROM_OUTSIDE = 1,
        }

        public static string[] permissionsStorage = { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };

        /// <summary>
        /// The entries are upper case and the set compares case-sensitively, so upper-case an
        /// extension before looking it up.
        /// </summary>
        public static ICollection<string> imageExtensionsPossibility = new HashSet<string> { ".JPG", ".JPEG", ".PNG", ".GIF", ".BMP" };

        // Each upload and download shows its own notification.
        public static int planRoomUploadFileNotificationKey = 1000;
        public static int planRoomDownloadFileNotificationKey = 2000;
    }
}
