/*
 * Downloads, stores, opens and reads files on external storage, and prepares some related views.
 * Download paths are built as external storage root, then "SB Downloads", then the current user's
 * name, then a project folder whose name has certain characters removed.
 * GetCompleteFilePathToDownload and DownloadFile build paths through that same chain, so a
 * downloaded file can be found again by project and file name. DownloadFile fetches bytes over
 * HTTP, writes them, and turns a progress notification into one that can open the file through a
 * view intent. That intent's MIME type comes from GetFileMimeType, which OpenFile also uses. Other
 * helpers copy content-URI data into a folder, read file bytes back, resolve media paths, decode
 * scaled bitmaps, turn a percentage into dp and render SVG resources to bitmaps.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Webkit;
using Android.Widget;
using Color = Android.Graphics.Color;
using File = Java.IO.File;
using Path = System.IO.Path;
using Environment = Android.OS.Environment;
using Android.Net;
using Android.OS;
using System.Runtime;
using TalriTix.Core;
using Java.Lang;
using Java.IO;
using XamSvg.Shared.Cross;
using XamSvg;
using static Android.Provider.MediaStore;
using static Android.Provider.MediaStore.Images;

namespace TalriTix.Droid
{
    /// <summary>
    /// Pairs a Java file handle with a byte array; DownloadFileFromUri returns one holding the
    /// copied file and the contents read back from it. Nothing here checks that the bytes belong to
    /// the file.
    /// </summary>
    public class AndroidLocalFile
    {
        File file;
        public File File
        {
            get { return file; }
            set { file = value; }
        }

        byte[] fileData;
        public byte[] FileData
        {
            get { return fileData; }
            set { fileData = value; }
        }

        public AndroidLocalFile(File file, byte[] byteArray)
        {
            File = file;
            FileData = byteArray;
        }
    }

    #region SVG2XML

    /// <summary>
    /// Ignores the incoming color and returns one fixed value, so everything this mapper is applied
    /// to is drawn in that single color.
    /// </summary>
    public class ColorMapperWhite : ISvgColorMapper
    {
        public CxColor MapColor(CxColor pColor)
        {
            return new CxColor(255, 255, 255, 255); //white
        }
    }

    #endregion

    public static class FileUtilities
    {
        #region ConfigPathDestination
        /// <summary>
        /// Builds external storage root / "SB Downloads" / username / projectName. projectName is
        /// used exactly as passed, so callers run it through ProjectNameToFolderName first.
        /// Path.Combine throws if the username is null.
        /// </summary>
        private static string ConfigurePathDestinationForDownloads(string projectName)
        {
            return Path.Combine(Path.Combine(Path.Combine(Environment.ExternalStorageDirectory.Path, "SB Downloads"),User.Instance.username), projectName);
        }
        #endregion

        #region Method to convert Project name to Folder Name
        /************************ ALL THE METHODS NEEDED TO DOWNLOAD FILES AND OPEN THEM ****************************/
        /// <summary>
        /// Change the project name in to a readable name for the folder 
        /// </summary>
        /// <param name="projectName"> Name of the project</param>
        /// <returns></returns>
        private static string ProjectNameToFolderName(string projectName)
        {
            // Deletes each of the ten listed characters with one Replace apiece, so "Plan #4: A/B"
            // becomes "Plan 4 AB". Any other character passes through. A name made only of removed
            // characters becomes empty, and Path.Combine then puts files directly in the user
            // folder. A null name throws here.
            projectName = projectName.Replace("#", string.Empty);
            projectName = projectName.Replace("%", string.Empty);
            projectName = projectName.Replace("&", string.Empty);
            projectName = projectName.Replace("*", string.Empty);
            projectName = projectName.Replace(":", string.Empty);
            projectName = projectName.Replace("?", string.Empty);
            projectName = projectName.Replace("/", string.Empty);
            projectName = projectName.Replace("{", string.Empty);
            projectName = projectName.Replace("}", string.Empty);
            projectName = projectName.Replace("|", string.Empty);
            return projectName;
        }

        /// <summary>
        /// Gives the exact path DownloadFile writes to, so a caller can check for or open an
        /// earlier download. fileName is appended unchanged after the sanitized project folder.
        /// </summary>
        public static string GetCompleteFilePathToDownload(string projectName, string fileName)
        {

            string documentsPath = ConfigurePathDestinationForDownloads(ProjectNameToFolderName(projectName));
            return Path.Combine(documentsPath, fileName);
        }
        #endregion

        #region Method to open a document
        public static void OpenFile(Activity context, string localPath)
        {
            //Intent for open the file with another app
            try
            {
                Intent intent = new Intent();
                File file = new File(localPath);
                var uri = Android.Net.Uri.FromFile(file);
                string mimeType = GetFileMimeType(file.Name);
                intent.SetAction(Intent.ActionView);
                intent.SetDataAndType(uri, mimeType);
                context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(context, GeneralString.LabelFeedbackApplicationExtraNotFound, ToastLength.Short).Show();
            }
        }
        #endregion

        #region Method to Download a document
        /// <summary>
        /// Download a file from a server
        /// </summary>
        /// <param name="context"> Context of the current activity </param>
        /// <param name="FileURL"> Base URL of the file</param>
        /// <param name="projectName">Name of the project for the folder</param>
        /// <returns>Bool to indicate if the process gets successfully the file</returns>
        public static async Task<bool> DownloadFile(Activity context, string FileURL, string fileName, string projectName)
        {

            // A malformed FileURL throws here, before the try, so it reaches the caller instead of
            // producing false. The steps are: build the paths, post an indeterminate notification
            // with a fresh id, download all bytes, create the folder, write the file, then repost
            // the same notification as finished.
            var uri = new System.Uri(FileURL);

            System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();

            // Created before the download and filled inside the continuation, because the pending
            // intent built there must point at the file just written.
            Intent intent = new Intent();


            string name = ProjectNameToFolderName(projectName);


            string documentsPath = ConfigurePathDestinationForDownloads(name);

            // Runs the same sanitizing and folder chain as documentsPath, so the file is written
            // into the folder that Mkdirs creates below.
            string localPath = GetCompleteFilePathToDownload(projectName, fileName);

            // Post-increment takes the counter's current value and then advances it, so each
            // download posts under its own id. Simultaneous downloads therefore don't replace each
            // other's notifications.
            int notificationId = ZALLENEXAndroidConstants.planRoomDownloadFileNotificationKey++;
            // Progress (0, 0, true) shows an indeterminate bar, and AutoCancel false keeps the
            // notification when it is tapped.
            var builder = new NotificationCompat.Builder(context)
                .SetAutoCancel(false)
                .SetContentTitle(fileName)
                .SetSmallIcon(Resource.Drawable.iconFilesWhite)
                .SetContentText(GeneralString.LabelTalriTixDownloading)
                .SetProgress(0, 0, true);

            NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager.Notify(notificationId, builder.Build());

            Toast.MakeText(context, BidProjectDetailString.LabelFileInfoDownloadStart, ToastLength.Short).Show();

            try
            {
                // The continuation runs once the download task ends, whether or not it succeeded.
                // Reading data.Result on a failed task throws, and awaiting the continuation
                // brings that exception into the catch below, which returns false. Awaiting also
                // means the finish toast and notification update run only after the file is on
                // disk.
                await client.GetByteArrayAsync(uri).ContinueWith(data =>
                {
                    // Mkdirs creates every missing folder in the chain. WriteAllBytes replaces any
                    // earlier file with the same name.
                    new File(documentsPath).Mkdirs();
                    System.IO.File.WriteAllBytes(localPath, data.Result);


                    File file = new File(localPath);
                    var fileUri = Android.Net.Uri.FromFile(file);
                    string mimeType = GetFileMimeType(file.Name);
                    intent.SetAction(Intent.ActionView);
                    intent.SetDataAndType(fileUri, mimeType);

                    builder.SetContentTitle(fileName)
                           .SetAutoCancel(false)
                           .SetSmallIcon(Resource.Drawable.iconFilesBlue)
                           .SetContentText(GeneralString.LabelTalriTixDownloadFinished)
                           .SetProgress(0, 0, false);

                    // When the extension maps to no known MIME type, the finished notification is
                    // posted without a tap action.
                    if (mimeType != null)
                    {
                        PendingIntent pIntent = PendingIntent.GetActivity(context, 1, intent, PendingIntentFlags.UpdateCurrent);
                        builder.SetContentIntent(pIntent);
                    }
                });
                Toast.MakeText(context, BidProjectDetailString.LabelFileInfoDownloadFinish, ToastLength.Short).Show();
                // Reposting under the same id replaces the progress notification rather than
                // adding a second one.
                notificationManager.Notify(notificationId, builder.Build());
                return true;
            }
            catch (System.Exception)
            {
                // Only a toast reports the failure here; the notification keeps whatever state it
                // was last posted with.
                Toast.MakeText(context, BidProjectDetailString.LabelFileInfoDownloadProblem, ToastLength.Short).Show();
                return false;
            }

        }
        #endregion

        #region Get MIME Type File
        /// <summary>
        /// Takes the extension the way a URL is parsed, lowercases it and looks it up in the
        /// platform MIME map. For example, "Plan.PDF" gives "pdf" and then "application/pdf".
        /// Returns null when no type is known.
        /// </summary>
        public static string GetFileMimeType(string fullFileName)
        {
            string mimeType = null;

            string extensionFile = MimeTypeMap.GetFileExtensionFromUrl(fullFileName);
            if (extensionFile != null)
            {
                mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extensionFile.ToLower());
            }

            return mimeType;
        }
        #endregion
        #region download file uploade in planroom categories

        /// <summary>
        /// Copies the content behind a content URI into the folder filePath, creating the folder if
        /// missing, and returns the copy together with its bytes. The copy is named after the
        /// provider's display name, cut to its last path segment. A failure in the cursor query,
        /// before the try, propagates; any failure while copying or reading back returns null.
        /// </summary>
        public static AndroidLocalFile DownloadFileFromUri(Activity context, Android.Net.Uri fileUri, string filePath)
        {
            Android.Database.ICursor cursor = context.ContentResolver.Query(fileUri, null, null, null, null);
            // Uses the display-name column of the first row. A file of that name already in the
            // folder is overwritten by the FileOutputStream below.
            int nameIndex = cursor.GetColumnIndex(Android.Provider.OpenableColumns.DisplayName);
            cursor.MoveToFirst();

            // Read the server's filename from the column.
            var fileName = System.IO.Path.GetFileName(cursor.GetString(nameIndex));
            cursor.Close();

            // Download the file.
            InputStream readStream = null;

            Java.IO.File file = new Java.IO.File(filePath);

            if (!file.Exists())
            {
                file.Mkdirs();
            }

            string destFile = System.IO.Path.Combine(filePath, fileName);

            try
            {
                readStream = new BufferedInputStream(context.ContentResolver.OpenInputStream(fileUri));

                byte[] buffer = new byte[1024];
                // Copies in 1024-byte chunks. Each ReadAsync task is waited on through .Result, so
                // the loop runs synchronously, and a result of -1 marks the end of the stream.
                var length = readStream.ReadAsync(buffer);

                var writeStream = new Java.IO.FileOutputStream(destFile);

                while (length.Result != -1)
                {
                    writeStream.Write(buffer, 0, length.Result);
                    length = readStream.ReadAsync(buffer);
                }
                writeStream.Close();

                File resultingFile = new File(destFile);
                if (readStream != null)
                    readStream.Close();

                // Reads the written file back whole, so the returned object carries the file's
                // bytes along with its handle.
                var fileStream = new FileStream(destFile, FileMode.Open, FileAccess.Read);
                byte[] fileData = new byte[fileStream.Length];
                fileStream.Read(fileData, 0, fileData.Length);
                fileStream.Close();

                return new AndroidLocalFile(resultingFile, fileData);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Chooses a glyph and a color resource for a file-list icon from the text after the last
        /// dot, compared in lowercase; "Bid.Final.XLSX" gives "xlsx". doc and docx share one glyph
        /// and color, as do xls and xlsx. A name with no dot is treated as its own extension and
        /// usually reaches the default branch.
        /// </summary>
        public static void SetTextAndColorForFileIcon(Activity context, string completedName, TextView lstviewicon)
        {
            string[] nameParts = completedName.Split(".".ToCharArray());
            var extension = nameParts[nameParts.Length - 1];
            extension = extension.ToLower();

            if (extension == "jpg")
            {
                lstviewicon.Text = "H";
                StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(lstviewicon, Resource.Color.jpgTinguers);
            }
            else if (extension == "png")
            {
                lstviewicon.Text = "[";
                StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(lstviewicon, Resource.Color.pngTinguers);
            }
            else if (extension == "gif")
            {
                lstviewicon.Text = "E";
                StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(lstviewicon, Resource.Color.gifTinguers);
            }
            else if (extension == "pdf")
            {
                lstviewicon.Text = "P";
                StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(lstviewicon, Resource.Color.pdfTinguers);
            }
            else if (extension == "doc")
            {
                lstviewicon.Text = "%";
                StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(lstviewicon, Resource.Color.docTinguers);
            }
            else if (extension == "docx")
            {
                lstviewicon.Text = "%";
                StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(lstviewicon, Resource.Color.docTinguers);
            }
            else if (extension == "xls")
            {
                lstviewicon.Text = "z";
                StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(lstviewicon, Resource.Color.xlsTinguers);
            }
            else if (extension == "xlsx")
            {
                lstviewicon.Text = "z";
                StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(lstviewicon, Resource.Color.xlsTinguers);
            }
            else if (extension == "zip")
            {
                lstviewicon.Text = "_";
                StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(lstviewicon, Resource.Color.zipTinguers);
            }
            else if (extension == "tif")
            {
                lstviewicon.Text = "7";
                StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(lstviewicon, Resource.Color.tifTinguers);
            }
            else if (extension == "txt")
            {
                lstviewicon.Text = "`";
                StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(lstviewicon, Resource.Color.txtTinguers);
            }
            else
            {
                // Any extension not matched above gets the default glyph and color.
                lstviewicon.Text = "{";
                StylesManager.Instance.SetAppIconWithCustomColor_Subheadline(lstviewicon, Resource.Color.defTinguers);
            }
        }

        /// <summary>
        /// Returns the file's whole contents, or null when opening or reading throws, for example
        /// for a missing file; callers must check for null.
        /// </summary>
        public static byte[] GetFileDataFromPath(string myFilePath)
        {
            byte[] fileDataBytes = null;

            try
            {
                var fileStream = new FileStream(myFilePath, FileMode.Open, FileAccess.Read);
                fileDataBytes = new byte[fileStream.Length];
                fileStream.Read(fileDataBytes, 0, fileDataBytes.Length);
                fileStream.Close();

            }
            catch (System.Exception) { }

            return fileDataBytes;
        }

        /// <summary>
        /// Returns the last path segment as Java's File parses it, so "/a/b/report.pdf" gives
        /// "report.pdf". Nothing is read from disk.
        /// </summary>
        public static string GetFileNameWithExtensionFromPath(string path)
        {

            File file = new Java.IO.File(path);

            return file.Name;
        }

        /// <summary>
        /// Resolves a media content URI to a file path with two queries. First, the first column of
        /// the URI's first row is taken and everything after its last colon is used as an id, so
        /// "image:42" gives "42". Then the external images table is queried for that _id's data
        /// column. If that query returns null or any step throws, for example when no row matches,
        /// the URI's own path part is returned.
        /// </summary>
        public static string GetPathFromUri(Android.Net.Uri contentUri, Activity context)
        {
            string filePath = "";
            string path = contentUri.Path;

            try
            {
                using (Android.Database.ICursor cursor = context.ContentResolver.Query(contentUri, null, null, null, null))
                {
                    cursor.MoveToFirst();
                    string id = cursor.GetString(0);
                    filePath = id.Substring(id.LastIndexOf(":") + 1);
                }

                string selector = "_id =? ";
                using (Android.Database.ICursor cursor = context.ContentResolver.Query(Android.Provider.MediaStore.Images.Media.ExternalContentUri,
                                            null, selector, new string[] { filePath }, null))
                {
                    if (cursor == null)
                    {
                        return path;
                    }

                    int columnIndex = cursor.GetColumnIndexOrThrow(MediaColumns.Data);
                    cursor.MoveToFirst();
                    path = cursor.GetString(columnIndex);
                }

            }
            catch (System.Exception)
            {

            }

            return path;
        }

        /// <summary>
        /// Decodes in two passes: the first reads only the image bounds, and the second decodes
        /// with InSampleSize. The factor divides the shorter side by its matching target. A
        /// 4000x3000 image for 800x600 has width &gt; height, so the factor is 3000/600 = 5. The
        /// decoder treats values below 1 as 1 and may round down to a power of two. A target of 0
        /// throws DivideByZeroException when that division runs.
        /// </summary>
        public static Bitmap LoadAndResizeBitmap(this string fileName, int width, int height)
        {

            // First we get the the dimensions of the file on disk
            BitmapFactory.Options options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };
            BitmapFactory.DecodeFile(fileName, options);

            // Next we calculate the ratio that we need to resize the image by
            // in order to fit the requested dimensions.
            int outHeight = options.OutHeight;
            int outWidth = options.OutWidth;
            int inSampleSize = 1;

            if (outHeight > height || outWidth > width)
            {
                inSampleSize = (outWidth > outHeight) ? outHeight / height : outWidth / width;
            }

            // Now we will load the image and have BitmapFactory resize it for us.
            options.InSampleSize = inSampleSize;
            options.InJustDecodeBounds = false;
            return BitmapFactory.DecodeFile(fileName, options);
        }

        /// <summary>
        /// Returns percent of the screen's shorter side, measured in dp: pixels are divided by
        /// density and truncated, then multiplied by percent and divided by 100 in integer math. A
        /// 1080-pixel portrait width at density 3 is 360 dp, so percent 50 gives 180 and percent 33
        /// gives 118.
        /// </summary>
        public static float ConvertPixelsToDp(Activity context, int percent)
        {
            Android.Util.DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
            int measure;

            if (displayMetrics.WidthPixels < displayMetrics.HeightPixels)
            {

                measure = (int)(displayMetrics.WidthPixels / context.Resources.DisplayMetrics.Density);
            }
            else
            {
                measure = (int)(displayMetrics.HeightPixels / context.Resources.DisplayMetrics.Density);
            }

            return (percent * measure) / 100;


        }

        //SVG CONVERTING METHODS

        public static void SetSVGWithCorrectSize(Activity myContext, ImageView myImageView, int mySvgResource)
        {
            // Renders the SVG resource to a bitmap at these fixed sizes and shows it in the image
            // view. Any exception is swallowed and leaves the view as it was.
            int svgHeight = 2500;
            int svgWidth = 300;
            try
            {
                //Create Bitmap from SVG
                var bitmap = SvgFactory.GetBitmap(myContext.Resources, mySvgResource, svgHeight, svgWidth, null, default(SvgFillMode));
                myImageView.SetImageBitmap(bitmap);
            }
            catch
            {
            }
        }
    }
}
