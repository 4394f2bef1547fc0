/*
 * Shows the codes attached to one company location as a selectable list inside
 * LocationDetailActivity. Users can add codes through a searchable multi-choice dialog or delete
 * the ones they select. The activity's myCompanyAndLocationDetail.Codes is the shared cache:
 * Populate, DoFilter and DeselectAllCodes rebuild the list adapter from it, while
 * GetCodesByLocationID, ConfirmAddCodeList and ExecuteDeleteCodes replace or trim it after a
 * server call. Every network call runs on a new thread and hands its result back through
 * RunOnUiThread. Selection mode is read from the activity's toolbar buttons, and for non-public
 * locations the floating add button is bound to this fragment only while its page is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using TalriTix.Core;


namespace TalriTix.Droid
{
    /// <summary>
    /// Also listens to the activity's view pager, so it can take or release the shared floating
    /// action button as the user moves between tabs.
    /// </summary>
    public class CompanyLocationCodesListFragment : MasterFragment_ListAndSearchWithFab, Android.Support.V4.View.ViewPager.IOnPageChangeListener
    {
		/// <summary>
		/// Cast once in OnCreateView and used for all cache, toolbar and button access, so hosting
		/// this fragment in any other activity makes the cast throw.
		/// </summary>
		private LocationDetailActivity locationDetailActivity_self;
		
		private string companyId;
		private string locationId;
		/// <summary>
		/// Passed to User.Instance.CanManageLocationCodes to decide whether the delete button
		/// appears in selection mode.
		/// </summary>
		private string userLocationManagerKey;
		/// <summary>
		/// Table from CodeDA.GetCompanyCodesIndexedTable; it is rebuilt, not edited, every time the
		/// list adapter is replaced.
		/// </summary>
		private Dictionary<string, List<Code>> codeDictionary;
		private Response<List<Code>, Code> codesByLocationIdResponse;
		private Response<List<Code>, Code> codesToAddResponse;
		/// <summary>
		/// Codes from the last successful add-dialog fetch; the dialog filter searches it, and row
		/// clicks index into it when no filter result exists.
		/// </summary>
		private List<Code> allCodesToAddList;
		private BaseAdapter codesToAddAdapter;
		/// <summary>
		/// Codes ticked in the add dialog are stored by key rather than by position, so ticks
		/// survive filtering and reopening; the set is emptied once an add request comes back.
		/// </summary>
		private List<string> codeListSelectedKeys;
		/// <summary>
		/// Inflated once and reused by every add dialog, so ShowDialogWithCodesList has to detach
		/// it from the previous dialog first.
		/// </summary>
		private View viewCustomDialogComplete;
		private Android.App.AlertDialog.Builder dialog_Builder;
		private TextView dialog_titleView;
		private ListView dialog_listViewItems;
		private LinearLayout dialog_linearLayoutButtons;
		private Button dialog_button1;
		private SearchView dialog_searchField;
		private Response<List<Code>> postCodeResponse;
		private RelativeLayout dialog_emptyView;
		private TextView dialog_textViewEmptyMessage;
		private TextView dialog_textViewEmptyIcon;
		private Response deleteCompanyCodeResponse;
		/// <summary>
		/// Latest dialog filter result; it is set to null each time the dialog opens, which makes
		/// row clicks map positions onto allCodesToAddList.
		/// </summary>
		public List<Code> codeFilterList;
		/// <summary>
		/// Replaced rather than updated whenever the list is redrawn, so the click handlers are
		/// attached again to each new instance.
		/// </summary>
		public CompanyCodesByIdAdapter companyCodesAdapter;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{	
			// rootView and the inherited list, search and swipe views used below come from the
			// base class, so this call has to run first.
			base.OnCreateView(inflater, container, savedInstanceState);

			linearLayoutSearch.Visibility = ViewStates.Gone;
			locationDetailActivity_self = (LocationDetailActivity)Activity;

			companyId = Arguments.GetString("keyCompanyId");
			locationId = Arguments.GetString("keyCompanyLocationId");
			userLocationManagerKey = Arguments.GetString("keyCompanyLocationUserLocationManagerKey");

			svgImgAdd = XamSvg.SvgFactory.GetBitmap(Resources, Resource.Drawable.icon_person_add, 30, 30);

			// Inflated without a parent so it can be handed to a new AlertDialog each time the add
			// dialog opens.
			viewCustomDialogComplete = myInflater.Inflate(Resource.Layout.CustomGeneralListView, null, false);
			dialog_Builder = new AlertDialog.Builder(locationDetailActivity_self);
			dialog_titleView = viewCustomDialogComplete.FindViewById<TextView>(Resource.Id.title_view);
			dialog_listViewItems = viewCustomDialogComplete.FindViewById<ListView>(Resource.Id.list_view_items);
			dialog_linearLayoutButtons = viewCustomDialogComplete.FindViewById<LinearLayout>(Resource.Id.linear_layout_cancel_or_delete);
			dialog_button1 = viewCustomDialogComplete.FindViewById<Button>(Resource.Id.custom_button_1);
			StylesManager.Instance.Set01_Subheadline(dialog_titleView);
			StylesManager.Instance.SetOrangeButton(dialog_button1);

			LinearLayout dialog_toolbarSearch = viewCustomDialogComplete.FindViewById<LinearLayout>(Resource.Id.included_toolbar_search);

			dialog_searchField = viewCustomDialogComplete.FindViewById<SearchView>(Resource.Id.editText_searchToolbar);
			dialog_searchField.SetIconifiedByDefault(false);
			UtilitiesHelper.CustomizeSearch_ForWhiteBackground(dialog_toolbarSearch, Activity, dialog_searchField);

			dialog_linearLayoutButtons.Visibility = ViewStates.Visible;
			dialog_button1.Text = GeneralString.LabelAdd;
			// Add stays disabled until a code is ticked; SetItemsSelectedInSpinner and the
			// dialog's item click handler keep it in step with codeListSelectedKeys.
			dialog_button1.Enabled = false;


			dialog_emptyView = viewCustomDialogComplete.FindViewById<RelativeLayout>(Resource.Id.empty_view);
			dialog_emptyView.SetBackgroundColor(Android.Graphics.Color.White);
			dialog_textViewEmptyMessage = viewCustomDialogComplete.FindViewById<TextView>(Resource.Id.text_view_empty_message);
			dialog_textViewEmptyIcon = viewCustomDialogComplete.FindViewById<TextView>(Resource.Id.text_view_empty_icon);

			// Typing and submitting both refilter the dialog rows with the lowercased text.
			dialog_searchField.QueryTextChange += (object sender, SearchView.QueryTextChangeEventArgs e) => {
				string text = e.NewText.ToLower();
				DoFilterInDialog(text);
			};

			dialog_searchField.QueryTextSubmit += (object sender, SearchView.QueryTextSubmitEventArgs e) => {
				string text = e.Query.ToLower();
				DoFilterInDialog(text);
				// Handled is left false so the SearchView keeps its default submit handling.
				e.Handled = false;
			};

			// These start empty so the dialog filter and click handler have lists before the first
			// fetch finishes.
			allCodesToAddList = new List<Code>();
			codeListSelectedKeys = new List<string>();

			// Removing first keeps a recreated view from registering this fragment twice, which
			// would run OnPageSelected twice per page change.
			locationDetailActivity_self.viewPager.RemoveOnPageChangeListener(this);
			locationDetailActivity_self.viewPager.AddOnPageChangeListener(this);

			dialog_textViewEmptyMessage.Text = GeneralString.LabelFeedbackEmptySearch;
			StylesManager.Instance.Set02_Body1(dialog_textViewEmptyMessage);
			dialog_textViewEmptyIcon.Text = "1";
			StylesManager.Instance.SetAppGrayIcon_Headline(dialog_textViewEmptyIcon);
			return rootView;
		}

		/// <summary>
		/// A pull-to-refresh reloads from the server; any other call redraws from the cached codes.
		/// Either way DeselectAllCodes then runs at once and redraws from the cache as it stands,
		/// so during a refresh the server result replaces that list when it arrives.
		/// </summary>
		public override void Populate()
		{	
			if (swipeToRefreshLayout.Refreshing) 
			{
				GetCodesByLocationID();
			}
			else
			{
				if (locationDetailActivity_self.myCompanyAndLocationDetail.Codes.Count > 0)
				{
					emptyView.Visibility = ViewStates.Gone;
					codeDictionary = CodeDA.GetCompanyCodesIndexedTable(locationDetailActivity_self.myCompanyAndLocationDetail.Codes, string.Empty);
					companyCodesAdapter = new CompanyCodesByIdAdapter(locationDetailActivity_self, codeDictionary);
					recyclerView.SetAdapter(companyCodesAdapter);
					fastScroller.SetRecyclerView(recyclerView);

					// The -= before += leaves exactly one subscription of each handler on the
					// adapter.
					companyCodesAdapter.ItemClick -= HandleCodeRowClick;
					companyCodesAdapter.ItemClick += HandleCodeRowClick;

					companyCodesAdapter.ItemLongClick -= HandleCodeRowLongClick;
					companyCodesAdapter.ItemLongClick += HandleCodeRowLongClick;

				}
				else
				{
					emptyView.Visibility = ViewStates.Visible;
					textViewEmptyMessage.Text = CompanyDetailString.LabelEmptyCodes;
				}
			}

			// Collapsing the action view closes any open toolbar search.
			if (locationDetailActivity_self.searchItem != null) {
				locationDetailActivity_self.searchItem.CollapseActionView ();
			}

			DeselectAllCodes();
		}

		/// <summary>
		/// Case-insensitive substring match on each cached code's name: for example "AB" keeps a
		/// code named "Lab pass", because both sides are lowercased. With no match the empty view
		/// is shown over the previous adapter, which is not replaced.
		/// </summary>
		public void DoFilter(string text)
		{
			// This local list hides the public codeFilterList field, so the dialog's filter state
			// is not touched here. text is lowercased inside the predicate, so the table below
			// gets the lowercased form.
			List<Code> codeFilterList = locationDetailActivity_self.myCompanyAndLocationDetail.Codes.FindAll(delegate(Code companyCode) {
				string name = companyCode.GetCodeName().ToLower();
				text = text.ToLower();
				return name.Contains(text);
			});

			if (codeFilterList.Count == 0) 
			{
				emptyView.Visibility = ViewStates.Visible;
			}
			else 
			{
				emptyView.Visibility = ViewStates.Gone;
				codeDictionary = CodeDA.GetCompanyCodesIndexedTable(codeFilterList, text);
				companyCodesAdapter = new CompanyCodesByIdAdapter(locationDetailActivity_self, codeDictionary);
				recyclerView.SetAdapter(companyCodesAdapter);
				fastScroller.SetRecyclerView(recyclerView);

				companyCodesAdapter.ItemClick += HandleCodeRowClick;
				companyCodesAdapter.ItemLongClick += HandleCodeRowLongClick;
			}
		}


		/// <summary>
		/// Reloads the location's codes using the location key from the cached detail rather than
		/// the fragment argument. Without a network connection nothing is requested.
		/// </summary>
		private void GetCodesByLocationID()
		{

			
			connectionON = UtilitiesHelper.CheckForNetwork(locationDetailActivity_self);

			if (connectionON) 
			{
				ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(locationDetailActivity_self, GeneralString.LabelPleaseWait);
				// Taps outside the progress dialog cannot close it while the request runs.
				progressDialog.SetCanceledOnTouchOutside(false);
				var t = new Thread(() =>
				{
					codesByLocationIdResponse = CodeDA.GetCodes(null, locationDetailActivity_self.myCompanyAndLocationDetail.LocationInformation.locationKey, Response.GetSetOptions.Nothing);
					// Views may only be changed on the main thread, so the response is handled
					// inside RunOnUiThread.
					locationDetailActivity_self.RunOnUiThread(() =>
					{
						if (codesByLocationIdResponse.Status == StatusCode.Successful)
						{
							// Success replaces the shared cache, so later Populate and
							// DeselectAllCodes calls draw these codes.
							locationDetailActivity_self.myCompanyAndLocationDetail.Codes = codesByLocationIdResponse.ResponseObject;
							emptyView.Visibility = ViewStates.Gone;

							codeDictionary = CodeDA.GetCompanyCodesIndexedTable(codesByLocationIdResponse.ResponseObject, string.Empty);
							companyCodesAdapter = new CompanyCodesByIdAdapter(locationDetailActivity_self, codeDictionary);

							recyclerView.SetAdapter(companyCodesAdapter);
							fastScroller.SetRecyclerView(recyclerView);

							companyCodesAdapter.ItemClick -= HandleCodeRowClick;
							companyCodesAdapter.ItemClick += HandleCodeRowClick;

							companyCodesAdapter.ItemLongClick -= HandleCodeRowLongClick;
							companyCodesAdapter.ItemLongClick += HandleCodeRowLongClick;
						}
						else
						{
							switch (codesByLocationIdResponse.Status)
							{
								// An empty response only shows the empty view; the previous cache
								// and adapter are left in place.
								case StatusCode.EmptyResponseException:
									emptyView.Visibility = ViewStates.Visible;
									break;
								// A passport key failure sends the user back to the login screen.
								case StatusCode.PassportKeyError:
									Toast.MakeText(locationDetailActivity_self, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
									LoginActivity.GoToLogin(locationDetailActivity_self);
									break;
								case StatusCode.AuthorizationError:
									Toast.MakeText(locationDetailActivity_self, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
									break;
								case StatusCode.ClientError:
									Toast.MakeText(locationDetailActivity_self, GeneralString.LabelClientError, ToastLength.Long).Show();
									break;
								// For other statuses the server's message is shown when one came
								// back; otherwise the status name is shown followed by the generic
								// error label.
								default:
									if(codesByLocationIdResponse.ErrorResponseObject != null)
									{
										Toast.MakeText(locationDetailActivity_self, codesByLocationIdResponse.ErrorResponseObject.message, ToastLength.Long).Show();
									}
									else
									{
										Toast.MakeText(locationDetailActivity_self, codesByLocationIdResponse.Status + GeneralString.LabelError, ToastLength.Long).Show();
									}
									break;
							}
						}

						// This runs on every outcome, so the refresh spinner and progress dialog
						// close once any response arrives.
						swipeToRefreshLayout.Refreshing = false;
						progressDialog.Hide();
						progressDialog.Dismiss();
					}
					);

				});
				t.Start();
			}
		}



		//Listview codes
		void PopulateAndShowCodeSpinner(object sender, EventArgs e)
		{
			// Fetches with the Complement option for the locationId argument and then opens the
			// dialog whatever the status. After a failed fetch the dialog therefore shows the list
			// and adapter left from the previous successful one. Without a network connection
			// nothing happens.
			bool connectionON = UtilitiesHelper.CheckForNetwork(locationDetailActivity_self);
			if (connectionON)
			{

				ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(locationDetailActivity_self, GeneralString.LabelPleaseWait);

				new Thread(() =>
				{
					codesToAddResponse = CodeDA.GetCodes(null, locationId, Response.GetSetOptions.Complement);

					locationDetailActivity_self.RunOnUiThread(() =>
					{
						HandleCodeResponse();
						ShowDialogWithCodesList();
						progressDialog.Hide();
					});
				}).Start();
			}
		}


		/// <summary>
		/// Only success replaces allCodesToAddList and codesToAddAdapter; every other status keeps
		/// the previous ones, and ShowDialogWithCodesList then displays those.
		/// </summary>
		private void HandleCodeResponse()
		{	
			switch (codesToAddResponse.Status) {
			case StatusCode.Successful:
				allCodesToAddList = codesToAddResponse.ResponseObject;
				codesToAddAdapter = new GetCodesListAdapter(locationDetailActivity_self, allCodesToAddList);
				
				break;
			// An empty result shows the dialog's own empty view with a no-codes message.
			case StatusCode.EmptyResponseException:
				dialog_emptyView.Visibility = ViewStates.Visible;
				dialog_textViewEmptyMessage.Text = CompanyDetailString.LabelThereAreNoCodesToShow;
				break;
			case StatusCode.ClientError:
				Toast.MakeText(locationDetailActivity_self, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
				break;
			case StatusCode.PassportKeyError:
				Toast.MakeText(locationDetailActivity_self, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
				LoginActivity.GoToLogin(locationDetailActivity_self);
				break;
			default:
				if(codesToAddResponse.ErrorResponseObject!=null)
				{
					Toast.MakeText(locationDetailActivity_self, codesToAddResponse.ErrorResponseObject.message, ToastLength.Long).Show();
				}
				else
				{
					Toast.MakeText(locationDetailActivity_self, codesToAddResponse.Status + GeneralString.LabelError, ToastLength.Long).Show();
				}
				break;
			}
		}


		/// <summary>
		/// A new builder is made each time, but the content view is the same instance. It is
		/// removed from the parent left by the previous dialog because Android refuses to add a
		/// view that already has a parent.
		/// </summary>
		private void ShowDialogWithCodesList()
		{
			dialog_Builder = new AlertDialog.Builder(locationDetailActivity_self);
			var parent = (ViewGroup) viewCustomDialogComplete.Parent;
			if(parent != null)
			{
				parent.RemoveView(viewCustomDialogComplete);
			}
			dialog_Builder.SetView(viewCustomDialogComplete);
			dialog_Builder.SetCancelable(true);
			dialog_titleView.Text = CompanyDetailString.LabelSelectCodes;

			dialog_listViewItems.ChoiceMode = Android.Widget.ChoiceMode.Multiple;
			// The query is cleared without submitting, and codeFilterList is reset so that row
			// clicks fall back to allCodesToAddList.
			dialog_searchField.SetQuery(string.Empty, false);
			codeFilterList = null;
			dialog_listViewItems.Adapter = codesToAddAdapter;


			// Ticks kept from an earlier visit, for example when the dialog was cancelled, are put
			// back on the new rows.
			if (codeListSelectedKeys.Count > 0) 
			{
				dialog_button1.Enabled = true;
				SetItemsSelectedInSpinner();
			}
			else
			{
				dialog_button1.Enabled = false;
			}
			var dialogWithListView = dialog_Builder.Show();
			// AdjustResize lets the dialog shrink when the keyboard opens for the search field.
			dialogWithListView.Window.SetSoftInputMode(SoftInput.AdjustResize);
			dialog_listViewItems.ItemClick -= HandlerCodeListViewItemDialog;
			dialog_listViewItems.ItemClick += HandlerCodeListViewItemDialog;
			// Each showing adds another handler that captures its own dialog. The IsShowing check
			// stops handlers of dismissed dialogs from posting again when the button is pressed.
			dialog_button1.Click += (a, b) =>
			{
				if (dialogWithListView.IsShowing)
				{
					ConfirmAddCodeList();
					dialogWithListView.Dismiss();
				}
			};
		}

		/// <summary>
		/// Filters the last fetched codes by case-insensitive name substring, rebuilds the dialog
		/// adapter over the matches, then puts the ticks back by key. With no match the message
		/// appears over the old rows and the adapter stays, while codeFilterList holds the empty
		/// result.
		/// </summary>
		public void DoFilterInDialog(string text)
		{
			codeFilterList = allCodesToAddList.FindAll(delegate (Code companyCode) {
				string name = companyCode.GetCodeName().ToLower();
				text = text.ToLower();
				return name.Contains(text);
			});

			if (codeFilterList.Count > 0)
			{
				dialog_emptyView.Visibility = ViewStates.Gone;
				codesToAddAdapter = new GetCodesListAdapter(locationDetailActivity_self, codeFilterList);
				dialog_listViewItems.Adapter = codesToAddAdapter;

				SetItemsSelectedInSpinner();
			}
			else
			{
				dialog_textViewEmptyMessage.Text = GeneralString.LabelFeedbackEmptySearch;
				dialog_emptyView.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Clears every row's tick, then ticks a row when the string form of the adapter's item id
		/// at that position is a stored key. For example, stored keys {"7"} with row ids 5, 7 and 9
		/// leave only the middle row ticked. The Add button follows whether any key is stored,
		/// visible or not.
		/// </summary>
		public void SetItemsSelectedInSpinner()
		{
			for (int i = 0; i < dialog_listViewItems.Count; i++)
			{
				dialog_listViewItems.SetItemChecked(i, false);

				if (codeListSelectedKeys.Count > 0)
				{
					string keyItem = codesToAddAdapter.GetItemId(i).ToString();
					if (codeListSelectedKeys.Contains(keyItem))
					{
						dialog_listViewItems.SetItemChecked(i, true);
					}
				}
			}

			if (codeListSelectedKeys.Count > 0)
			{
				dialog_button1.Enabled = true;
			}
			else
			{
				dialog_button1.Enabled = false;
			}
		}

		/// <summary>
		/// Turns the clicked position into a key through the list the current adapter was built
		/// from: the filter result when one is set, otherwise the full list. The key is then
		/// toggled in codeListSelectedKeys, while the ListView's multiple choice mode toggles the
		/// row's own tick.
		/// </summary>
		private void HandlerCodeListViewItemDialog(object sender, AdapterView.ItemClickEventArgs e) 
		{
			string key = string.Empty;
			if (dialog_searchField != null && codeFilterList != null)
			{
				if (dialog_searchField.Query != null && codeFilterList.Count > 0)
				{
					key = codeFilterList[e.Position].codeKey;
				}
			}
			else
			{
				key = allCodesToAddList[e.Position].codeKey;
			}
			if (codeListSelectedKeys.Contains(key))
			{
				codeListSelectedKeys.Remove(key);
			}
			else
			{
				codeListSelectedKeys.Add(key);
			}

			if (codeListSelectedKeys.Count > 0)
			{
				dialog_button1.Enabled = true;
			}
			else
			{
				dialog_button1.Enabled = false;
			}
		}


		/// <summary>
		/// Code.ValidAllData returns a warning or null. A warning is shown and nothing is posted,
		/// and the ticked keys are kept.
		/// </summary>
		private void ConfirmAddCodeList()
		{	
			string warningMessage = Code.ValidAllData(codeListSelectedKeys);
			if (warningMessage != null)
			{
				CustomDialog.ShowAlertDialog(locationDetailActivity_self, warningMessage, GeneralString.LabelError).Show();
			}
			else
			{
				bool connectionON = UtilitiesHelper.CheckForNetwork(locationDetailActivity_self);
				if (connectionON)
				{	
					ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(locationDetailActivity_self, GeneralString.LabelPleaseWait);
					
					new Thread(() =>
					{
						// All ticked keys are posted in one batch for the locationId argument.
						postCodeResponse = LocationDA.PostCompanyLocationCodeBatch(locationId, codeListSelectedKeys);				
						locationDetailActivity_self.RunOnUiThread(() =>
						{
							switch (postCodeResponse.Status)
							{
							case StatusCode.Successful:
								// The returned list becomes the cache, and Populate redraws from
								// it because Refreshing was just set to false.
								locationDetailActivity_self.myCompanyAndLocationDetail.Codes = postCodeResponse.ResponseObject;
								dialog_searchField.SetQueryHint(GeneralString.LabelSearchToolbarTitle);
								codeListSelectedKeys.Clear();

								dialog_button1.Enabled = false;
								swipeToRefreshLayout.Refreshing = false;
								Populate();
								break;
							case StatusCode.ClientError:
								Toast.MakeText(locationDetailActivity_self, GeneralString.LabelClientError + ":" + postCodeResponse.Message, ToastLength.Long).Show();
								break;
							default:
								Toast.MakeText(locationDetailActivity_self, GeneralString.LabelFeedbackNetworkError+":"+postCodeResponse.Message, ToastLength.Long).Show();
								break;
							}

								// These resets run after every outcome, so the ticks are dropped
								// even when the post fails and have to be made again.
								dialog_searchField.SetQueryHint(GeneralString.LabelSearchToolbarTitle);
								codeListSelectedKeys.Clear();

								dialog_button1.Enabled = false;
								swipeToRefreshLayout.Refreshing = false;
								progressDialog.Hide();
						});
					}).Start();
				}
			}
		}


		/// <summary>
		/// A long press only enters selection mode when nothing is selected yet; after that, taps
		/// change the selection.
		/// </summary>
		public void HandleCodeRowLongClick(object sender, int position)
		{
			if (companyCodesAdapter.GetSelectedItems().Count == 0) {
				SelectCode (position);
			}
		}


		/// <summary>
		/// Taps toggle selection only in selection mode, which is read from the toolbar's left
		/// buttons. SelectCode adds two (icon and count label), while DeselectAllCodes leaves one
		/// back button, so a count above one means selection mode.
		/// </summary>
		public void HandleCodeRowClick(object sender, int position)
		{
			Code codeSelected = companyCodesAdapter.GetItem(position);
			if (locationDetailActivity_self.LeftButtons.Count > 1)
			{
				if (companyCodesAdapter.GetSelectedItems().Contains(codeSelected))
				{
					DeselectCode(position);
				}
				else
				{
					SelectCode(position);
				}
			}
		}

		/// <summary>
		/// Flags the row and the adapter state, then rebuilds the toolbar from scratch. The label
		/// shows the selected count followed by three spaces and LabelToolbarSelected, for example
		/// "2" then the label for two codes. The delete button is added only when the user may
		/// manage this location's codes.
		/// </summary>
		private void SelectCode(int position)
		{
			if (locationDetailActivity_self.searchItem != null) {
				locationDetailActivity_self.searchItem.SetVisible (false);
			}
			// The laid-out row is flagged directly so its look changes at once, alongside the
			// adapter state set next.
			linearLayoutManager.FindViewByPosition(position).Selected = true;
			companyCodesAdapter.SetItemState(position, true);
			List<Code> codeSelectedList = companyCodesAdapter.GetSelectedItems();

			locationDetailActivity_self.ClearLeftAndRightButtons(true, true);
			locationDetailActivity_self.RemoveTitle();

			locationDetailActivity_self.LeftButtons.Add(new NavigationBarButton('I',
				new EventHandler(delegate (object sender, EventArgs args)
					{
						locationDetailActivity_self.OnBackPressed();
					}), locationDetailActivity_self));


			locationDetailActivity_self.LeftButtons.Add(new NavigationBarButton(codeSelectedList.Count.ToString() + "   " + CompanyDetailString.LabelToolbarSelected,
				new EventHandler(delegate (object sender, EventArgs e)
					{
							locationDetailActivity_self.OnBackPressed();
					}), locationDetailActivity_self));
			if (User.Instance.CanManageLocationCodes(userLocationManagerKey))
			{
				locationDetailActivity_self.RightButtons.Add(new NavigationBarButton('\uE036', HandleDeleteCodes, locationDetailActivity_self));
			}
		}

		/// <summary>
		/// When the last selection is removed, the location title, icon and search item come back.
		/// Otherwise the toolbar is rebuilt with the new count, and here the count label does
		/// nothing when tapped.
		/// </summary>
		private void DeselectCode(int position)
		{
			linearLayoutManager.FindViewByPosition(position).Selected = false;
			companyCodesAdapter.SetItemState(position, false);
			List<Code> codeSelectedList = companyCodesAdapter.GetSelectedItems();

			if (codeSelectedList.Count == 0)
			{
				locationDetailActivity_self.ClearLeftAndRightButtons(true, true);
				locationDetailActivity_self.RemoveTitle();
				locationDetailActivity_self.ZALLENEXTitle = locationDetailActivity_self.companyLocationName;
				locationDetailActivity_self.TitleIcon = "p";
				locationDetailActivity_self.searchItem.SetVisible (true);
			}
			else
			{	
				locationDetailActivity_self.ClearLeftAndRightButtons(true, true);
				locationDetailActivity_self.RemoveTitle();
				
				locationDetailActivity_self.LeftButtons.Add(new NavigationBarButton('I',
					new EventHandler(delegate (object sender, EventArgs args)
					{
						locationDetailActivity_self.OnBackPressed();
					}), locationDetailActivity_self));
				
				locationDetailActivity_self.LeftButtons.Add(new NavigationBarButton(codeSelectedList.Count.ToString() + "   " + CompanyDetailString.LabelToolbarSelected,
					new EventHandler(delegate (object sender, EventArgs e)
					{
					})
					, locationDetailActivity_self));

				if (User.Instance.CanManageLocationCodes(userLocationManagerKey))
				{
					locationDetailActivity_self.RightButtons.Add(new NavigationBarButton('\uE036', HandleDeleteCodes, locationDetailActivity_self));
				}
			}

		}

		/// <summary>
		/// Clears each cached code's selected flag and replaces the adapter, which discards the old
		/// adapter's selection. It then restores the normal toolbar: search visible, location title
		/// and icon, and a single back button.
		/// </summary>
		public void DeselectAllCodes()
		{	
			foreach(Code code in locationDetailActivity_self.myCompanyAndLocationDetail.Codes)
			{
				code.selected = false;
			}

			if (locationDetailActivity_self.myCompanyAndLocationDetail.Codes.Count > 0)
			{
				emptyView.Visibility = ViewStates.Gone;
				codeDictionary = CodeDA.GetCompanyCodesIndexedTable(locationDetailActivity_self.myCompanyAndLocationDetail.Codes, string.Empty);
				companyCodesAdapter = new CompanyCodesByIdAdapter(locationDetailActivity_self, codeDictionary);
				recyclerView.SetAdapter(companyCodesAdapter);
				fastScroller.SetRecyclerView(recyclerView);

				companyCodesAdapter.ItemClick -= HandleCodeRowClick;
				companyCodesAdapter.ItemClick += HandleCodeRowClick;

				companyCodesAdapter.ItemLongClick -= HandleCodeRowLongClick;
				companyCodesAdapter.ItemLongClick += HandleCodeRowLongClick;
			}
			else
			{
				emptyView.Visibility = ViewStates.Visible;
				// With no codes the adapter is removed so no stale rows remain behind the empty
				// view.
				recyclerView.SetAdapter(null);
			}

			locationDetailActivity_self.searchItem.SetVisible (true);
			locationDetailActivity_self.ClearLeftAndRightButtons(true, true);
			locationDetailActivity_self.ZALLENEXTitle = locationDetailActivity_self.companyLocationName;
			locationDetailActivity_self.TitleIcon = "p";
			locationDetailActivity_self.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, locationDetailActivity_self));
		}


		/// <summary>
		/// Asks for confirmation; only OK starts the delete.
		/// </summary>
		public void HandleDeleteCodes(object sender, EventArgs e)
		{	
			AlertDialog.Builder alertDialogDeleteCodes = CustomDialog.ShowAlertDialog(locationDetailActivity_self, CompanyDetailString.LabelAlertDeleteCode, GeneralString.LabelAlert);

			alertDialogDeleteCodes.SetPositiveButton(GeneralString.LabelOk, (senderAlert, args) =>
			{
				ExecuteDeleteCodes();
			});
			alertDialogDeleteCodes.SetNegativeButton(GeneralString.LabelCancel, (senderAlert, args) =>
			{
				alertDialogDeleteCodes.Dispose();
			});
			alertDialogDeleteCodes.Show();
		}

		/// <summary>
		/// Collects the keys of the rows selected in the current adapter and deletes them in one
		/// batch for the cached location key. On success those same Code objects are taken out of
		/// the shared cache. On any outcome DeselectAllCodes redraws the list and leaves selection
		/// mode.
		/// </summary>
		private void ExecuteDeleteCodes()
		{
			connectionON = UtilitiesHelper.CheckForNetwork(locationDetailActivity_self);

			if (connectionON)
			{	
				progressDialog = CustomDialog.ShowProgressDialog(locationDetailActivity_self, GeneralString.LabelPleaseWait);

				new Thread(() =>
				{
					List<string> codeKeys = new List<string>();
					List<Code> selectedCodeList = companyCodesAdapter.GetSelectedItems();

					for (int i = 0; i < selectedCodeList.Count(); i++)
					{
						codeKeys.Add(selectedCodeList[i].codeKey);
					}

					deleteCompanyCodeResponse = LocationDA.DeleteCompanyLocationCodeBatch(locationDetailActivity_self.myCompanyAndLocationDetail.LocationInformation.locationKey, codeKeys);

					locationDetailActivity_self.RunOnUiThread(() =>
					{
						if (deleteCompanyCodeResponse.Status == StatusCode.Successful)
						{
							for(int i = 0;i<selectedCodeList.Count;i++)
							{
								// List.Remove drops the first element equal to each selected code,
								// so the cache loses the deleted rows before the redraw.
								locationDetailActivity_self.myCompanyAndLocationDetail.Codes.Remove(selectedCodeList[i]);
							}
							Toast.MakeText(locationDetailActivity_self, ContactListString.LabelActionSuccessful, ToastLength.Long).Show();
						}
						else
						{
							Toast.MakeText(locationDetailActivity_self, ContactListString.LabelActionError, ToastLength.Long).Show();
						}

						DeselectAllCodes();

						progressDialog.Hide();
					});
				}).Start();
			}
		}

		/// <summary>
		/// Clears any list selection first, so the toolbar is back to normal before the add
		/// dialog's fetch starts.
		/// </summary>
		void onClickFabCodes(object s, EventArgs e)
		{
			DeselectAllCodes();
			PopulateAndShowCodeSpinner(s, e);
		}


		//PAGE CHANGE LISTENER
		public void OnPageScrollStateChanged(int state) { }
		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

		/// <summary>
		/// Public locations never show the add button. Otherwise the button's click is bound to
		/// this fragment only when the pager's current item belongs to this class, and unbound on
		/// other pages so their button presses don't open the code dialog. The check uses
		/// viewPager.CurrentItem rather than the position argument.
		/// </summary>
		public void OnPageSelected(int position)
		{
			if (!((LocationDetailActivity)myMasterActivity).myCompanyAndLocationDetail.LocationInformation.isPublic)
			{
				if (locationDetailActivity_self.companiesViewPagerAdapter.GetFragment(locationDetailActivity_self.viewPager.CurrentItem) == typeof(CompanyLocationCodesListFragment))
				{
					locationDetailActivity_self.fabInMaster.Click -= onClickFabCodes;
					locationDetailActivity_self.fabInMaster.Click += onClickFabCodes;
					locationDetailActivity_self.fabInMaster.SetImageBitmap(svgImgAdd);
					locationDetailActivity_self.fabInMaster.Show();
				}
				else
				{
					locationDetailActivity_self.fabInMaster.Click -= onClickFabCodes;	
				}
			}
			else
			{
				locationDetailActivity_self.fabInMaster.Hide();
			}
		}
	}
}
