/*
 * Models a plan room's sets, folders and files as JSON-mapped items. Each item carries a UI-only
 * IsSelected flag. PlanRoom holds one list of each kind and creates an empty list on first read.
 * Callers and DeselectAll can therefore walk the lists without null checks. The static helpers
 * check a proposed file or folder name and shorten a long file name. The ItemInfo and UpdatedOn
 * values are display text built from the parsed fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TalriTix.Core
{
    public class PlanRoomSetsOrSubset
    {
        #region Properties
        [JsonProperty("setKey")]
        public int SetKey { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("setCount")]
        public int SetCount { get; set; }

        [JsonProperty("fileCount")]
        public int FileCount { get; set; }

        /// <summary>
        /// A public field, not a property. It still binds to "updatedOn" because of the
        /// JsonProperty attribute, and is parsed with JsonDatetimeConverter.
        /// </summary>
        [JsonProperty("updatedOn")]
        [JsonConverter(typeof(JsonDatetimeConverter))]
        public DateTime? UpdatedOn;

        [JsonIgnore]
        public string ItemInfo
        {
            get
            {
                // A set with no subsets and no files shows the empty-set label. Any nonzero count
                // shows both counts. For example, 2 and 5 give "(2 <subsets label>, 5 <files
                // label>)".
                if (SetCount == 0 && FileCount == 0)
                {
                    return "(" + BidProjectDetailString.LabelEmptySet + ")";
                }
                else
                {
                    return "(" + SetCount.ToString() + " " + BidProjectDetailString.LabelPlanRoomSubsets + ", " + FileCount.ToString() + " " + BidProjectDetailString.LabelPlanRoomFiles + ")";

                }
            }
        }

        [JsonIgnore]
        public bool IsSelected { get; set; }
        #endregion
    }

    public class PlanRoomFoldersOrSubfolder
    {
        #region Properties
        [JsonProperty("folderKey")]
        public int FolderKey { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("folderCount")]
        public int FolderCount { get; set; }

        [JsonProperty("fileCount")]
        public int FileCount { get; set; }

        [JsonIgnore]
        public string ItemInfo
        {
            get
            {
                // Same rule as for sets. Both counts at zero give the empty-folder label,
                // otherwise both counts are shown with their labels.
                if (FolderCount == 0 && FileCount == 0)
                {
                    return "(" + BidProjectDetailString.LabelEmptyFolder + ")";
                }
                else
                {
                    return "(" + FolderCount.ToString() + " " + BidProjectDetailString.LabelPlanRoomSubfolders + ", " + FileCount.ToString() + " " + BidProjectDetailString.LabelPlanRoomFiles + ")";

                }
            }
        }

        [JsonIgnore]
        public bool IsSelected { get; set; }
        #endregion
    }

    public class PlanRoomFiles
    {
        #region Properties

        [JsonProperty("fileKey")]
        public int FileKey { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The JSON name "uploadedOn" maps to this lower-case field. The UpdatedOn property below
        /// formats it for display.
        /// </summary>
        [JsonProperty("uploadedOn")]
        [JsonConverter(typeof(JsonDatetimeConverter))]
        public DateTime? updatedOn;

        [JsonProperty("pages")]
        public int Pages { get; set; }

        [JsonProperty("viewerLink")]
        public string ViewerLink { get; set; }

        [JsonProperty("hasDeepZoom")]
        public bool HasDeepZoom { get; set; }

        [JsonProperty("deepZoom")]
        public float DeepZoom { get; set; }

        /// <summary>
        /// Returns an empty string when no date was parsed. Otherwise it returns two-digit month,
        /// two-digit day and four-digit year joined by dashes. For example, month 3 and day 5 give
        /// "03-05-" followed by the year.
        /// </summary>
        public string UpdatedOn
        {
            get
            {
                if (updatedOn == null)
                {
                    return "";
                }
                else
                {
                    return updatedOn.Value.ToString("MM-dd-yyyy");
                }
            }
        }

        [JsonIgnore]
        public bool IsSelected { get; set; }
        #endregion
    }

    public class PlanRoom
    {
        #region Properties
        private List<PlanRoomSetsOrSubset> planRoomSets;
        public List<PlanRoomSetsOrSubset> PlanRoomSets
        {
            // Creates and stores an empty list on first read, so this getter never returns null.
            // Assigning null through the setter is undone on the next read.
            get
            {
                if (planRoomSets == null)
                {
                    return planRoomSets = new List<PlanRoomSetsOrSubset>();
                }
                return planRoomSets;
            }
            set
            {
                planRoomSets = value;
            }
        }

        private List<PlanRoomFoldersOrSubfolder> planRoomFolders;
        public List<PlanRoomFoldersOrSubfolder> PlanRoomFolders
        {
            // Lazy empty-list creation, as for PlanRoomSets.
            get
            {
                if (planRoomFolders == null)
                {
                    return planRoomFolders = new List<PlanRoomFoldersOrSubfolder>();
                }
                return planRoomFolders;
            }
            set
            {
                planRoomFolders = value;
            }
        }

        private List<PlanRoomFiles> planRoomFiles;
        public List<PlanRoomFiles> PlanRoomFiles
        {
            // Lazy empty-list creation, as for PlanRoomSets.
            get
            {
                if (planRoomFiles == null)
                {
                    return planRoomFiles = new List<PlanRoomFiles>();
                }
                return planRoomFiles;
            }
            set
            {
                planRoomFiles = value;
            }
        }

        #endregion

        #region Semantic Validation
        /// <summary>
        /// Null or empty is rejected. The name must start with a letter or digit. The rest may hold
        /// any character except * / &gt; &lt; ? " | : #. "Plans 2" passes, while "_x" and "a:b"
        /// fail.
        /// </summary>
        public static bool ValidateFileOrFolderName(string possibleNewName)
        {
            if (string.IsNullOrEmpty(possibleNewName))
            {
                return false;
            }

            string validPattern = "^([a-zA-Z0-9][^*/><?\"|:#]*)$";

            Regex regex = new Regex(validPattern, RegexOptions.IgnoreCase);

            Match match = regex.Match(possibleNewName);

            return match.Success;
        }

        /// <summary>
        /// Splits on '.' and treats the last part as the extension. When there is more than one
        /// part, ".extension" is cut off and only the base name is returned. "report.final.pdf"
        /// gives "report.final". A name with no dot is kept whole. A base name longer than 200
        /// characters is cut to its first 150, so a 250-character base returns 150 characters.
        /// </summary>
        public static string ValidateLongFileName(string fileName)
        {
            string[] parts = fileName.Split(".".ToCharArray());
            string extension = parts[parts.Length - 1];
            string newFileName = parts.Length > 1 ? fileName.Substring(0, fileName.Length - extension.Length - 1) : fileName;

            if (newFileName.Length > 200)
            {
                newFileName = newFileName.Substring(0, 150);
            }

            return newFileName;
        }
        #endregion

        /// <summary>
        /// Clears the selection flag on every set, folder and file. The lazy getters mean an unset
        /// list is iterated as empty.
        /// </summary>
        public void DeselectAll()
        {
            for (int i = 0; i < this.PlanRoomSets.Count; i++)
            {
                this.PlanRoomSets[i].IsSelected = false;
            }
            for (int i = 0; i < this.PlanRoomFolders.Count; i++)
            {
                this.PlanRoomFolders[i].IsSelected = false;
            }
            for (int i = 0; i < this.PlanRoomFiles.Count; i++)
            {
                this.PlanRoomFiles[i].IsSelected = false;
            }
        }
    }
}
