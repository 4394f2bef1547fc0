/*
 * Models a local tree of folders and files being uploaded into a project's plan room and
 * reconciles it with what the server already holds. A node whose Data is null is a folder;
 * otherwise Data is the file to send. The static methods depend on each other's marks:
 * GetConflicts flags same-name children against the server and copies server keys, and
 * GetTreeNodeListApi and ResolveTheMerge mark deeper conflicts from remote subtrees.
 * IgnoreConflicts can then flag conflicts to skip, and UploadTreeFiles posts files and creates
 * folders level by level. FeedBack's static counters collect file counts and sizes across all of
 * these.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TalriTix.Core.ViewModels.Global;

namespace TalriTix.Core
{
	public class TreeNode<T> : IEnumerable<TreeNode<T>>
	{
		/// <summary>
		/// Caller-supplied folder object, set only through the four-argument constructor and
		/// AddChild overload.
		/// </summary>
		public T Folder { get; set; }

		public ZALLENEXFile Data { get; set; }

		public TreeNode<T> Parent { get; set; }
		/// <summary>
		/// Server key of the folder or file. A key of 0 is treated as the project root by
		/// GetConflicts and UploadTreeFiles, and the key is replaced with the server's key on a
		/// match or a successful upload.
		/// </summary>
		public int Key { get; set; }
		public string Name { get; set; }
		public bool IsConflict { get; set; }
		public bool Ignore { get; set; }
		public bool ConnectionError { get; set; }

		/// <summary>
		/// Tells the upload call to replace the server copy. It is true only for a file node marked
		/// as a conflict; folders never overwrite.
		/// </summary>
		public bool OverWrite
		{ 
			get
			{
				if (IsFolder)
				{
					return false;
				}
				else
				{
					if (IsConflict)
						return true;
					return false;
				}			
			} 
		}
		public ICollection<TreeNode<T>> Children { get; set; }

		public bool IsFolder { get { return this.Data == null; } }

		public bool IsRoot
		{
			get { return this.Parent == null; }
		}

		/// <summary>
		/// Counts parent links recursively: the root is 0, its child 1 and a grandchild 2.
		/// </summary>
		public int Level
		{
			get
			{
				if (this.IsRoot)
					return 0;

				return this.Parent.Level + 1;
			}
		}

		public bool IsLeaf
		{
			get { return this.Children.Count == 0; }
		}

		/// <summary>
		/// Each new node starts its own search index, containing itself.
		/// </summary>
		public TreeNode(ZALLENEXFile data, string name, int key)
		{
			this.Data = data;
			this.Children = new LinkedList<TreeNode<T>>();
			this.Name = name;
			this.Key = key;
			this.ElementsIndex = new LinkedList<TreeNode<T>>();
			this.ElementsIndex.Add(this);
		}

		public TreeNode(T folder, ZALLENEXFile data, string name, int key)
		{
			this.Data = data;
			this.Children = new LinkedList<TreeNode<T>>();
			this.Name = name;
			this.Key = key;
			this.Folder = folder;
			this.ElementsIndex = new LinkedList<TreeNode<T>>();
			this.ElementsIndex.Add(this);
		}

		public TreeNode<T> AddChild(ZALLENEXFile data, string name, int key)
		{			
			// Parent must be set here so that children later added under node are registered with
			// this node and its ancestors as well.
			TreeNode<T> node = new TreeNode<T>(data, name, key) { Parent = this };
			this.Children.Add(node);
			this.RegisterChildForSearch(node);
			return node;
		}

		public TreeNode<T> AddChild(T folder, ZALLENEXFile data, string name, int key)
		{
			TreeNode<T> node = new TreeNode<T>(folder, data, name, key) { Parent = this };
			this.Children.Add(node);
			this.RegisterChildForSearch(node);
			return node;
		}

		/// <summary>
		/// Flat list of this node and every node added beneath it through AddChild, in insertion
		/// order, so FindTreeNode can search the subtree without recursion.
		/// </summary>
		ICollection<TreeNode<T>> ElementsIndex { get; set; }

		/// <summary>
		/// Adds node to this index and to every ancestor's index, so the root's index lists the
		/// whole tree.
		/// </summary>
		void RegisterChildForSearch(TreeNode<T> node)
		{
			ElementsIndex.Add(node);
			if (Parent != null)
				Parent.RegisterChildForSearch(node);
		}

		/// <summary>
		/// Returns the first index entry matching predicate, checking this node itself first, or
		/// null when none matches.
		/// </summary>
		public TreeNode<T> FindTreeNode(Func<TreeNode<T>, bool> predicate)
		{
			return this.ElementsIndex.FirstOrDefault(predicate);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// Depth-first pre-order walk that yields this node, then each child's whole subtree in
		/// turn.
		/// </summary>
		public IEnumerator<TreeNode<T>> GetEnumerator()
		{
			yield return this;
			foreach (var directChild in this.Children)
			{
				foreach (var anyChild in directChild)
					yield return anyChild;
			}
		}

		/// <summary>
		/// Sets Ignore on every conflict node at this level, then descends into every child folder,
		/// conflicting or not. The return value is always 0.
		/// </summary>
		public static int IgnoreConflicts(TreeNode<T> treeNode)
		{
			foreach (TreeNode<T> node in treeNode.Children)
			{
				if (node.IsConflict)
					node.Ignore = true;
			}
			foreach (TreeNode<T> node in treeNode.Children)
			{
				if (node.IsFolder)
					IgnoreConflicts(node);
			}
			return 0;
		}

		/// <summary>
		/// For each conflicting local folder, finds the same-name node in treeNodeList and marks
		/// the matching descendants. A name with zero or several remote matches is left untouched,
		/// and the given treeNode is returned.
		/// </summary>
		public static TreeNode<T> ResolveTheMerge(TreeNode<T> treeNode, List<TreeNode<T>> treeNodeList)
		{
			foreach (TreeNode<T> node in treeNode.Children)
			{
				if (node.IsConflict && node.IsFolder)
				{
					var listNodes = treeNodeList.Where(f => f.Name == node.Name);

					if (listNodes.Count() == 1)
					{
						TreeNode<T> child = listNodes.First();
						CompareTreesNodes(node, child);
					}
				}
			}
			return treeNode;
		}

		/// <summary>
		/// Walks both trees in step by name. A local child with exactly one same-name remote child
		/// is marked as a conflict: a file adds 1 and its content length to the conflict totals,
		/// and a folder is compared recursively. Example: local a/x.pdf against remote a/x.pdf
		/// marks x.pdf and adds its size.
		/// </summary>
		public static int CompareTreesNodes(TreeNode<T> nodeToUpload, TreeNode<T> nodeApi)
		{
			foreach (TreeNode<T> node in nodeToUpload.Children)
			{
				var equalChilds = nodeApi.Children.Where(f => f.Name == node.Name);

				if (equalChilds.Count() == 1)
				{
					node.IsConflict = true;

					if (!node.IsFolder)
					{
						FeedBack.TotalFilesWithConflicts++;
						FeedBack.TotalSizeFilesWithConflicts += (ulong)node.Data.content.Length;
					}

					if (node.IsFolder)
					{
						TreeNode<T> child = equalChilds.First();
						CompareTreesNodes(node, child);
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Builds standalone copies of the conflicting children, so it relies on the marks and keys
		/// set by GetConflicts. Folder copies are filled with their full remote contents by
		/// GetTreeNodeKey, using the server key copied earlier. File copies keep the local Data and
		/// the conflict mark.
		/// </summary>
		public static List<TreeNode<T>> GetTreeNodeListApi(TreeNode<T> treeNode)
		{
			List<TreeNode<T>> treeNodeList = new List<TreeNode<T>>();
			//find the conlficts and add on list
			foreach (TreeNode<T> node in treeNode.Children)
			{
				if (node.IsConflict)
				{
					TreeNode<T> newNode;

					if (node.IsFolder)
					{
						newNode = new TreeNode<T>(null, node.Name, node.Key);
						GetTreeNodeKey(newNode);
					}
					else
					{
						newNode = new TreeNode<T>(node.Data, node.Name, node.Key);
						newNode.IsConflict = true;
					}

					treeNodeList.Add(newNode);
				}
			}

			return treeNodeList;
		}

		/// <summary>
		/// Loads the server listing for this node, the project root when Key is 0, and checks only
		/// the direct children. A child whose name appears exactly once among the server entries of
		/// its own kind is marked and takes over the server's key. A null ResponseObject sets
		/// ConnectionError and returns before any child is checked.
		/// </summary>
		public static TreeNode<T> GetConflicts(TreeNode<T> treeNode)
		{
			Response<PlanRoom> projectSubfolders;

			if (treeNode.Key == 0)
			{
				projectSubfolders = ProjectDA.GetProjectRoot(User.Instance.passportKey, Convert.ToInt32(ZALLENEXGlobal.ProjectId));
			}
			else
			{
				projectSubfolders = ProjectDA.GetProjectSubfoldersAndFiles(User.Instance.passportKey, Convert.ToInt32(ZALLENEXGlobal.ProjectId), treeNode.Key);
			}

			if (projectSubfolders.ResponseObject == null)
			{
				treeNode.ConnectionError = true;
				return treeNode;
			}

			foreach (TreeNode<T> child in treeNode.Children)
			{
				//com folders
				if (child.IsFolder)
				{
					var equalFolder = projectSubfolders.ResponseObject.PlanRoomFolders.Where(f => f.Name == child.Name);
					if (equalFolder.Count() == 1)
					{
						child.IsConflict = true;
						child.Key = equalFolder.First().FolderKey;
					}

				}
				//com files
				else
				{
					var equalFile = projectSubfolders.ResponseObject.PlanRoomFiles.Where(f => f.Name == child.Name);
					if (equalFile.Count() == 1)
					{
						FeedBack.TotalFilesWithConflicts++;
						FeedBack.TotalSizeFilesWithConflicts += (ulong)child.Data.content.Length;
						child.IsConflict = true;
						child.Key = equalFile.First().FileKey;
					}
				}
			}
			return treeNode;
		}

		/// <summary>
		/// True when this node or any node below it has ConnectionError. Children are searched
		/// depth-first and the search stops at the first flagged one.
		/// </summary>
		public static bool GetConnectionError(TreeNode<T> treeNode)
		{
			foreach (TreeNode<T> node in treeNode.Children)
			{
				if (node.ConnectionError)
					return true;
				else
				{
					//Pula verificação se ja esta como com erro
					if (GetConnectionError(node))
						return true;
				}
			}

			return treeNode.ConnectionError;
		}

		/// <summary>
		/// Fetches the listing for this folder's Key and adds each remote file as a child with a
		/// ZALLENEXFile built from the project id, this key and the name. Each remote folder is
		/// added as a child with null Data. It then recurses into every folder child, so the whole
		/// remote subtree is built. An Informational status marks a connection error on this node.
		/// </summary>
		public static int GetTreeNodeKey(TreeNode<T> treeNodeByEachFolder)
		{
			Response<PlanRoom> projectSubfolders;

			projectSubfolders = ProjectDA.GetProjectSubfoldersAndFiles(User.Instance.passportKey, Convert.ToInt32(ZALLENEXGlobal.ProjectId), treeNodeByEachFolder.Key);


			if (projectSubfolders.ResponseObject != null)
			{
				if (projectSubfolders.ResponseObject.PlanRoomFiles != null)
				{
					foreach (var file in projectSubfolders.ResponseObject.PlanRoomFiles)
					{
						ZALLENEXFile data = new ZALLENEXFile(int.Parse(ZALLENEXGlobal.ProjectId), treeNodeByEachFolder.Key, file.Name, null, null);

						treeNodeByEachFolder.AddChild(data, file.Name, file.FileKey);
					}
				}

				if (projectSubfolders.ResponseObject.PlanRoomFolders != null)
				{
					foreach (var folder in projectSubfolders.ResponseObject.PlanRoomFolders)
					{
						treeNodeByEachFolder.AddChild(null, folder.Name, folder.FolderKey);
					}
				}				
			}

			if (projectSubfolders.Status.Equals(StatusCode.Informational))
			{
				treeNodeByEachFolder.ConnectionError = true;
			}

			foreach (TreeNode<T> node in treeNodeByEachFolder.Children)
			{
				if (node.IsFolder)
					GetTreeNodeKey(node);
			}
			return 0;
		}

		/// <summary>
		/// Uploads one level, then recurses into the child folders. Files not marked Ignore are
		/// posted, overwriting when in conflict, and folders not in conflict are created in one
		/// batch call. Folder keys are read back from the returned listing before recursing.
		/// </summary>
		public static int UploadTreeFiles(TreeNode<T> treeNode)
		{
			Response<PlanRoom> projectSubfolders;
			List<string> folders = new List<string>();
			List<Response<ZALLENEXFile>> responseListFiles = new List<Response<ZALLENEXFile>>();

			foreach (TreeNode<T> node in treeNode.Children)
			{
				if (node.IsFolder)
				{
					if (!node.IsConflict)
					{
						folders.Add(node.Name);
					}
				}
				else
				{
					if (!node.Ignore)
					{
						// ParentId is taken from the parent's Key at upload time, which is why
						// folder keys are resolved before the recursion below.
						node.Data.ParentId = node.Parent.Key;

						FeedBack.FileName = node.Data.Name;
						FeedBack.UploadedFiles += 1;

						Response<ZALLENEXFile> responseFile = ProjectDA.PostProjectPlanRoomFile(node.Data, node.OverWrite);
						if (responseFile.ResponseObject != null)
						{
							node.Key = responseFile.ResponseObject.FileId;
						}

						if (responseFile.Status.Equals(StatusCode.Informational))
						{
							node.ConnectionError = true;
						}
						responseListFiles.Add(responseFile);
					}
				}
			}

			// When no folder is created, the existing listing is fetched instead, so the keys of
			// conflicting folders can still be looked up by name.
			if (folders.Count > 0)
			{
				projectSubfolders = ProjectDA.PostProjectPlanRoomFolder(ZALLENEXGlobal.ProjectId, folders, treeNode.Key.ToString());
			}
			else
			{
				if (treeNode.Key == 0)
				{
					projectSubfolders = ProjectDA.GetProjectRoot(User.Instance.passportKey, Convert.ToInt32(ZALLENEXGlobal.ProjectId));
				}
				else
				{
					projectSubfolders = ProjectDA.GetProjectSubfoldersAndFiles(User.Instance.passportKey, Convert.ToInt32(ZALLENEXGlobal.ProjectId), treeNode.Key);
				}
			}

			if (projectSubfolders.Status.Equals(StatusCode.Informational))
			{
				treeNode.ConnectionError = true;
			}

			foreach (TreeNode<T> node in treeNode.Children)
			{
				if (node.IsFolder)
				{
					if (projectSubfolders.ResponseObject != null)
					{
						// Every child folder must be present by name in the listing, or First
						// throws. With a null ResponseObject the keys stay unchanged.
						var folder = projectSubfolders.ResponseObject.PlanRoomFolders.Where(k => k.Name == node.Name).First();
						node.Key = folder.FolderKey;
					}

					if (projectSubfolders.Status.Equals(StatusCode.Informational))
					{
						node.ConnectionError = true;
					}
				}
			}
			foreach (TreeNode<T> node in treeNode.Children)
			{
				if (node.IsFolder)
					UploadTreeFiles(node);
			}

			return 0;
		}
	}

	/// <summary>
	/// Static values shared by all TreeNode operations; they carry over from one run to the next
	/// unless Initialization is called.
	/// </summary>
	public class FeedBack
	{
		public static string FileName { get; set; }
		public static ulong SizeFile { get; set; }
		public static int TotalFiles { get; set; }
		public static int TotalFilesWithConflicts { get; set; }
		public static int UploadedFiles { get; set; }
		public static ulong TotalSizeFiles { get; set; }
		public static ulong TotalSizeFilesWithConflicts { get; set; }

		/// <summary>
		/// Formats a byte count with 1024-based units and up to two decimals: 1023 gives "1023
		/// Bytes", 1536 gives "1.5 KB" and 1048576 gives "1 MB".
		/// </summary>
		public static string GetSizeInMb(ulong sizeFile)
		{
			double sizeKb = (double)sizeFile / 1024;
			double sizeMb = (double)sizeFile / 1048576;
			double sizeGb = (double)sizeFile / 1073741824;
			double sizeTb = (double)sizeFile / 1099511627776;

			if (sizeFile < 1024)
				return sizeFile.ToString() + " Bytes";
			else if (sizeKb < 1024)
				return sizeKb.ToString("#.##") + " KB";
			else if (sizeMb < 1024)
				return sizeMb.ToString("#.##") + " MB";
			else if (sizeGb < 1024)
				return sizeGb.ToString("#.##") + " GB";
			else
				return sizeTb.ToString("#.##") + " TB";
		}

		/// <summary>
		/// Resets the counters; FileName and SizeFile keep their previous values.
		/// </summary>
		public static void Initialization()
		{
			TotalSizeFiles = 0;
			TotalSizeFilesWithConflicts = 0;
			TotalFiles = 0;
			TotalFilesWithConflicts = 0;
			UploadedFiles = 0;
		}

	}


}
