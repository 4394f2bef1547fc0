/*
 * Plain data classes for a communication template and its attached files. Newtonsoft.Json reads
 * and writes them. A CommunicationTemplateDetail holds the key, name, subject and body as strings
 * and a list of TemplateFile entries. Its fileKeys view is derived from that list and is not
 * serialized.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalriTix.Core
{
    public class CommunicationTemplateDetail
    {
        [JsonProperty]
        public string communicationTemplateKey { get; set; }

        [JsonProperty]
        public string name { get; set; }

        [JsonProperty]
        public string subject { get; set; }

        [JsonProperty]
        public string body { get; set; }

        /// <summary>
        /// Marked JsonIgnore, so the backing field is never written to or read from JSON.
        /// </summary>
        [JsonIgnore]
        private List<string> _fileKeys;

        [JsonProperty]
        public List<TemplateFile> templateFiles
        {
            get;
            set;
        }

        [JsonIgnore]
        public List<string> fileKeys
        {
            // Each read builds a new list from the current templateFiles, one key per file in the
            // same order. A list assigned through the setter is replaced on the next read.
            get
            {
                _fileKeys = new List<string>();
                foreach (var item in templateFiles)
                {
                    _fileKeys.Add(item.fileKey);
                }
                return _fileKeys;
            }
            set
            {
                _fileKeys = value;
            }
        }

        /// <summary>
        /// Sets every string to empty and templateFiles to an empty list, so a new detail never
        /// holds null in these members.
        /// </summary>
        public CommunicationTemplateDetail()
        {
            this.communicationTemplateKey = string.Empty;
            this.name = string.Empty;
            this.subject = string.Empty;
            this.body = string.Empty;
            this.templateFiles = new List<TemplateFile>();
        }
    }

    public class TemplateFile
    {
        [JsonProperty]
        public string fileKey { get; set; }

        [JsonProperty]
        public string name { get; set; }

        [JsonProperty]
        public string extension { get; set; }

        [JsonProperty]
        public string size { get; set; }

        [JsonProperty]
        public string pages { get; set; }

        [JsonProperty]
        public string pageSize { get; set; }

        [JsonProperty]
        public string pageWidth { get; set; }

        [JsonProperty]
        public string pageHeight { get; set; }

        /// <summary>
        /// A file key is required to construct a TemplateFile. Every other field stays null until
        /// it is set or filled from JSON.
        /// </summary>
        public TemplateFile(string fileKey)
        {
            this.fileKey = fileKey;
        }
    }


}
