/*
 * Carries a project's key, title and due date as plain settable properties.
 */
namespace TalriTix.Core
{
    public class ProjectForList
    {
		public string projectKey { get; set; }
		public string title { get; set; }
		public string DueDate { get; set; }
    }
}
