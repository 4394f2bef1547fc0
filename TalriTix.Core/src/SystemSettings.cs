/*
 * Holds a language setting and a default CodeType.
 */
namespace TalriTix.Core
{
    public class SystemSettings
    {
        public string language { get; set; }
        public CodeType defaultCodeType { get; set; }
    }
}
