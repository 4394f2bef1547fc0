/*
 * Shows the top level of one project's plan room (sets, folders and files) in a RecyclerView, with
 * an empty-state view and pull-to-refresh on both. The concrete type of the host activity passed
 * to the constructor decides the setup: BidProjectDetailActivity gets a bottom sheet of add
 * actions plus click and long-click handlers, AddNewFileOrPhotoActivity gets a toolbar button, and
 * PlanRoomExplorerActivity's mode decides which categories stay in the lists. PopulateRoot reuses
 * the response cached in planRoomResponse, or fetches the root on a background thread when the
 * cache is null. LoadViewsPlanroomRoot copies the response's lists into fields and rebuilds the
 * adapter on the UI thread. DoFilter builds a new adapter over name-matched subsets of those same
 * lists.
 */
namespace TalriTix.Droid
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	using Android.App;
	using Android.Content;

	using Android.Runtime;
	using Android.Views;
	using Android.Widget;
	using Android.OS;
	using Android.Support.V4.App;
	using Android.Support.V4.Widget;
	using Android.Support.V7.Widget;
	using Android.Support.V7.App;
	using System.Threading;

	using TalriTix.Core;

	using Newtonsoft.Json;

	using Android.Graphics;

	using TalriTix.Core.ViewModels.Global;
    using TalriTix.Core.ViewModels.Common;
    using Android.Util;

	public class BidProjectPlanRoom_SetsAndFoldersAndFilesFragment : Android.Support.V4.App.Fragment
	{
		public LinearLayoutManager linearLayoutManager;
		private bool connectionON;

		private RecyclerView myRecyclerView;
		private MasterActivity myContext;
		private View rootView;

		private View emptyView;
		private ScrollView emptyViewScroll;
		private Android.Widget.TextView textViewEmptyMessage;
		private Android.Widget.TextView textViewEmptyIcon;
		/// <summary>
		/// Cached root response. Setting it to null makes the next PopulateRoot fetch again instead
		/// of reusing it.
		/// </summary>
		private Response<PlanRoom> planRoomResponse;
        private SwipeRefreshLayout swipeToRefreshPlanRoom_Fragment;
		private SwipeRefreshLayout swipeToRefresh_EmptyView;

		/// <summary>
		/// Replaced wholesale by the response's lists in LoadViewsPlanroomRoot, so these initial
		/// empty lists only last until the first load.
		/// </summary>
		private List<PlanRoomSetsOrSubset> sets = new List<PlanRoomSetsOrSubset>();
		private List<PlanRoomFoldersOrSubfolder> folders = new List<PlanRoomFoldersOrSubfolder>();
		private List<PlanRoomFiles> files = new List<PlanRoomFiles>();

		private List<PlanRoomSetsOrSubset> setsFilterList;
		private List<PlanRoomFoldersOrSubfolder> foldersFilterList;
		private List<PlanRoomFiles> filesFilterList;

		private PlanRoom_SetsAndFoldersAndFilesAdapter planRoom_SetsAndFoldersAndFilesAdapter;

		private string projectDetailId;
		private string projectDetailName;

		/// <summary>
		/// The host is kept as myContext, and its exact runtime type selects the behaviour in
		/// OnCreateView, SetOnClickEvent and SetOnLongClickEvent.
		/// </summary>
		public BidProjectPlanRoom_SetsAndFoldersAndFilesFragment(MasterActivity myActivity)
		{
			myContext = myActivity;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			rootView = inflater.Inflate(Resource.Layout.BidProjectPlanRoomFragmentItem, container, false);

			myRecyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.my_recycler_view);
			linearLayoutManager = new LinearLayoutManager(this.Activity);
			myRecyclerView.SetLayoutManager (linearLayoutManager);

			emptyViewScroll = rootView.FindViewById<ScrollView>(Resource.Id.emptyViewScroll);
			emptyView = rootView.FindViewById<RelativeLayout>(Resource.Id.emptyView);

			textViewEmptyMessage = rootView.FindViewById<TextView>(Resource.Id.textViewEmptyMessage);
			textViewEmptyIcon = rootView.FindViewById<TextView>(Resource.Id.textViewEmptyIcon);

			textViewEmptyMessage.Text = BidProjectDetailString.LabelPlanRoomEmpty;
			StylesManager.Instance.Set02_Body1(textViewEmptyMessage);

			textViewEmptyIcon.Text = "y";
			StylesManager.Instance.SetAppGrayIcon_Headline(textViewEmptyIcon);

			swipeToRefreshPlanRoom_Fragment = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeToRefreshPlanRoom_Fragment);
			swipeToRefresh_EmptyView = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeToRefresh_EmptyView);
			int[] swipeRefreshColors = new[] { (int)this.Resources.GetColor(Resource.Color.appPrimaryColor), (int)this.Resources.GetColor(Resource.Color.appPrimaryColor) };
			swipeToRefreshPlanRoom_Fragment.SetColorSchemeColors(swipeRefreshColors);
			// Both refresh layouts share one handler because only one of them is visible at a
			// time: the list one when there are items, the empty-view one otherwise.
			swipeToRefreshPlanRoom_Fragment.Refresh += SwipeToRefreshPlanRoom_Refresh;

			swipeToRefresh_EmptyView.SetColorSchemeColors(swipeRefreshColors);
			swipeToRefresh_EmptyView.Refresh += SwipeToRefreshPlanRoom_Refresh;

			// These keys are the ones StartFragment writes into Arguments.
			projectDetailId = Arguments.GetString("keyProjectDetailId");
			projectDetailName = Arguments.GetString("keyProjectDetailName");

			// GetType() == typeof(...) is an exact type match, so a subclass of either activity
			// takes neither branch.
			if (myContext.GetType() == typeof(BidProjectDetailActivity))
			{
                BidProjectDetailActivity myContext_BidProjectDetailActivity = (BidProjectDetailActivity)myContext;

                List<PlanRoomBottomSheetItem> planRoomBottomSheetFiles = new List<PlanRoomBottomSheetItem>();
                
                planRoomBottomSheetFiles.Add(new PlanRoomBottomSheetItem(PlanRoomBottomSheetItem.rowTypeOptions.Add_Set));
                planRoomBottomSheetFiles.Add(new PlanRoomBottomSheetItem(PlanRoomBottomSheetItem.rowTypeOptions.Add_Folder));
                planRoomBottomSheetFiles.Add(new PlanRoomBottomSheetItem(PlanRoomBottomSheetItem.rowTypeOptions.Add_File));
                planRoomBottomSheetFiles.Add(new PlanRoomBottomSheetItem(PlanRoomBottomSheetItem.rowTypeOptions.Add_Photo));

                // Gives the host's bottom sheet four rows: add set, add folder, add file and add
                // photo.
                myContext_BidProjectDetailActivity.bottomSheetFragmentDialog = new ZALLENEXBottomSheetFragment(myContext_BidProjectDetailActivity, planRoomBottomSheetFiles);
			}
			else if (myContext.GetType() == typeof(AddNewFileOrPhotoActivity))
			{
				AddNewFileOrPhotoActivity myAddPlanRoomItemActivity = (AddNewFileOrPhotoActivity)myContext;
				myAddPlanRoomItemActivity.projectNavigatedDetailId = projectDetailId;
				myAddPlanRoomItemActivity.projectNavigatedDetailName = projectDetailName;

				myContext.ClearLeftAndRightButtons(false, true);

				// When tapped, a single picked file first takes its name from the edit text. The
				// activity is then started again with this project and the current path and name
				// lists.
				myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), delegate (object sender, EventArgs e)
				{
					if (myAddPlanRoomItemActivity.filePathStringList.Count == 1)
						myAddPlanRoomItemActivity.addPlanRoomItemFragment.UpdateNameFromEditText();

					AddNewFileOrPhotoActivity.SetAndStart_AddNewFileOrPhotoActivity(this.Activity, projectDetailId, projectDetailName, null, null, myAddPlanRoomItemActivity.filePathStringList, myAddPlanRoomItemActivity.fileNameStringList, myAddPlanRoomItemActivity);

				}, myContext));
			}

			ZALLENEXGlobal.ProjectId = projectDetailId;

			return rootView;
		}

		public override void OnResume()
		{
			base.OnResume();

			// A search may have left a filtered adapter in place. Clearing the cache and
			// collapsing the search makes the resumed view reload the full root.
			if ((this.Activity).GetType() == typeof(BidProjectDetailActivity))
				if (((BidProjectDetailActivity)this.Activity).searchItem != null)
				{
					this.planRoomResponse = null;
					((BidProjectDetailActivity)this.Activity).searchItem.CollapseActionView();
					((BidProjectDetailActivity)this.Activity).SetGeneralToolbar();
				}


			PopulateRoot();
		}

		/// <summary>
		/// Pull-to-refresh always discards the cache and closes any open search before reloading.
		/// </summary>
		public void SwipeToRefreshPlanRoom_Refresh(object sender, EventArgs e)
		{
			this.planRoomResponse = null;
			if ((this.Activity).GetType() == typeof(BidProjectDetailActivity))
			{
				((BidProjectDetailActivity)this.Activity).searchItem.CollapseActionView();
				((BidProjectDetailActivity)this.Activity).SetGeneralToolbar();
			}

			PopulateRoot();
		}

		public void PopulateRoot()
		{
			// If a refresh spinner is showing, this is a user refresh, so the cache is dropped and
			// the data is fetched from the network.
			if (swipeToRefreshPlanRoom_Fragment.Refreshing || swipeToRefresh_EmptyView.Refreshing)
			{
				this.planRoomResponse = null;
			}

			if (this.planRoomResponse != null)
			{
				this.LoadViewsPlanroomRoot(this.planRoomResponse.ResponseObject);
				return;
			}

			// With no network the spinners are stopped and whatever is already on screen stays.
			connectionON = UtilitiesHelper.CheckForNetwork(this.Activity);

			if (connectionON)
			{

				var progressDialog = CustomDialog.ShowProgressDialog(this.Activity, GeneralString.LabelPleaseWait);

				// The root is fetched on a plain worker thread. Results reach the views only
				// through RunOnUiThread, here and in LoadViewsPlanroomRoot.
				new System.Threading.Thread(new ThreadStart(delegate
				{
					ZALLENEXGlobal.ParentID = "0";

					// Convert.ToInt32 turns a null id into 0 and throws FormatException on a
					// non-numeric string.
					Response<PlanRoom> response = ProjectDA.GetProjectRoot(User.Instance.passportKey, Convert.ToInt32(projectDetailId));

					if (response.Status == StatusCode.Successful)
					{
						this.planRoomResponse = response;
						this.LoadViewsPlanroomRoot(response.ResponseObject);
					}
					else if (response.Status == StatusCode.PassportKeyError)
					{
						LoginActivity.GoToLogin(this.Activity);
					}
					else
					{
						// ?? binds looser than +, so the toast shows the server message when there
						// is one, otherwise the status followed by the error label.
						this.Activity?.RunOnUiThread(() => Toast.MakeText(this.Activity, response.ErrorResponseObject?.message ?? response.Status + GeneralString.LabelError, ToastLength.Short).Show());
					}

					// This runs after every outcome. If the fragment is no longer attached to an
					// activity, Activity is null and the dialog and spinners are not touched.
					this.Activity?.RunOnUiThread(() =>
				   {
						progressDialog.Hide(); // hide progress bar
						swipeToRefreshPlanRoom_Fragment.Refreshing = false;
						swipeToRefresh_EmptyView.Refreshing = false;
					});
				})).Start();
			}
			else
			{
				swipeToRefreshPlanRoom_Fragment.Refreshing = false;
				swipeToRefresh_EmptyView.Refreshing = false;
			}
		}

		/// <summary>
		/// Removing each handler before adding it keeps it attached only once when this runs again
		/// on the same adapter. The Clear calls empty the fragment's own lists, so later DoFilter
		/// calls over them find nothing in those categories.
		/// </summary>
		private void SetOnClickEvent()
		{
			if (this.myContext.GetType() == typeof(BidProjectDetailActivity))
			{
				this.planRoom_SetsAndFoldersAndFilesAdapter.ItemClick -= ((BidProjectDetailActivity)this.myContext).HandlePlanRoomItemClick_OpenSetFolderAndFile;
				this.planRoom_SetsAndFoldersAndFilesAdapter.ItemClick += ((BidProjectDetailActivity)this.myContext).HandlePlanRoomItemClick_OpenSetFolderAndFile;
			}
			else if (this.myContext.GetType() == typeof(AddNewFileOrPhotoActivity))
			{
				// Picking a folder for a new file: only folders are kept.
				this.sets.Clear();
				this.files.Clear();

				this.planRoom_SetsAndFoldersAndFilesAdapter.ItemClick -= ((AddNewFileOrPhotoActivity)this.myContext).HandleItemClick_OpenFolder;
				this.planRoom_SetsAndFoldersAndFilesAdapter.ItemClick += ((AddNewFileOrPhotoActivity)this.myContext).HandleItemClick_OpenFolder;
			}
			else if (this.myContext.GetType() == typeof(PlanRoomExplorerActivity))
			{
				PlanRoomExplorerActivity myContext_PlanRoomExplorerActivity = (PlanRoomExplorerActivity)this.myContext;

				if (myContext_PlanRoomExplorerActivity.myCurrentPlanRoomExplorerCases == PlanRoomExplorerActivity.PlanRoomExplorerCases.MoveFolderOrFile)
				{
					// Moving a folder or file: sets and files are emptied, so only folders stay
					// navigable.
					this.sets.Clear();
					this.files.Clear();

					this.planRoom_SetsAndFoldersAndFilesAdapter.ItemClick -= myContext_PlanRoomExplorerActivity.HandlePlanRoomItemStandardClick_OpenFolder;
					this.planRoom_SetsAndFoldersAndFilesAdapter.ItemClick += myContext_PlanRoomExplorerActivity.HandlePlanRoomItemStandardClick_OpenFolder;
				}
				else if (myContext_PlanRoomExplorerActivity.myCurrentPlanRoomExplorerCases == PlanRoomExplorerActivity.PlanRoomExplorerCases.Add_ExistingFile_InSet)
				{
					// Adding existing files to a set: folders and files stay so files can be
					// selected.
					this.sets.Clear();

					this.planRoom_SetsAndFoldersAndFilesAdapter.ItemClick -= myContext_PlanRoomExplorerActivity.HandlePlanRoomItemStandardClick_OpenFolder_SelectFiles;
					this.planRoom_SetsAndFoldersAndFilesAdapter.ItemClick += myContext_PlanRoomExplorerActivity.HandlePlanRoomItemStandardClick_OpenFolder_SelectFiles;
				}
				else if (myContext_PlanRoomExplorerActivity.myCurrentPlanRoomExplorerCases == PlanRoomExplorerActivity.PlanRoomExplorerCases.MoveSubSetOrFile)
				{
					// Moving a subset or file: only sets stay.
					this.folders.Clear();
					this.files.Clear();

					this.planRoom_SetsAndFoldersAndFilesAdapter.ItemClick -= myContext_PlanRoomExplorerActivity.HandlePlanRoomItemStandardClick_OpenSet;
					this.planRoom_SetsAndFoldersAndFilesAdapter.ItemClick += myContext_PlanRoomExplorerActivity.HandlePlanRoomItemStandardClick_OpenSet;
				}
			}
		}

		/// <summary>
		/// Long-click selection is wired only in BidProjectDetailActivity, and only for users
		/// allowed to manage the plan room.
		/// </summary>
		private void SetOnLongClickEvent()
		{
			if (this.myContext.GetType() == typeof(BidProjectDetailActivity))
			{
				if (User.Instance.CanManageProjectPlanRoom())
				{
					this.planRoom_SetsAndFoldersAndFilesAdapter.ItemLongClick -= ((BidProjectDetailActivity)this.myContext).HandlePlanRoomItemSelectionAndLongClick;
					this.planRoom_SetsAndFoldersAndFilesAdapter.ItemLongClick += ((BidProjectDetailActivity)this.myContext).HandlePlanRoomItemSelectionAndLongClick;
				}
			}
		}

		/// <summary>
		/// Called from the worker thread after a fetch and on the UI thread when the cache is
		/// reused. The field assignments happen on the calling thread, and all view changes are
		/// posted to the UI thread.
		/// </summary>
		private void LoadViewsPlanroomRoot(PlanRoom planRoomResponseObject)
		{

			folders = planRoomResponseObject.PlanRoomFolders;

			sets = planRoomResponseObject.PlanRoomSets;
			files = planRoomResponseObject.PlanRoomFiles;

			// Update the UI
			this.Activity?.RunOnUiThread(() =>
			{
				// Any non-empty category shows the list. Only when all three are empty is the
				// empty view shown, together with its own refresh layout.
				if (folders.Count != 0 || sets.Count != 0 || files.Count != 0)
				{
					//hide empty view

					// remove search pull down to refresh
					swipeToRefresh_EmptyView.Visibility = ViewStates.Gone;

					// reinstate pull down to reresh (in case we are comming from empty view)
					swipeToRefreshPlanRoom_Fragment.Visibility = ViewStates.Visible;

					myRecyclerView.Visibility = ViewStates.Visible;
					emptyView.Visibility = ViewStates.Gone;
					emptyViewScroll.Visibility = ViewStates.Gone;

					// A new adapter is built on every load, so click handlers must be attached
					// again right after.
					planRoom_SetsAndFoldersAndFilesAdapter = new PlanRoom_SetsAndFoldersAndFilesAdapter(this.Activity, folders, sets, files);
					myRecyclerView.SetAdapter(planRoom_SetsAndFoldersAndFilesAdapter);
					this.SetOnClickEvent();
					this.SetOnLongClickEvent();
				}
				else
				{
					// mimic empty view
					myRecyclerView.Visibility = ViewStates.Gone;

					// remove main pull down to refresh
					swipeToRefreshPlanRoom_Fragment.Visibility = ViewStates.Gone;

					// reinstate search pull down to reresh (in case we are comming from results)
					swipeToRefresh_EmptyView.Visibility = ViewStates.Visible;

					emptyView.Visibility = ViewStates.Visible;
					emptyViewScroll.Visibility = ViewStates.Visible;
				}

				swipeToRefreshPlanRoom_Fragment.Refreshing = false;
				swipeToRefresh_EmptyView.Refreshing = false;
			});
		}

		/// <summary>
		/// Must run on the UI thread because it changes views directly. Matching is a
		/// case-insensitive substring test on Name. For example, "PLAN" matches "Floor plan A", and
		/// an empty filter matches every item.
		/// </summary>
		public void DoFilter(string filter)
		{
			// Find matches
			if (sets != null)
				setsFilterList = sets.FindAll(delegate (PlanRoomSetsOrSubset mySet)
				{
					return mySet.Name.ToLower().Contains(filter.ToLower());
				});
			else
				setsFilterList = new List<PlanRoomSetsOrSubset>();

			if (folders != null)
				foldersFilterList = folders.FindAll(delegate (PlanRoomFoldersOrSubfolder folder)
				{
                    return folder.Name.ToLower().Contains(filter.ToLower());
				});
			else
				foldersFilterList = new List<PlanRoomFoldersOrSubfolder>();

			if (files != null)
				filesFilterList = files.FindAll(delegate (PlanRoomFiles file)
				{
					return file.Name.ToLower().Contains(filter.ToLower());
				});
			else
				filesFilterList = new List<PlanRoomFiles>();

			// With no match in any category, the empty view is shown instead of an empty list.
			if (setsFilterList.Count == 0 && foldersFilterList.Count == 0 && filesFilterList.Count == 0)
			{
				// no matches found

				myRecyclerView.Visibility = ViewStates.Gone;
				swipeToRefreshPlanRoom_Fragment.Visibility = ViewStates.Gone;
				swipeToRefresh_EmptyView.Visibility = ViewStates.Visible;
				emptyView.Visibility = ViewStates.Visible;
				emptyViewScroll.Visibility = ViewStates.Visible;
				return;
			}
			else
			{
				myRecyclerView.Visibility = ViewStates.Visible;
				swipeToRefreshPlanRoom_Fragment.Visibility = ViewStates.Visible;
				swipeToRefresh_EmptyView.Visibility = ViewStates.Gone;
				emptyView.Visibility = ViewStates.Gone;
				emptyViewScroll.Visibility = ViewStates.Gone;
			}

			// The filtered adapter leaves planRoomResponse untouched, so a refresh or resume
			// brings back the unfiltered root.
			planRoom_SetsAndFoldersAndFilesAdapter = new PlanRoom_SetsAndFoldersAndFilesAdapter(this.Activity, foldersFilterList, setsFilterList, filesFilterList);
			myRecyclerView.SetAdapter(planRoom_SetsAndFoldersAndFilesAdapter);

			this.SetOnClickEvent();
			this.SetOnLongClickEvent();
		}

		/// <summary>
		/// Creates the fragment for a host, with the id and name under the keys OnCreateView reads.
		/// The fragment is added to the back stack, so Back returns to the previous content.
		/// </summary>
		public static void StartFragment(MasterActivity myContext, string myProjectDetailId, string myProjectDetailName)
		{
			Bundle args = new Bundle();
			args.PutString("keyProjectDetailId", myProjectDetailId);
			args.PutString("keyProjectDetailName", myProjectDetailName);

            BidProjectPlanRoom_SetsAndFoldersAndFilesFragment myFragment = new BidProjectPlanRoom_SetsAndFoldersAndFilesFragment(myContext);
            myFragment.Arguments = args;

			myContext.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.frameLayoutContentMainScene, myFragment).AddToBackStack(null).Commit();
		}
	}
}
