/*
 * Shapes of the project detail JSON, plan room file records, and the content and targets of a
 * project communication, mapped by Json.NET. Properties with a JsonProperty attribute take the
 * camel-case JSON name given there; the others match by their own name. RootProjectDetail groups
 * the information, schedule, team and manager sections and builds the manager's display name.
 * CommunicationDetails starts with empty text and an empty file list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalriTix.Core.ViewModels.Common
{
    public class NamedItem
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class ProjectInformation
    {
        [JsonProperty("status")]
        public NamedItem Status { get; set; }
        [JsonProperty("type")]
        public NamedItem Type { get; set; }
        public long squareFootage { get; set; }
        [JsonProperty("projectAmount")]
        public decimal ProjectAmount { get; set; }
        [JsonProperty("projectDescription")]
        public string ProjectDescription { get; set; }
    }

    public class ProjectSchedule
    {
        public string fullBidDueDate { get; set; }
    }

    public class ProjectTeam
    {
        [JsonProperty("phone")]
        public string Phone { get; set; }
        [JsonProperty("fax")]
        public string Fax { get; set; }
        [JsonProperty("owner")]
        public string Owner { get; set; }
        [JsonProperty("architect")]
        public string Architect { get; set; }
        [JsonProperty("internalOffice")]
        public InternalOffice InternalOffice { get; set; }
    }

    public class UserProjectManager_Extended
    {
        [JsonProperty("userKey")]
        public string UserKey { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
    }

    public class RootProjectDetail
    {
        public ProjectInformation projectInformation { get; set; }
        public ProjectSchedule projectSchedule { get; set; }
        public ProjectTeam projectTeam { get; set; }
        [JsonProperty("projectManager")]
        public UserProjectManager_Extended ProjectManager { get; set; }

        public string ConcatenateUserProjectManager()
        {
            // A null manager gives an empty string. Trim removes the joining space when a part is
            // missing: first "A" and last null gives "A", and both null gives "".
            return ProjectManager == null ? string.Empty : (ProjectManager.firstName + " " + ProjectManager.lastName).Trim();
        }
    }

    public class ProjectFiles
    {
        [JsonProperty("fileKey")]
        public int FileKey { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("size")]
        public long Size { get; set; }
        [JsonProperty("pages")]
        public int Pages { get; set; }
        [JsonProperty("pagesSize")]
        public string PagesSize { get; set; }
        [JsonProperty("version")]
        public string Version { get; set; }
        /// <summary>
        /// Nullable, so an absent or null date stays null instead of becoming DateTime.MinValue.
        /// </summary>
        [JsonProperty("uploadDate")]
        public DateTime? UploadDate { get; set; }
        [JsonProperty("publishDate")]
        public DateTime? PublishDate { get; set; }
        [JsonProperty("downloadLink")]
        public string DownloadLink { get; set; }
        [JsonProperty("deepZoomLink")]
        public string DeepZoomLink { get; set; }
    }

    public class CommunicationDetails
    {
        public string subject { get; set; }
        public string body { get; set; }
        public List<string> fileKeys { get; set; }
        public string fromManagerKey { get; set; }

        /// <summary>
        /// A new instance serializes its subject, body and file list as "", "" and [] rather than
        /// null. fromManagerKey is left null.
        /// </summary>
        public CommunicationDetails()
        {
            subject = string.Empty;
            body = string.Empty;
            fileKeys = new List<string>();
        }
    }

    public class CommunicationRecipients
    {
        public string LocationKey { get; set; }
        public List<string> ContactKeys { get; set; }
        public List<Code> Codes { get; set; }
    }
}
