/*
 * Shows a location's certifications in a RecyclerView inside a LocationDetailActivity view pager
 * and lets managers add, edit and delete them. Data lives in the host activity's shared
 * myCompanyAndLocationDetail object: loading writes the fetched list there, and the list, the
 * click handlers and removal all read it back. GetAndLoadLocationCertificationList fetches on a
 * background thread only while certificationResponse is null, then on the UI thread redraws
 * through ShowLocationCertificationList and resets selection. Tap and long-press drive a selection
 * mode that swaps the host toolbar for a count plus edit and remove buttons, restored once nothing
 * is selected. The page-change listener attaches the floating add button's handler only while this
 * fragment's page is current.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.App;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Runtime;
using Android.Widget;
using Android.Graphics;

using TalriTix.Core;
using TalriTix.Droid.Utilities;
using TalriTix.Droid;
using Android.Views.Animations;
using Android.Support.V4.App;
using TalriTix.Helpers;
using Android.Support.V7.Widget;
using Android.Support.V4.View;
using XamSvg;


namespace TalriTix.Droid
{
	/// <summary>
	/// Implements the pager listener itself so it can take over the host's shared floating action
	/// button whenever its page is selected.
	/// </summary>
	public class LocationCertificationsListFragment : Android.Support.V4.App.Fragment , ViewPager.IOnPageChangeListener
    {

        /// <summary>
        /// Static, so it can be raised without a reference to this instance. When true at resume,
        /// the cached response is dropped and the list is fetched again, and the flag is cleared so
        /// it fires only once.
        /// </summary>
        public static bool RefreshCertifications;
        public Android.Support.V4.App.Fragment self;
        LocationDetailActivity locationDetailActivity_self;
		public SwipeRefreshLayout SwipeToRefresh;
		bool connectionON;
		View rootView;
		RelativeLayout emptyView;
		TextView textViewEmptyMessage;
		TextView textViewEmptyIcon;
		MasterActivity myContext;
		/// <summary>
		/// Acts as a cache: null means the next load goes to the server, while non-null makes a
		/// load only redraw from the activity's stored list.
		/// </summary>
		public Response<List<LocationCertification>> certificationResponse;
		/// <summary>
		/// After the removal loop this holds the response that failed, or the last successful one
		/// if none failed.
		/// </summary>
		Response removeCertificationsResponse;
        /// <summary>
        /// Rendered at 30 by 30 in OnCreateView and placed on the floating button in
        /// OnPageSelected.
        /// </summary>
        Bitmap svgImgAdd;

        RecyclerView recyclerViewCertifications;
        LinearLayoutManager linearLayoutManager;
        public GetLocationCertificationsAdapter locationCertificationsAdapter;

        public override void OnResume()
        {
            base.OnResume();
            if(RefreshCertifications)
            {
                certificationResponse = null;
                RefreshCertifications = false;
                GetAndLoadLocationCertificationList();
            }
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			
			// The host is cast both to MasterActivity and to LocationDetailActivity, so it must be
			// both, or the cast throws.
			myContext = (MasterActivity)this.Activity;
			locationDetailActivity_self = (LocationDetailActivity)this.Activity;
			self = this;

			rootView = inflater.Inflate(Resource.Layout.Location_Contact_With_RecyclerView, container, false);
            
			recyclerViewCertifications = rootView.FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.recyclerViewLocationsContacts);
			linearLayoutManager = new LinearLayoutManager(Activity);
			recyclerViewCertifications.SetLayoutManager(linearLayoutManager);
			recyclerViewCertifications.AddItemDecoration(new VerticalSpaceItemDecoration(10));
            emptyView = rootView.FindViewById<RelativeLayout>(Resource.Id.emptyView);
            textViewEmptyMessage = rootView.FindViewById<TextView>(Resource.Id.viewEmptyMessage);
            textViewEmptyIcon = rootView.FindViewById<TextView>(Resource.Id.viewEmptyIcon);

            SwipeToRefresh = (SwipeRefreshLayout)rootView.FindViewById(Resource.Id.swipeToRefreshLocationContacts);
			int[] colors = new int[] { Resources.GetColor(Resource.Color.AppBlue), Resources.GetColor(Resource.Color.AppBlue) };
			SwipeToRefresh.SetColorSchemeColors(colors);
			SwipeToRefresh.Refresh += SwipeToRefreshLocationsContact_Refresh;

			// The manager key uses ?., so a location without a manager passes null to the
			// permission check.
			if (User.Instance.CanManageLocationCertification(((LocationDetailActivity)myContext).myCompanyAndLocationDetail.locationInformation.UserLocationManager?.UserKey))
            {
				((LocationDetailActivity)myContext).fabInMaster.Visibility = ViewStates.Visible;
			}
     
			// Draws whatever certifications the activity already holds, before any fetch
			// completes.
			ShowLocationCertificationList();
			// Removing before adding keeps the listener registered once even when the view is
			// created again.
			this.locationDetailActivity_self.viewPager.RemoveOnPageChangeListener(this);
			this.locationDetailActivity_self.viewPager.AddOnPageChangeListener(this);
            svgImgAdd = SvgFactory.GetBitmap(Resources, Resource.Drawable.Logos_Tools_Icon_Add, 30, 30);
			textViewEmptyMessage.Text = CompanyDetailString.AlertNoCertification;
			StylesManager.Instance.Set02_Body1(textViewEmptyMessage);
			textViewEmptyIcon.Text = "1";
			StylesManager.Instance.SetAppGrayIcon_Headline(textViewEmptyIcon);
            // If certificationResponse survived from an earlier view, this only redraws the cached
            // list instead of fetching.
            GetAndLoadLocationCertificationList();
			return rootView;
		}

		/// <summary>
		/// Clearing the cache makes the pull-to-refresh gesture always go back to the server.
		/// </summary>
		public void SwipeToRefreshLocationsContact_Refresh(object sender, EventArgs e)
		{
            certificationResponse = null;
			GetAndLoadLocationCertificationList();
		}

		internal void GetAndLoadLocationCertificationList()
        {
			Android.App.ProgressDialog dialog;

			// When there is no network, nothing else runs, so the list keeps its current content.
			if (UtilitiesHelper.CheckForNetwork(myContext)) {
				
				dialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);

				// The fetch runs off the UI thread; its result is copied into the activity's
				// shared detail object, which every other method reads instead of the response.
				var t = new Thread(() => {
					if (certificationResponse == null)
                    {
                        certificationResponse = CertificationDA.GetLocationCertifications(((LocationDetailActivity)myContext).myCompanyAndLocationDetail.locationInformation.locationKey);
                        ((LocationDetailActivity)myContext).myCompanyAndLocationDetail.LocationCertifications = certificationResponse.ResponseObject;
                    }
					
					// Views may only be touched on the UI thread. DeselectAllCertifications clears
					// each Selected flag, redraws the list again and resets the toolbar.
					myContext.RunOnUiThread(() => {
						ShowLocationCertificationList();
						DeselectAllCertifications();
						SwipeToRefresh.Refreshing = false;
						dialog.Hide();
						dialog.Dismiss();
					});
				});

				t.Start();
			}
		}

		/// <summary>
		/// Builds a fresh adapter on every call, so any selection held by the previous adapter is
		/// dropped. With zero certifications the empty message shows and the adapter is removed.
		/// </summary>
		void ShowLocationCertificationList()
        {
            if (((LocationDetailActivity)myContext).myCompanyAndLocationDetail.LocationCertifications.Count > 0 )
            {
                emptyView.Visibility = ViewStates.Gone;

                locationCertificationsAdapter = new GetLocationCertificationsAdapter(myContext, ((LocationDetailActivity)myContext).myCompanyAndLocationDetail.LocationCertifications, ((LocationDetailActivity)myContext).myCompanyAndLocationDetail.locationInformation);
				recyclerViewCertifications.SetAdapter(locationCertificationsAdapter);
                if (User.Instance.CanManageLocationCertification(((LocationDetailActivity)myContext).myCompanyAndLocationDetail.locationInformation.UserLocationManager?.UserKey)) {

					((LocationDetailActivity)myContext).fabInMaster.Visibility = ViewStates.Visible;

					// Click handlers are attached only for users who can manage certifications, so
					// other users get a list that does not react to taps.
					locationCertificationsAdapter.ItemClick -= HandleRowClick;
					locationCertificationsAdapter.ItemClick += HandleRowClick;

					locationCertificationsAdapter.ItemLongClick -= HandleRowLongClick;
					locationCertificationsAdapter.ItemLongClick += HandleRowLongClick;
				}
                SwipeToRefresh.Refreshing = false;
            }
            else
            {
                emptyView.Visibility = ViewStates.Visible;
                recyclerViewCertifications.SetAdapter(null);
                textViewEmptyMessage.Text = CompanyDetailString.AlertNoCertification;
            }
		}
          
        // HANDLE ROW LONG CLICK OPTION
        public void HandleRowLongClick(object sender, int position)
        {
            // A long-press only starts selection mode; once something is selected, further
            // long-presses are ignored and taps toggle rows.
            if (this.locationCertificationsAdapter.GetSelectedItems().Count == 0)
            {
                SelectCertification(position);
            }
        }

        // HANDLE ROW CLICK OPTION
        public void HandleRowClick(object sender, int position)
        {
            // With rows selected a tap toggles the row: if A and B are selected, tapping A leaves
            // one and tapping C makes three. With nothing selected a tap opens the editor.
            LocationCertification locationCertification = this.locationCertificationsAdapter.GetItem(position);
            var selectedRows = this.locationCertificationsAdapter.GetSelectedItems();
            if(selectedRows.Count > 0)
            {
                if(selectedRows.Contains(locationCertification))
                {
                    DeselectCertification(position);
                    
                }
                else
                {
                    SelectCertification(position);
                }
            }
            else
            {
                // Indexing the shared list by position works because the adapter was built from
                // that same list.
                LocationCertification selectedLocationCertification = ((LocationDetailActivity)myContext).myCompanyAndLocationDetail.LocationCertifications[position];

                // Selection is cleared before leaving, so the normal toolbar shows on return.
                DeselectAllCertifications();

                CertificationEditActivity.SetAndStartActivity(myContext, selectedLocationCertification, ((LocationDetailActivity)myContext).myCompanyAndLocationDetail.locationInformation.locationKey, CertificationEditActions.Edit.ToString());
            }
        }
          
		/// <summary>
		/// Marks the row in both the view and the adapter, then rebuilds the toolbar from scratch:
		/// one selected row gets edit and remove buttons, more than one gets only remove. The
		/// search item is hidden while selecting.
		/// </summary>
		void SelectCertification(int position)
        {
            if (locationDetailActivity_self.searchItem != null)
            {
                locationDetailActivity_self.searchItem.SetVisible(false);
            }


            // The position comes from a click on this row, so its view is currently laid out.
            linearLayoutManager.FindViewByPosition(position).Selected = true;

			this.locationCertificationsAdapter.SetItemState(position, true);

			var selectedRows = this.locationCertificationsAdapter.GetSelectedItems();

			myContext.ClearLeftAndRightButtons();
            myContext.RemoveTitle();
			if (selectedRows.Count == 1) {
                if (User.Instance.CanManageLocationCertification(((LocationDetailActivity)myContext).myCompanyAndLocationDetail.locationInformation.UserLocationManager?.UserKey))
                {
                    myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\ue03a"), HandleEditCertificationButtonClick, myContext));
                    myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\ue036"), HandleRemoveCertificationsButtonClick, myContext));
                }
			} else {
                if (User.Instance.CanManageLocationCertification(((LocationDetailActivity)myContext).myCompanyAndLocationDetail.locationInformation.UserLocationManager?.UserKey)) {
					myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\ue036"), HandleRemoveCertificationsButtonClick, myContext));
				}
			}

			// Both left buttons, the back glyph and the count label, call OnBackPressed.
			myContext.LeftButtons.Add(new NavigationBarButton(Convert.ToChar("I"), (object sender, EventArgs args) => {
                myContext.OnBackPressed();
            }, myContext));
            // The label joins the count and the selected caption with three spaces, for example "2
            // " followed by the caption.
            myContext.LeftButtons.Add(new NavigationBarButton(selectedRows.Count + "   " + CompanyDetailString.LabelToolbarSelected, (object sender, EventArgs e) => {
                myContext.OnBackPressed();
            }, myContext));

			// Elevation exists only from API 21; selected rows rise to 5 and drop back to 2 on
			// deselect.
			if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
				linearLayoutManager.FindViewByPosition(position).Elevation = 5;
			}
		}

		/// <summary>
		/// Mirrors SelectCertification. When the count reaches zero it restores the normal toolbar
		/// with the back button, the location name and the title icon; otherwise it rebuilds the
		/// selection toolbar, so going from two rows to one brings the edit button back.
		/// </summary>
		void DeselectCertification(int position)
        {
                
            linearLayoutManager.FindViewByPosition(position).Selected = false;

			locationCertificationsAdapter.SetItemState(position, false);

			var selectedRows = locationCertificationsAdapter.GetSelectedItems();

			if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {

				linearLayoutManager.FindViewByPosition(position).Elevation = 2;
			}
			if (selectedRows.Count == 0)
            {
                myContext.ClearLeftAndRightButtons();
				myContext.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, myContext));
				myContext.RemoveTitle();
				myContext.ZALLENEXTitle = ((LocationDetailActivity)myContext).companyLocationName;
				myContext.TitleIcon = "p";
			} else {
                myContext.ClearLeftAndRightButtons();
                myContext.RemoveTitle();
				myContext.LeftButtons.Add(new NavigationBarButton(Convert.ToChar("I"), (object sender, EventArgs args) => {
                    myContext.OnBackPressed();
                }, myContext));
                // In this path the count label's click handler does nothing.
                myContext.LeftButtons.Add(new NavigationBarButton(selectedRows.Count + "   " + CompanyDetailString.LabelToolbarSelected, (object sender, EventArgs e) => {
                }, myContext));

                if (selectedRows.Count == 1 && User.Instance.CanManageLocationCertification(((LocationDetailActivity)myContext).myCompanyAndLocationDetail.locationInformation.UserLocationManager?.UserKey)) {
					myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\ue03a"), HandleEditCertificationButtonClick, myContext));
				}

				if (User.Instance.CanManageLocationCertification(((LocationDetailActivity)myContext).myCompanyAndLocationDetail.locationInformation.UserLocationManager?.UserKey)) {
                    myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\ue036"), HandleRemoveCertificationsButtonClick, myContext));
				}
			}
		}


		/// <summary>
		/// Clears the flag on every model, redraws through a new adapter and resets the toolbar to
		/// its normal state.
		/// </summary>
		internal void DeselectAllCertifications()
		{
			foreach (LocationCertification localLocationCertification in ((LocationDetailActivity)myContext).myCompanyAndLocationDetail.LocationCertifications)
			{
				localLocationCertification.Selected = false;
			}

			ShowLocationCertificationList();

            myContext.ClearLeftAndRightButtons();
			myContext.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, myContext));
			myContext.ZALLENEXTitle = ((LocationDetailActivity)myContext).companyLocationName;
			myContext.TitleIcon = "p";
        }

		/// <summary>
		/// Attached to the floating button in OnPageSelected; it opens the editor with a new blank
		/// certification in Add mode.
		/// </summary>
		void HandleButtonAddCertificationsClick(object s, EventArgs e)
		{
            LocationCertification certificationAux = new LocationCertification();
            CertificationEditActivity.SetAndStartActivity(myContext, certificationAux, ((LocationDetailActivity)myContext).myCompanyAndLocationDetail.locationInformation.locationKey, CertificationEditActions.Add.ToString());
		}

		public void HandleEditCertificationButtonClick(object sender, EventArgs e)
		{
			// The edit button is only added while exactly one row is selected, so index 0 is that
			// row.
			var selectedCertification = this.locationCertificationsAdapter.GetSelectedItems()[0];

            CertificationEditActivity.SetAndStartActivity(myContext, selectedCertification, ((LocationDetailActivity)myContext).myCompanyAndLocationDetail.locationInformation.locationKey, CertificationEditActions.Edit.ToString());
        }

  		/// <summary>
  		/// Asks for confirmation first; OK runs the removal and Cancel disposes the builder.
  		/// </summary>
  		public void HandleRemoveCertificationsButtonClick(object sender, EventArgs e)
		{
			Android.App.AlertDialog.Builder alertDialogDeleteCertifications = CustomDialog.ShowAlertDialog(myContext, CompanyDetailString.LabelAlertDeleteCertification, GeneralString.LabelAlert);

            alertDialogDeleteCertifications.SetPositiveButton(GeneralString.LabelOk, (senderAlert, args) =>
			{
				ExecuteRemoveCertifications();
			});

            alertDialogDeleteCertifications.SetNegativeButton(GeneralString.LabelCancel, (senderAlert, args) =>
			{
				alertDialogDeleteCertifications.Dispose();
			});

			alertDialogDeleteCertifications.Show();
		}

		void ExecuteRemoveCertifications()
		{
            // Deletions are applied to a copy, and the shared list is replaced only on the UI
            // thread once the loop ends.
            List<LocationCertification> realLocationCertifications = ((LocationDetailActivity)myContext).myCompanyAndLocationDetail.LocationCertifications;


			List<LocationCertification> auxLocationCertifications = new List<LocationCertification>(realLocationCertifications);

			connectionON = UtilitiesHelper.CheckForNetwork(myContext);

			// When offline, nothing is deleted and no message is shown.
			if (connectionON) {
				
				var progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);

				new Thread(() => {
					
					// The selection is read from the adapter on the background thread.
					List<LocationCertification> selectedLocationCertifications = locationCertificationsAdapter.GetSelectedItems();

					int selectedLocationCertificationsCount = selectedLocationCertifications.Count;

					// Deletes one item per request and stops at the first failure. With three
					// selected and the second failing, only the first leaves the copy, and the
					// error toast is shown.
					for (int index = 0; index < selectedLocationCertificationsCount; index++) {
                        removeCertificationsResponse = CertificationDA.DeleteLocationCertification(selectedLocationCertifications[index].LocationCertificationKey, ((LocationDetailActivity)myContext).myCompanyAndLocationDetail.locationInformation.locationKey);
                        if (removeCertificationsResponse.Status != StatusCode.Successful)
                        {
							break;
                        } else
                        {
							auxLocationCertifications.Remove(selectedLocationCertifications[index]);
						}
					}


					// The copy is stored whether or not a delete failed, so items already deleted
					// disappear from the list either way.
					myContext.RunOnUiThread(() => {

						((LocationDetailActivity)myContext).myCompanyAndLocationDetail.LocationCertifications = auxLocationCertifications;
						if (removeCertificationsResponse.Status == StatusCode.Successful)
						{
							progressDialog.Hide();
							Toast.MakeText(myContext, ContactListString.LabelActionSuccessful, ToastLength.Long).Show();
							ShowLocationCertificationList();
						}
						else
						{
							progressDialog.Hide();
							Toast.MakeText(myContext, ContactListString.LabelActionError, ToastLength.Long).Show();
						}

						// Runs in both branches, clearing selection and redrawing the list, which
						// also covers the failure path that skipped the redraw.
						DeselectAllCertifications();

					});

				}).Start();
            }
		}

        #region ViewPager.OnPageChangeListener implementation

        /// <summary>
        /// Left empty; only page selection matters to this fragment.
        /// </summary>
        public void OnPageScrollStateChanged(int state)
        {
            
        }

        /// <summary>
        /// Left empty for the same reason.
        /// </summary>
        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        /// <summary>
        /// For public locations the floating button is hidden. Otherwise the fragment type at the
        /// pager's current item is checked: on this page the add handler is attached (removed first
        /// to avoid doubling) and the button shows the add bitmap; on any other page the handler is
        /// detached.
        /// </summary>
        public void OnPageSelected(int position)
        {

            if (!locationDetailActivity_self.myCompanyAndLocationDetail.LocationInformation.isPublic)
            {
                // CON FRAGMENTS
                if (locationDetailActivity_self.companiesViewPagerAdapter.GetFragment(locationDetailActivity_self.viewPager.CurrentItem) == typeof(LocationCertificationsListFragment))
                {

                    locationDetailActivity_self.fabInMaster.Click -= this.HandleButtonAddCertificationsClick;
                    locationDetailActivity_self.fabInMaster.Click += this.HandleButtonAddCertificationsClick;
                    locationDetailActivity_self.fabInMaster.SetImageBitmap(svgImgAdd);
                    locationDetailActivity_self.fabInMaster.Show();

                }
                else
                {
                    locationDetailActivity_self.fabInMaster.Click -= this.HandleButtonAddCertificationsClick;
                }
            }
            else
            {
                locationDetailActivity_self.fabInMaster.Hide();
            }
            // FIN CON FRAGMENTS
        }

        #endregion
	}
}
