/*
 * Project and plan room calls. Projects are listed by status or by search text and indexed by
 * title initial for a lettered list. A project's invitations are fetched and flattened into one
 * row per invited location for a chosen code. The plan room part reads folders and sets, and
 * creates, moves, groups, patches and deletes their files, folders and sets. Every request goes
 * through DACall.Send, which URL-encodes the path arguments and turns failures and empty lists
 * into the response's status.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalriTix.Core.Providers;
using TalriTix.Core.ViewModels.Common;

namespace TalriTix.Core
{
    public static class ProjectDA
    {
        /// <summary>
        /// The project statuses, each with how many projects stand in it.
        /// </summary>
        public static Response<List<ProjectsStatus>> GetProjectsStatus()
        {
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("project/status?PassportKey={0}", User.Instance.passportKey)), "projectsStatus", new Response<List<ProjectsStatus>>());
        }

        public static Response<List<ProjectForList>> GetProjectByStatus(string statusKey)
        {
            // The status key and search text pass through DACall.Url, so text with spaces or "&"
            // stays a single query value.
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("project?PassportKey={0}&StatusKey={1}", User.Instance.passportKey, statusKey)), "projects", new Response<List<ProjectForList>>());
        }

        public static Response<List<ProjectForList>> GetProjectByText(string text)
        {
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("project?PassportKey={0}&SearchText={1}", User.Instance.passportKey, text)), "projects", new Response<List<ProjectForList>>());
        }

        /// <summary>
        /// The projects indexed by the first letter of their title; with a filter, only the titles that hold it.
        /// </summary>
        public static Dictionary<string, List<ProjectForList>> GetProjectIndexedTable(List<ProjectForList> projects, string myfilter)
        {
            var returnDictionary = new Dictionary<string, List<ProjectForList>>();
            // A null or empty filter keeps every project. Otherwise the title must contain the
            // filter, ignoring case; a null title counts as empty, so it never matches a non-empty
            // filter.
            foreach (var project in projects.Where(p => string.IsNullOrEmpty(myfilter) || (p.title ?? string.Empty).Contains(myfilter, StringComparison.OrdinalIgnoreCase)))
            {
                // Untitled projects go under "#", and "bridge repair" goes under "B". Each list
                // keeps the input order.
                string index = string.IsNullOrEmpty(project.title) ? "#" : project.title.Substring(0, 1).ToUpper();
                if (!returnDictionary.ContainsKey(index))
                {
                    returnDictionary.Add(index, new List<ProjectForList>());
                }
                returnDictionary[index].Add(project);
            }
            return returnDictionary;
        }

        public static Response<RootProjectDetail> GetProjectDetails(int projectId)
        {
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("project/{0}?PassportKey={1}", projectId, User.Instance.passportKey)), null, new Response<RootProjectDetail>());
        }

        public static Response<List<Invitation>> GetProjectInvitations(string projectKey, string codeKey)
        {
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("project/{0}/invitation?PassportKey={1}&CodeKey={2}", projectKey, User.Instance.passportKey, codeKey)), "invitations", new Response<List<Invitation>>());
        }

        /// <summary>
        /// One row per invited location: its invitation detail for the code, with that detail's status.
        /// </summary>
        public static List<LocationWithInvitationsByCode> GetLocationWithInvitationsByCode(List<Invitation> invitations, string codeKey)
        {
            var locations = new List<LocationWithInvitationsByCode>();
            foreach (Invitation invitation in invitations)
            {
                // Only the first detail for the code counts, and an invitation with no detail for
                // the code gives no row. The row's status is the detail's status, not the
                // invitation's.
                InvitationDetail detail = invitation.invitationDetails.Find(d => d.code.codeKey == codeKey);
                if (detail != null)
                {
                    locations.Add(new LocationWithInvitationsByCode()
                    {
                        invitationKey = invitation.invitationKey,
                        invitationDetailKey = detail.invitationDetailKey,
                        companyName = invitation.location.companyInformation.name,
                        locationName = invitation.location.locationInformation.name,
                        locationKey = invitation.location.locationInformation.locationKey,
                        invitationStatus = detail.invitationStatus,
                    });
                }
            }
            return locations;
        }

        /// <summary>
        /// Unlike the other calls, these two take the passport key as a parameter instead of
        /// reading it from User.Instance.
        /// </summary>
        public static Response<PlanRoom> GetProjectRoot(string passportKey, int projectId)
        {
            return GetPlanRoom(DACall.Url("project/{0}/planRoom?PassportKey={1}", projectId, passportKey));
        }

        public static Response<PlanRoom> GetProjectSubfoldersAndFiles(string passportKey, int projectId, int folderKey)
        {
            return GetPlanRoom(DACall.Url("project/{0}/planRoom/folder/{1}?PassportKey={2}", projectId, folderKey, passportKey));
        }

        public static Response<PlanRoom> GetProjectSubsetsAndFiles(int projectId, int setKey)
        {
            return GetPlanRoom(DACall.Url("project/{0}/planRoom/set/{1}?PassportKey={2}", projectId, setKey, User.Instance.passportKey));
        }

        static Response<PlanRoom> GetPlanRoom(string url)
        {
            // The response starts with an empty PlanRoom rather than a null object.
            return DACall.Send(() => WebResponseProvider.Get(url), null, new Response<PlanRoom>() { ResponseObject = new PlanRoom() });
        }

        public static Response<ProjectFiles> GetProjectFileByKey(string projectKey, string fileKey)
        {
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("project/{0}/planRoom/file/{1}?PassportKey={2}", projectKey, fileKey, User.Instance.passportKey)), null, new Response<ProjectFiles>());
        }

        /// <summary>
        /// Changes the given fields of a file; the publish date comes as the screen shows it (MM-dd-yyyy).
        /// </summary>
        public static Response<ProjectFiles> PatchProjectPlanRoomFile(string projectKey, string fileKey, string name, string publishDate, string description, string version, string pagesSize)
        {
            DateTime date;
            var body = new
            {
                name,
                publishDate = DateTime.TryParseExact(publishDate, "MM-dd-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date.ToString("yyyy-MM-dd") : null,
                description,
                version,
                pagesSize,
            };
            // The body is built here rather than with DACall.Json, so it is serialized by
            // SerializeToJsonWithoutNulls instead of SerializeToJSON.
            var content = new System.Net.Http.StringContent(ViewModels.Global.ZALLENEXToolBox.SerializeToJsonWithoutNulls(body), System.Text.Encoding.UTF8, "application/json");
            return DACall.Send(() => WebResponseProvider.Patch(DACall.Url("project/{0}/planRoom/file/{1}?PassportKey={2}", projectKey, fileKey, User.Instance.passportKey), content), null, new Response<ProjectFiles>());
        }

        public static Response DeleteProjectPlanRoomFile(string projectKey, string fileKey)
        {
            return DACall.Send(() => WebResponseProvider.Delete(DACall.Url("project/{0}/planRoom/file/{1}?PassportKey={2}", projectKey, fileKey, User.Instance.passportKey)));
        }

        /// <summary>
        /// Takes the file out of the set that holds it.
        /// </summary>
        public static Response DeleteProjectPlanRoomFileSet(string projectKey, string fileKey)
        {
            return DACall.Send(() => WebResponseProvider.Delete(DACall.Url("project/{0}/planRoom/set/file/{1}?PassportKey={2}", projectKey, fileKey, User.Instance.passportKey)));
        }

        /// <summary>
        /// Adds files and sets to a set; the answer lists what could not be added.
        /// </summary>
        public static Response<PlanRoom> AddToSet(string projectKey, List<PlanRoomFiles> files, List<PlanRoomSetsOrSubset> sets, string setKey)
        {
            // A null list is sent as an empty key array, so the body always has both fileKeys and
            // setKeys. Only the keys are sent, not the file or set objects.
            var body = new { fileKeys = (files ?? new List<PlanRoomFiles>()).Select(f => f.FileKey), setKeys = (sets ?? new List<PlanRoomSetsOrSubset>()).Select(s => s.SetKey) };
            return DACall.Send(() => WebResponseProvider.Post(DACall.Url("project/{0}/planRoom/set/{1}/items?PassportKey={2}", projectKey, setKey, User.Instance.passportKey), DACall.Json(body)), null, new Response<PlanRoom>() { ResponseObject = new PlanRoom() });
        }

        /// <summary>
        /// Moves files and folders into a folder ("0" is the root); the answer lists what could not be moved.
        /// </summary>
        public static Response<PlanRoom> MoveToFolder(string projectKey, List<PlanRoomFiles> files, List<PlanRoomFoldersOrSubfolder> folders, string folderKey)
        {
            var body = new { fileKeys = (files ?? new List<PlanRoomFiles>()).Select(f => f.FileKey), folderKeys = (folders ?? new List<PlanRoomFoldersOrSubfolder>()).Select(f => f.FolderKey) };
            // Moving is a PATCH on the target folder's items, whereas adding to a set is a POST.
            // Null lists again become empty key arrays.
            return DACall.Send(() => WebResponseProvider.Patch(DACall.Url("project/{0}/planRoom/folder/{1}/items?PassportKey={2}", projectKey, folderKey, User.Instance.passportKey), DACall.Json(body)), null, new Response<PlanRoom>() { ResponseObject = new PlanRoom() });
        }

        /// <summary>
        /// Creates folders in a folder ("0" is the root); the answer is that folder's content afterwards.
        /// </summary>
        public static Response<PlanRoom> PostProjectPlanRoomFolder(string projectId, List<string> folderNames, string parentFolderKey)
        {
            // All the names go in one request as { "names": [...] }.
            return DACall.Send(() => WebResponseProvider.Post(DACall.Url("project/{0}/planRoom/folder/{1}?PassportKey={2}", projectId, parentFolderKey, User.Instance.passportKey), DACall.Json(new { names = folderNames })), null, new Response<PlanRoom>());
        }

        /// <summary>
        /// Creates sets in a set ("0" is the root); the answer is that set's content afterwards.
        /// </summary>
        public static Response<PlanRoom> PostProjectPlanRoomSet(string projectId, List<string> setNames, string parentSetKey)
        {
            return DACall.Send(() => WebResponseProvider.Post(DACall.Url("project/{0}/planRoom/set/{1}?PassportKey={2}", projectId, parentSetKey, User.Instance.passportKey), DACall.Json(new { names = setNames })), null, new Response<PlanRoom>());
        }

        public static Response<ZALLENEXFile> PostProjectPlanRoomFile(ZALLENEXFile file, bool overWrite)
        {
            // The file's project and parent folder select the path. overWrite enters the query as
            // "True" or "False", and the whole file object, content included, is the body.
            return DACall.Send(() => WebResponseProvider.Post(DACall.Url("project/{0}/planRoom/folder/{1}/file?PassportKey={2}&Overwrite={3}", file.ProjectId, file.ParentId, User.Instance.passportKey, overWrite), DACall.Json(file)), null, new Response<ZALLENEXFile>());
        }
    }
}
