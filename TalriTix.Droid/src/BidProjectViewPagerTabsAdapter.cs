/*
 * Supplies the three tabs of the bid project detail ViewPager: project info at position 0, a
 * plan-room page at 1, and a codes or invitation page at 2. The plan-room and codes tabs can
 * change content. The onSwitchToNext methods remove the current fragment through the static
 * FragmentManager, store the new fragment and its arguments, and call NotifyDataSetChanged. The
 * ViewPager then asks GetItemPosition about each live fragment. A result of -2 makes it drop that
 * page and call GetItem again, which rebuilds the page from the stored fragment type and
 * arguments.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;


using Android.Util;
using Android.Support.V4.App;
using System.Collections.Generic;
using TalriTix.Core.ViewModels.Common;
using TalriTix.Core;


namespace TalriTix.Droid
{
	//When creating the ViewPager using FragmentStatePagerAdapter we need to pass it 
	//a FragmentManager and it will automatically deal with the creation and destruction 
	//of each page (fragment). As required by the abstract class we also need to implement 
	//GetItem in the adapter, which is the function which returns the fragment for each 
	//position in the tabs, and Count which is the number of pages to have on the ViewPager 
	//(tabs in our case).
	public class BidProjectViewPagerTabsAdapter : FragmentPagerAdapter
	{
		/// <summary>
		/// The page count is fixed, so GetItem's default branch is reached only for positions
		/// outside 0 to 2.
		/// </summary>
		private const int TabsAmount = 3;
		/// <summary>
		/// The manager is static and shared across adapter instances; both switch methods use the
		/// one stored by the last constructed adapter.
		/// </summary>
		public static FragmentManager myFragmentManager;
		public Android.Support.V4.App.Fragment fragmentPlanroom;
		public Android.Support.V4.App.Fragment fragmentCodes;
		/// <summary>
		/// Code name and id last passed to onSwitchToNextFragmentInCodes; GetItem uses them when it
		/// rebuilds the invitation list page.
		/// </summary>
		public static string fragmentCodesFirstArgument;
		public static string fragmentCodesSecondArgument;
		/// <summary>
		/// Set by GetItem: true when the codes tab builds the code list, false when it builds the
		/// invitation list.
		/// </summary>
		public static bool isInInvited;
		private BidProjectDetailActivity bidProjectDetailContext;
		/// <summary>
		/// projectDetailId, itemName and itemId are set by onSwitchToNextFragmentInPlanroom and
		/// read by GetItem when it rebuilds the plan-room page.
		/// </summary>
		public string projectDetailId;
		public string itemName;
		public string itemId;

		public BidProjectViewPagerTabsAdapter(BidProjectDetailActivity bidProjectDetailActivity, FragmentManager fm) : base(fm)
		{
			myFragmentManager = fm;
			fragmentPlanroom = null;
			fragmentCodes = null;

			bidProjectDetailContext = bidProjectDetailActivity;

		}

		public override int Count
		{
			get
			{
				return TabsAmount;
			}
		}

		public override Android.Support.V4.App.Fragment GetItem(int position)
		{
			switch (position)
			{

				case 0:     // Project Info Fragment ofr fragment tab
					return bidProjectDetailContext.GetNewInstanceOfBidProjectInfoFragment();

				case 1:     // Planroom Fragment Fragment tab
					Bundle bundle = new Bundle();
					bundle.PutString("keyProjectDetailId", projectDetailId);

					if (bidProjectDetailContext.searchView != null)
					{
						bidProjectDetailContext.searchView.QueryHint = GeneralString.LabelSearch;
					}

					//Evaluate if the type of the current fragment of the planroom
					if (fragmentPlanroom == null || fragmentPlanroom.GetType() == typeof(BidProjectPlanRoom_SetsAndFoldersAndFilesFragment))
					{
						// The root plan-room page is a fresh instance each time, and its bundle
						// carries only the project id.
						fragmentPlanroom = new BidProjectPlanRoom_SetsAndFoldersAndFilesFragment(bidProjectDetailContext);

					}
					else
					{
						// A subset or subfolder page is recreated as the same type with the stored
						// item id and name. Any other type keeps its existing instance and only
						// receives the new bundle.
						if (fragmentPlanroom.GetType() == typeof(BidProjectPlanRoom_SubsetAndFileFragment))
						{
							fragmentPlanroom = new BidProjectPlanRoom_SubsetAndFileFragment(bidProjectDetailContext);
						}
						if (fragmentPlanroom.GetType() == typeof(BidProjectPlanRoom_SubfolderAndFileFragment))
						{
							fragmentPlanroom = new BidProjectPlanRoom_SubfolderAndFileFragment(bidProjectDetailContext);
						}
						bundle.PutString("KeyPlanRoomItemId", itemId);
						bundle.PutString("KeyPlanRoomItemName", itemName);
					}
					//Pass the current bundle
					fragmentPlanroom.Arguments = bundle;
					//Return the new fragment
					return fragmentPlanroom;

				case 2:     // Code must responde to 2 options.
					//Evaluate if the type of the current fragment of the Codes
					if (fragmentCodes == null || fragmentCodes.GetType() == typeof(CodeListFragment))
					{
						if (bidProjectDetailContext.searchView != null)
						{
							bidProjectDetailContext.searchView.QueryHint = GeneralString.LabelSearchToolbarTitle;
						}

						isInInvited = true;
						// Both a missing page and a code list lead here, and each builds a fresh
						// code list.
						fragmentCodes = bidProjectDetailContext.GetNewInstanceOfCodeFragment();
					}
					else if (fragmentCodes.GetType() == typeof(InvitationListFragment))
					{
						if (bidProjectDetailContext.searchView != null)
						{
							bidProjectDetailContext.searchView.QueryHint = CompaniesListString.LabelSearchHint;
						}
						isInInvited = false;
						// Rebuilds the invitation list from the code name and id stored by the
						// last switch.
						fragmentCodes = bidProjectDetailContext.ShowCompanyLocationsByCodeAndByProject(fragmentCodesFirstArgument, fragmentCodesSecondArgument);
					}
					// Any other fragment type set by onSwitchToNextFragmentInCodes is returned
					// unchanged.
					return fragmentCodes;

				default:
					bidProjectDetailContext.SetupCustomTabWithIconsAndText();
					return null;
			}
		}

		/// <summary>
		/// Compares the fragment the ViewPager holds with the current target. -2 is
		/// PagerAdapter.PositionNone, which makes the pager remove the page and recreate it through
		/// GetItem, and -1 is PositionUnchanged. For example, if the pager shows the
		/// sets-and-folders root while fragmentPlanroom is now a subfolder fragment, the method
		/// returns -2 and GetItem(1) builds the subfolder page with the stored item.
		/// </summary>
		public override int GetItemPosition(Java.Lang.Object objectValue)
		{
            if (objectValue.GetType() == typeof(BidProjectPlanRoom_SetsAndFoldersAndFilesFragment))
            {
                if (fragmentPlanroom.GetType() == typeof(BidProjectPlanRoom_SubsetAndFileFragment))
                {
                    return -2;
                }
                if (fragmentPlanroom.GetType() == typeof(BidProjectPlanRoom_SubfolderAndFileFragment))
                {
                    return -2;
                }
            }
            // A subset or subfolder page whose type matches the current target also gets -2, so
            // moving between two items of the same kind rebuilds the page with the new item.
            if (objectValue.GetType() == typeof(BidProjectPlanRoom_SubsetAndFileFragment))
            {
                if (fragmentPlanroom.GetType() == typeof(BidProjectPlanRoom_SubsetAndFileFragment))
                {
                    return -2;
                }
            }
            if (objectValue.GetType() == typeof(BidProjectPlanRoom_SubfolderAndFileFragment))
            {
                if (fragmentPlanroom.GetType() == typeof(BidProjectPlanRoom_SubfolderAndFileFragment))
                {
                    return -2;
                }
            }
            if (fragmentPlanroom.GetType() == typeof(BidProjectPlanRoom_SetsAndFoldersAndFilesFragment))
            {
                if (objectValue.GetType() == typeof(BidProjectPlanRoom_SubfolderAndFileFragment))
                {
                    return -2;
                }
                if (objectValue.GetType() == typeof(BidProjectPlanRoom_SubsetAndFileFragment))
                {
                    return -2;
                }
            }
            // A file-info page is replaced whenever the current plan-room target is one of the
            // three list types.
            if (objectValue.GetType() == typeof(PlanRoomFileInfoFragment))
            {
                if (fragmentPlanroom.GetType() == typeof(BidProjectPlanRoom_SetsAndFoldersAndFilesFragment))
                {
                    return -2;
                }
                if (fragmentPlanroom.GetType() == typeof(BidProjectPlanRoom_SubfolderAndFileFragment))
                {
                    return -2;
                }
                if (fragmentPlanroom.GetType() == typeof(BidProjectPlanRoom_SubsetAndFileFragment))
                {
                    return -2;
                }
            }

            // The codes tab is replaced only when it switches between the code list and the
            // invitation list.
            if (objectValue.GetType() == typeof(CodeListFragment) && fragmentCodes.GetType() == typeof(InvitationListFragment))
            {
                return -2;
            }
            if (objectValue.GetType() == typeof(InvitationListFragment) && fragmentCodes.GetType() == typeof(CodeListFragment))
            {
                return -2;
            }

            // Every other page, including project info, keeps its position.
            return -1;
		}

		public void onSwitchToNextFragmentInPlanroom(Android.Support.V4.App.Fragment newForegroundPlanroomFragment, string projectDetailId, string itemName, string itemKey)
		{

			// Removing the old fragment first stops FragmentPagerAdapter from finding it again by
			// its tag and reattaching it, so GetItem is called for this position.
			myFragmentManager.BeginTransaction().Remove(fragmentPlanroom).Commit();

			// These values are stored before NotifyDataSetChanged because GetItem reads them while
			// rebuilding the page.
			this.projectDetailId = projectDetailId;
			this.itemName = itemName;
			this.itemId = itemKey;

			fragmentPlanroom = newForegroundPlanroomFragment;

			NotifyDataSetChanged();
			// Tab icons and text are set up again after each switch.
			bidProjectDetailContext.SetupCustomTabWithIconsAndText();

		}
		public void onSwitchToNextFragmentInCodes(Android.Support.V4.App.Fragment newForegroundCodesFragment, string codeName = null, string codeId = null)
		{

			myFragmentManager.BeginTransaction().Remove(fragmentCodes).Commit();
			// codeName and codeId default to null, and whatever is passed replaces the values
			// GetItem uses for the invitation list.
			fragmentCodesFirstArgument = codeName;
			fragmentCodesSecondArgument = codeId;

			fragmentCodes = newForegroundCodesFragment;
			NotifyDataSetChanged();
			bidProjectDetailContext.SetupCustomTabWithIconsAndText();
		}


	}
}
