/*
 * Calls ProjectDA directly against the API and checks the seeded data it returns. The results come
 * wrapped in Response objects, where ResponseObject holds the payload and Status holds the
 * outcome. Reads cover projects by status and by text, project details, and the plan room tree.
 * Writes cover patching, moving, adding to sets, deleting, and creating sets, folders and uploaded
 * files. Several tests change seeded data and then read it back, so each assertion depends on the
 * write before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Common;
using Xunit;

namespace TalriTix.Tests
{
    public class ProjectTests : ApiTest
    {
        /// <summary>
        /// Flattens one plan room level into a single name sequence in a fixed order: sets, then
        /// folders, then files. The expected arrays in the tests follow this order.
        /// </summary>
        static IEnumerable<string> Names(PlanRoom room)
        {
            return room.PlanRoomSets.Select(s => s.Name).Concat(room.PlanRoomFolders.Select(f => f.Name)).Concat(room.PlanRoomFiles.Select(f => f.Name));
        }

        [Fact]
        public void ProjectsComeByStatusAndByText()
        {
            // Status key 2 holds exactly one project, the one with key 63.
            Assert.Equal(new[] { "63" }, ProjectDA.GetProjectByStatus("2").ResponseObject.Select(p => p.projectKey));
            // The text search is given in lower case, and Single fails unless exactly one project
            // matches.
            Assert.Equal("2026-03-06", ProjectDA.GetProjectByText("lincoln").ResponseObject.Single().DueDate);
        }

        [Fact]
        public void AProjectsDetailsNameItsStatusOfficeAndManager()
        {
            RootProjectDetail details = ProjectDA.GetProjectDetails(61).ResponseObject;

            Assert.Equal("Bidding", details.projectInformation.Status.Name);
            Assert.Equal("Denver", details.projectTeam.InternalOffice.name);
            Assert.Equal("Dana Whitfield", details.ConcatenateUserProjectManager());
        }

        [Fact]
        public void ThePlanRoomOpensFromTheRootIntoFoldersAndSets()
        {
            // These plan-room calls pass the passport key held by User.Instance.
            PlanRoom root = ProjectDA.GetProjectRoot(User.Instance.passportKey, 61).ResponseObject;

            Assert.Equal(new[] { "Bid Set", "Drawings", "Specifications", "Project Manual.pdf" }, Names(root));
            // The first set reports one subset and one file, the same counts the device test's
            // plan room row shows.
            Assert.Equal((1, 1), (root.PlanRoomSets[0].SetCount, root.PlanRoomSets[0].FileCount));
            // Folder 111 is opened by folder key and set 101 by set key. Each lists its child
            // container before its file, following the order Names uses.
            Assert.Equal(new[] { "Structural", "A-101 Floor Plan.pdf" }, Names(ProjectDA.GetProjectSubfoldersAndFiles(User.Instance.passportKey, 61, 111).ResponseObject));
            Assert.Equal(new[] { "Addendum 1", "A-101 Floor Plan.pdf" }, Names(ProjectDA.GetProjectSubsetsAndFiles(61, 101).ResponseObject));
        }

        [Fact]
        public async Task AFileIsReadAndItsLinkDownloadsWithoutAPassportKey()
        {
            ProjectFiles file = ProjectDA.GetProjectFileByKey("61", "124").ResponseObject;

            // The link is fetched with a new HttpClient that has no default headers, so it must
            // work without the passport key. The byte count must match the reported size.
            Assert.Equal(file.Size, (await new HttpClient().GetByteArrayAsync(file.DownloadLink)).Length);
            // A missing deep zoom link comes back as an empty string rather than null.
            Assert.Equal(string.Empty, file.DeepZoomLink);
        }

        [Fact]
        public void APatchRenamesAFileAndSetsItsPublishDate()
        {
            // The publish date goes in as a dash-separated month, day, year string and comes back
            // as a DateTime.
            ProjectFiles patched = ProjectDA.PatchProjectPlanRoomFile("62", "151", "Bid Invitation.pdf", "03-01-2026", "<p>Read first.</p>", null, null).ResponseObject;

            Assert.Equal("Bid Invitation.pdf", patched.Name);
            Assert.Equal(new DateTime(2026, 3, 1), patched.PublishDate);
        }

        [Fact]
        public void ItemsAreMovedAndAddedToSetsExceptIntoThemselves()
        {
            var files = new List<PlanRoomFiles> { new PlanRoomFiles { FileKey = 181 } };

            // The returned level keeps folder 171 but has no files. The file moves into folder
            // 172, while the folder, which by the test's name would go into itself, stays where it
            // was.
            PlanRoom notMoved = ProjectDA.MoveToFolder("63", files, new List<PlanRoomFoldersOrSubfolder> { new PlanRoomFoldersOrSubfolder { FolderKey = 171 } }, "172").ResponseObject;
            PlanRoom notAdded = ProjectDA.AddToSet("63", files, new List<PlanRoomSetsOrSubset> { new PlanRoomSetsOrSubset { SetKey = 161 } }, "162").ResponseObject;

            Assert.Equal((171, 0), (notMoved.PlanRoomFolders.Single().FolderKey, notMoved.PlanRoomFiles.Count));
            Assert.Equal((161, 0), (notAdded.PlanRoomSets.Single().SetKey, notAdded.PlanRoomFiles.Count));
            // Reading both targets back confirms that the move and the add each placed the file.
            Assert.Contains("Award Letter.pdf", Names(ProjectDA.GetProjectSubfoldersAndFiles(User.Instance.passportKey, 63, 172).ResponseObject));
            Assert.Contains("Award Letter.pdf", Names(ProjectDA.GetProjectSubsetsAndFiles(63, 162).ResponseObject));
        }

        [Fact]
        public void AFileLeavesItsSetAndIsDeleted()
        {
            // The file is first removed from its set, which leaves set 102 with no files, and only
            // then deleted. After that, reading it returns ClientError.
            Assert.Equal(StatusCode.Successful, ProjectDA.DeleteProjectPlanRoomFileSet("61", "123").Status);
            Assert.Empty(ProjectDA.GetProjectSubsetsAndFiles(61, 102).ResponseObject.PlanRoomFiles);
            Assert.Equal(StatusCode.Successful, ProjectDA.DeleteProjectPlanRoomFile("61", "123").Status);
            Assert.Equal(StatusCode.ClientError, ProjectDA.GetProjectFileByKey("61", "123").Status);
        }

        [Fact]
        public void SetsAreCreatedAtTheRootOrInASet()
        {
            // Parent key "0" creates the set at the root, and "161" creates it inside that set.
            // The returned level lists the new name.
            Assert.Contains("Rev B", Names(ProjectDA.PostProjectPlanRoomSet("63", new List<string> { "Rev B" }, "0").ResponseObject));
            Assert.Contains("Bulletin 2", Names(ProjectDA.PostProjectPlanRoomSet("63", new List<string> { "Bulletin 2" }, "161").ResponseObject));
        }

        [Fact]
        public void FoldersAreCreatedAndFilesUploadedOnlyOverwritingWhenAsked()
        {
            PlanRoom drawings = ProjectDA.PostProjectPlanRoomFolder("62", new List<string> { "Photos" }, "141").ResponseObject;
            // The new folder's key is looked up by name in the level that the create call returns.
            var file = new ZALLENEXFile(62, drawings.PlanRoomFolders.Single(f => f.Name == "Photos").FolderKey, "site.jpg", new byte[] { 1, 2, 3 }, "image/jpeg");

            int fileId = ProjectDA.PostProjectPlanRoomFile(file, false).ResponseObject.FileId;
            // Posting the same file again with overwrite set to false is refused with ClientError.
            Response<ZALLENEXFile> refused = ProjectDA.PostProjectPlanRoomFile(file, false);
            // Shrinking the content to two bytes lets the final size check show that the overwrite
            // replaced the bytes, while the file id stays the same.
            file.content = new byte[] { 4, 5 };

            Assert.Equal(StatusCode.ClientError, refused.Status);
            Assert.Equal(fileId, ProjectDA.PostProjectPlanRoomFile(file, true).ResponseObject.FileId);
            Assert.Equal(2, ProjectDA.GetProjectFileByKey("62", fileId.ToString()).ResponseObject.Size);
        }
    }
}
