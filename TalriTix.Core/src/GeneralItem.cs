/*
 * Converts contacts, company groups and plan-room listings into flat GeneralItem records, and
 * converts such records back into contacts. Each record carries a key, a display name, a selection
 * flag and an optional icon. GetGeneralItemIndexedTable then buckets a list of these records by
 * the uppercase first character of their names. It can also keep only the names that contain a
 * filter, which gives a table keyed by letter. All four properties are marked JsonIgnore, so
 * Newtonsoft.Json serialization skips them.
 */
using TalriTix.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalriTix.Core
{
    public class GeneralItem
    {
        /// <summary>
        /// Items start unselected and without an icon; in this class only the plan-room conversion
        /// assigns an icon.
        /// </summary>
        public GeneralItem()
        {
            IsSelected = false;
            ItemIcon = null;
        }

        [JsonIgnore]
        public string ItemKey { get; set; }

        [JsonIgnore]
        public string ItemName { get; set; }

        [JsonIgnore]
        public bool IsSelected { get; set; }

        [JsonIgnore]
        public String ItemIcon { get; set; }

        /// <summary>
        /// Key and selection flag are copied straight across and the name comes from GetFullName.
        /// Output order matches input order, and a null list throws when the foreach enumerates it.
        /// </summary>
        public static List<GeneralItem> ConvertList_Contact_To_GeneralItem(List<Contact> myContactsList)
        {
            var finalList = new List<GeneralItem>();

            foreach (Contact contact in myContactsList)
            {
                GeneralItem myGeneralItem = new GeneralItem();
                myGeneralItem.ItemKey = contact.contactKey;
                myGeneralItem.IsSelected = contact.selected;
                myGeneralItem.ItemName = contact.GetFullName();
                finalList.Add(myGeneralItem);
            }

            return finalList;
        }

        /// <summary>
        /// Reverses the contact conversion by writing the display name into fullName. A round trip
        /// keeps key, selection and name, and every other contact field comes only from the Contact
        /// constructor.
        /// </summary>
        public static List<Contact> ConvertList_GeneralItem_To_Contact(List<GeneralItem> myGeneralItemList)
        {
            var finalList = new List<Contact>();

            foreach (GeneralItem generalItem in myGeneralItemList)
            {
                Contact myContact = new Contact();
                myContact.contactKey = generalItem.ItemKey;
                myContact.selected = generalItem.IsSelected;
                myContact.fullName = generalItem.ItemName;
                finalList.Add(myContact);
            }

            return finalList;
        }

		/// <summary>
		/// Flattens one plan-room listing into sets, then files, then folders, in that order. Each
		/// kind gets its own fixed icon value so the three can be told apart, and every item starts
		/// unselected. Keys are the string form of each entry's key.
		/// </summary>
		public static List<GeneralItem> ConvertList_PlanRoomLists_To_GeneralItem(PlanRoom myPlanRoomLists)
        {
            var finalList = new List<GeneralItem>();
			GeneralItem myGeneralItem;

            foreach (PlanRoomSetsOrSubset set in myPlanRoomLists.PlanRoomSets)
            {
				myGeneralItem = new GeneralItem();
				myGeneralItem.ItemKey = set.SetKey.ToString();
				myGeneralItem.ItemName = set.Name;
				myGeneralItem.ItemIcon = "]";
				finalList.Add(myGeneralItem);
			}
            foreach (PlanRoomFiles file in myPlanRoomLists.PlanRoomFiles)
            {
				myGeneralItem = new GeneralItem();
				myGeneralItem.ItemKey = file.FileKey.ToString();
				myGeneralItem.ItemName = file.Name;
				myGeneralItem.ItemIcon = "x";
				finalList.Add(myGeneralItem);
			}
            foreach (PlanRoomFoldersOrSubfolder folder in myPlanRoomLists.PlanRoomFolders)
            {
				myGeneralItem = new GeneralItem();
				myGeneralItem.ItemKey = folder.FolderKey.ToString();
				myGeneralItem.ItemName = folder.Name;
				myGeneralItem.ItemIcon = "D";
				finalList.Add(myGeneralItem);
            }
            return finalList;
        }

        /// <summary>
        /// Each group becomes an unselected item keyed by companyGroupKey and named by name.
        /// </summary>
        public static List<GeneralItem> ConvertList_CompanyGroup_To_GeneralItem(List<CompanyGroup> myList)
        {
            var finalList = new List<GeneralItem>();

            foreach (CompanyGroup group in myList)
            {
                GeneralItem myGeneralItem = new GeneralItem();
                myGeneralItem.ItemKey = group.companyGroupKey;
                myGeneralItem.IsSelected = false;
                myGeneralItem.ItemName = group.name;
                finalList.Add(myGeneralItem);
            }

            return finalList;
        }

        /// <summary>
        /// Groups items by the uppercase first character of their name, keeping input order within
        /// each bucket, and myfilter must not be null because ToUpper runs on it first. With an
        /// empty filter every item is kept and a null or empty name is filed under "#". Otherwise
        /// only names containing the filter, ignoring case, are kept, so null and empty names drop
        /// out. Example: names "alice", "Bob" and "" give A:[alice], B:[Bob] and #:[""] with filter
        /// "", but only B:[Bob] with filter "b".
        /// </summary>
        public static Dictionary<string, List<GeneralItem>> GetGeneralItemIndexedTable(List<GeneralItem> generalItemList, string myfilter)
        {
            var returnedList = new Dictionary<string, List<GeneralItem>>();

            myfilter = myfilter.ToUpper();
            if (myfilter == string.Empty)
            {
                foreach (GeneralItem generalItem in generalItemList)
                {
                    var itemName = !string.IsNullOrEmpty(generalItem.ItemName) ? generalItem.ItemName : "#";
                    if (returnedList.ContainsKey(itemName[0].ToString().ToUpper()))
                    {
                        returnedList[itemName[0].ToString().ToUpper()].Add(generalItem);
                    }
                    else
                    {
                        returnedList.Add(itemName[0].ToString().ToUpper(), new List<GeneralItem>() { generalItem });
                    }
                }
            }
            else
            {
                foreach (GeneralItem generalItem in generalItemList)
                {
                    // The null check must come first, because calling Contains on a null name
                    // would throw.
                    if (generalItem.ItemName != null && generalItem.ItemName.Contains(myfilter, StringComparison.OrdinalIgnoreCase))
                    {
                        if (returnedList.ContainsKey(generalItem.ItemName[0].ToString().ToUpper()))
                        {
                            returnedList[generalItem.ItemName[0].ToString().ToUpper()].Add(generalItem);
                        }
                        else
                        {
                            returnedList.Add(generalItem.ItemName[0].ToString().ToUpper(), new List<GeneralItem>() { generalItem });
                        }
                    }
                }

            }
            return returnedList;

        }
    }
}
