/*
 * Small project models: the code type, project and template references, dashboard notifications,
 * and ZALLENEXFile, which ProjectDA.PostProjectPlanRoomFile posts as its body.
 */
using System;

namespace TalriTix.Core
{
    /// <summary>
    /// The values are explicit, so the numbers stay fixed if the members are reordered.
    /// </summary>
    public enum CodeType
    {
        CSI = 0,
        Custom = 1,
    }

    public class BidProject
    {
        public string projectKey { get; set; }
        public string title { get; set; }
    }

    public class CommunicationTemplate
    {
        public string communicationTemplateKey { get; set; }
        public string name { get; set; }
    }

    public class DashboardNotifications
    {
        public int NotificationKey { get; set; }
        public string Title { get; set; }
        public DateTime? StartOn { get; set; }
        public string NotificationDetail { get; set; }
        public bool IsRead { get; set; }
        public bool IsSystem { get; set; }
    }

    /// <summary>
    /// A file to upload into a plan room folder (the posted body), and the key the backend gives it.
    /// </summary>
    public class ZALLENEXFile
    {
        public int ProjectId { get; set; }
        public int ParentId { get; set; }
        public string Name { get; set; }
        public byte[] content { get; set; }
        public string ContentType { get; set; }
        /// <summary>
        /// The constructor does not set FileId, so it is 0 on the posted file and is read from the
        /// answer.
        /// </summary>
        public int FileId { get; set; }

        public ZALLENEXFile(int projectId, int parentId, string name, byte[] content, string contentType)
        {
            ProjectId = projectId;
            ParentId = parentId;
            Name = name;
            this.content = content;
            ContentType = contentType;
        }
    }
}
