/*
 * Wraps the middle toolbar found inside a given root view. The constructor looks up the header
 * text views, the navigation strip and the toolbar, and styles them, so it must run with a root
 * view that contains those ids before any other method is called. The title setters show the
 * toolbar and the navigation strip and set the header text and its alignment. The SetClickAndIcon
 * methods attach click handlers to the navigation strip. Those handlers check the concrete type of
 * the stored activity and navigate upward, in some cases by popping the activity's navigation list
 * and opening the fragment for the new last entry or for the root.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using TalriTix.Core;

namespace TalriTix.Droid
{
    public class MiddleToolBar
    {
        /// <summary>
        /// The handlers cast this activity to concrete types, and they act only when it is one of
        /// the types they test for.
        /// </summary>
        Activity myContext;
        LinearLayout linearLayoutNavegation;

        //Header
        TextView textViewSubHeader;
        TextView textViewSubHeaderIcon;
        TextView textViewSubHeaderItemIcon;

        private Android.Support.V7.Widget.Toolbar toolbarMiddle;

        public MiddleToolBar(Activity context, View rootView)
        {
            myContext = context;

            // FindViewById returns null when the id is absent, and only two of the click setup
            // methods check the item icon against null.
            textViewSubHeader = rootView.FindViewById<TextView>(Resource.Id.textViewSubHeader);
            textViewSubHeaderIcon = rootView.FindViewById<TextView>(Resource.Id.textViewSubHeaderIcon);
            textViewSubHeaderItemIcon = rootView.FindViewById<TextView>(Resource.Id.textViewSubHeaderItemIcon);
            linearLayoutNavegation = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutNavegation);

            toolbarMiddle = rootView.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbarmiddle);

            // Styles are applied once, here, and no other method reapplies them.
            StylesManager.Instance.Set04_Button(textViewSubHeader);
            StylesManager.Instance.SetAppOrangeIcon_Headline(textViewSubHeaderIcon);
            StylesManager.Instance.SetAppWhiteIcon_Subheadline(textViewSubHeaderItemIcon);
        }

        public void ShowLeftArrow()
        {
            textViewSubHeaderIcon.Visibility = ViewStates.Visible;
            textViewSubHeaderIcon.Text = "I";
        }

        /// <summary>
        /// Unlike the other two setup methods, this one leaves the item icon's visibility and text
        /// unchanged.
        /// </summary>
        public void SetClickAndIconForGoToCode()
        {
            if (textViewSubHeaderItemIcon != null)
            {
                // The anonymous delegate cannot be detached later with -=, so each call adds one
                // more subscription, and a click then runs the handler once per call. The context
                // is cast without a check, so it must be a BidProjectDetailActivity.
                linearLayoutNavegation.Click += delegate
                {
                    ((BidProjectDetailActivity)myContext).searchItem.CollapseActionView();
                    // The search view is collapsed first, then the pager switches to a new
                    // CodeListFragment with both extra arguments null.
                    var aNewFragment = new CodeListFragment();
                    ((BidProjectDetailActivity)myContext).myBidProject_PagerAdapter.onSwitchToNextFragmentInCodes(aNewFragment, null, null);
                };
            }
        }

        public void SetClickAndIconForGoToParentFolder()
        {
            if (textViewSubHeaderItemIcon != null)
            {
                textViewSubHeaderItemIcon.Visibility = ViewStates.Visible;
                textViewSubHeaderItemIcon.Text = "D";

                // Removing the handler before adding it keeps exactly one subscription however
                // often this runs; removing a handler that is not subscribed does nothing.
                linearLayoutNavegation.Click -= HandleGoToParentFolder;
                linearLayoutNavegation.Click += HandleGoToParentFolder;

            }
        }

        public void SetClickAndIconForGoToParentSet()
        {
            // This method does not check the item icon for null, so a root view without that id
            // makes it throw.
            textViewSubHeaderItemIcon.Visibility = ViewStates.Visible;
            textViewSubHeaderItemIcon.Text = "]";

            linearLayoutNavegation.Click -= HandleGoToParentSet;
            linearLayoutNavegation.Click += HandleGoToParentSet;

        }

        /// <summary>
        /// Differs from SetNavigationBarTextTitleLeft only in using center alignment instead of
        /// ViewStart.
        /// </summary>
        public void SetNavigationBarTextTitleCenter(string headerText)
        {
            toolbarMiddle.Visibility = ViewStates.Visible;
            linearLayoutNavegation.Visibility = ViewStates.Visible;

            textViewSubHeader.Text = headerText;
            textViewSubHeader.TextAlignment = TextAlignment.Center;

            // Allows the title text to scroll
            textViewSubHeader.MovementMethod = new Android.Text.Method.ScrollingMovementMethod();
        }

        public void SetNavigationBarTextTitleLeft(string headerText)
        {
            toolbarMiddle.Visibility = ViewStates.Visible;
            linearLayoutNavegation.Visibility = ViewStates.Visible;

            textViewSubHeader.Text = headerText;
            textViewSubHeader.TextAlignment = TextAlignment.ViewStart;

            // Allows the title text to scroll
            textViewSubHeader.MovementMethod = new Android.Text.Method.ScrollingMovementMethod();
        }

        /// <summary>
        /// In the bid project detail, shows the parent folder or the root.
        /// When adding a file or photo, just goes back.
        /// In the plan room explorer, goes to the parent folder, or to the root when there is none.
        /// </summary>
        void HandleGoToParentFolder(object sender, EventArgs e)
        {
            // These checks compare exact types, so a subclass of these activities matches no
            // branch and the click does nothing.
            if (myContext.GetType() == typeof(BidProjectDetailActivity))
            {
                ((BidProjectDetailActivity)myContext).ShowParentFolderOrRoot();
            }
            else if (myContext.GetType() == typeof(AddNewFileOrPhotoActivity))
            {
                //Just go to back
                myContext.OnBackPressed();
            }
            else if (myContext.GetType() == typeof(PlanRoomExplorerActivity))
            {
                var aPlanRoomExplorerActivity = (PlanRoomExplorerActivity)myContext;

                // The last entry stands for the current folder, so it is popped first. For
                // example, [A, B, C] becomes [A, B] and the subfolder fragment opens for B. Both
                // [A] and an empty list end empty, and the root opens.
                if (aPlanRoomExplorerActivity.listOfFoldersForNavigation.Count > 0)
                {
                    // List.Remove deletes the first equal element, so if the last entry also
                    // appears earlier in the list, the earlier copy is the one removed.
                    aPlanRoomExplorerActivity.listOfFoldersForNavigation.Remove(aPlanRoomExplorerActivity.listOfFoldersForNavigation.Last());
                }

                if (aPlanRoomExplorerActivity.listOfFoldersForNavigation.Count > 0)
                {
                    //Goto the subfolder

                    var aPlanRoomFolderOrSubFolder = aPlanRoomExplorerActivity.listOfFoldersForNavigation.Last();

                    // The folder key is passed as a string.
                    BidProjectPlanRoom_SubfolderAndFileFragment.StartFragment(aPlanRoomExplorerActivity, aPlanRoomExplorerActivity.projectDetailId, aPlanRoomExplorerActivity.projectDetailName, aPlanRoomFolderOrSubFolder.Name, aPlanRoomFolderOrSubFolder.FolderKey.ToString());
                }
                else
                {
                    //Go to Root
                    BidProjectPlanRoom_SetsAndFoldersAndFilesFragment.StartFragment(aPlanRoomExplorerActivity, aPlanRoomExplorerActivity.projectDetailId, aPlanRoomExplorerActivity.projectDetailName);
                }
            }
        }

        /// <summary>
        /// In the bid project detail, shows the parent set or the root.
        /// In the plan room explorer, goes to the parent set, or to the root when there is none.
        /// </summary>
        void HandleGoToParentSet(object sender, EventArgs e)
        {
            if (myContext.GetType() == typeof(BidProjectDetailActivity))
            {
                ((BidProjectDetailActivity)myContext).ShowParentSetOrRoot();
            }
            else if (myContext.GetType() == typeof(PlanRoomExplorerActivity))
            {
                var aPlanRoomExplorerActivity = (PlanRoomExplorerActivity)myContext;

                // This follows the same pop-then-open steps as the folder handler, applied to the
                // set list. For example, [S1, S2] becomes [S1], and the subset fragment opens for
                // S1.
                if (aPlanRoomExplorerActivity.listOfSetsForNavigation.Count > 0)
                {
                    aPlanRoomExplorerActivity.listOfSetsForNavigation.Remove(aPlanRoomExplorerActivity.listOfSetsForNavigation.Last());
                }

                if (aPlanRoomExplorerActivity.listOfSetsForNavigation.Count > 0)
                {
                    //Goto the subset

                    var aPlanRoomSetOrSubset = aPlanRoomExplorerActivity.listOfSetsForNavigation.Last();

                    BidProjectPlanRoom_SubsetAndFileFragment.StartFragment(aPlanRoomExplorerActivity, aPlanRoomExplorerActivity.projectDetailId, aPlanRoomExplorerActivity.projectDetailName, aPlanRoomSetOrSubset.Name, aPlanRoomSetOrSubset.SetKey.ToString());
                }
                else
                {
                    //Go to Root
                    BidProjectPlanRoom_SetsAndFoldersAndFilesFragment.StartFragment(aPlanRoomExplorerActivity, aPlanRoomExplorerActivity.projectDetailId, aPlanRoomExplorerActivity.projectDetailName);
                }
                // Only the set handler resets the general toolbar, and it does so after the new
                // fragment has been started.
                aPlanRoomExplorerActivity.SetGeneralToolbar();
            }
        }
    }
}
