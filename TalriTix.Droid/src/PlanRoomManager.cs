/*
 * Uploads a batch of files in sequence and reports on it through one notification. For each path
 * it updates the notification with the file name and progress, reads the bytes and posts them with
 * the project and folder keys. It counts the successes and keeps the text of the latest failure.
 * The final notification shows the count and that text. An open project detail screen is then
 * refreshed on its UI thread. The calls block until the whole batch has been tried.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using TalriTix.Core;

namespace TalriTix.Droid
{
    /// <summary>
    /// Uploads files into a plan room folder ("0" is the root) one after another, showing the progress and the outcome in a
    /// notification; an open project detail then shows the new files.
    /// </summary>
    public class PlanRoomManager
    {
        public static PlanRoomManager Instance { get; } = new PlanRoomManager();

        public void HandlePostProjectPlanRoomFile(Activity context, string projectId, string folderKey, List<string> fileNames, List<string> filePaths, bool cameFromOutSide, bool overWrite, int notificationId)
        {
            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            var builder = new NotificationCompat.Builder(context).SetAutoCancel(false).SetSmallIcon(Resource.Drawable.iconFilesWhite);
            int uploaded = 0;
            string problem = null;
            // fileNames needs at least as many entries as filePaths; the two are matched by index.
            for (int i = 0; i < filePaths.Count; i++)
            {
                // The bar shows i of Count before each upload: with 3 files it reads 0, 1, then 2.
                notificationManager.Notify(notificationId, builder.SetContentTitle(fileNames[i]).SetContentText(GeneralString.LabelUploadingFiles).SetProgress(filePaths.Count, i, false).Build());
                byte[] content = FileUtilities.GetFileDataFromPath(filePaths[i]);
                // A file whose bytes cannot be read is not posted, and the null response marks it.
                // Convert.ToInt32 throws on a key that is not a number.
                Response<ZALLENEXFile> response = content == null ? null : ProjectDA.PostProjectPlanRoomFile(new ZALLENEXFile(Convert.ToInt32(projectId), Convert.ToInt32(folderKey), fileNames[i], content, FileUtilities.GetFileMimeType(fileNames[i])), overWrite);
                if (response?.Status == StatusCode.Successful)
                {
                    uploaded++;
                }
                else
                {
                    // Each failure overwrites the one before, so only the latest is shown.
                    problem = fileNames[i] + ": " + (response == null ? BidProjectDetailString.LabelFileDoesNotExist : response.Message ?? response.Status + GeneralString.LabelError);
                }
            }
            // Example: 3 files with 2 uploaded gives the title 2/3 followed by the files label.
            // SetProgress(0, 0, false) removes the bar.
            builder.SetContentTitle(uploaded + "/" + filePaths.Count + GeneralString.LabelFiles).SetContentText(problem ?? GeneralString.ResponseMessageSuccess).SetProgress(0, 0, false).SetSmallIcon(Resource.Drawable.iconFilesBlue);
            notificationManager.Notify(notificationId, builder.Build());
            BidProjectDetailActivity detail = BidProjectDetailActivity.self;
            // Skipped when cameFromOutSide is true, when nothing was uploaded, or when no detail
            // screen is open.
            if (!cameFromOutSide && uploaded > 0 && detail != null)
            {
                detail.RunOnUiThread(detail.SwipeToRefresh__AccordingToOpenFragment);
            }
        }
    }
}
