/*
 * Drives a screen that either assigns a new certification to a company location (Add) or changes
 * the agency, number and expiration of an existing one (Edit). OnCreateView reads the mode, the
 * certification JSON and the location id from the fragment arguments, binds the views, and clones
 * the certification into a working copy before Populate and LoadViews pick the mode. In Add mode
 * the user first picks from a server list, which DoFilter can narrow; picking an item swaps the
 * list for the detail form. Edits to the form rebuild the working copy, and a confirm button
 * appears only while it differs from the original. Confirming validates it, then posts or patches
 * it on a background thread and closes the activity on success.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using TalriTix.Core;
using TalriTix.Droid.Adapters.CompanyLocation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using renrorio.droid;
using Android.Support.V7.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V4.App;
using Fragment = Android.Support.V4.App.Fragment;
using TalriTix.Core.ViewModels.Global;
using TalriTix.Core.ViewModels.CompanyLocation;

namespace TalriTix.Droid
{
    /// <summary>
    /// Every field except the layout manager and fast scroller is static, so the instance created
    /// last owns the shared state. The public static members can be reached without a fragment
    /// reference, and that state outlives any single instance.
    /// </summary>
    public class CertificationEditFragment : Android.Support.V4.App.Fragment
    {
        #region Variables
        private static CertificationEditFragment self;

        static MasterActivity myContext;
        /// <summary>
        /// Holds the SystemClock.ElapsedRealtime value of the last confirm tap that was let
        /// through. It is reset to 0 in OnCreateView so a tap made on an earlier screen cannot
        /// block the first tap here.
        /// </summary>
        private static long myLastClickTime;
        private static View rootView;

        private static SwipeRefreshLayout SwipeToRefresh;

        private static RelativeLayout relativeLayoutSearch;

        private static LinearLayout linearLayoutCertificationDetail;
        private static TextView textViewCertificationNameValue, textViewCertificationTypeValue, textViewCertificationTypeTitle, textViewCertificationNameTitle;
        private static TextView textViewCertificationAgencyTitle, textViewCertificationNumberTitle, textViewExpirationDateTitle, textViewExpirationDateValue;
        private static EditText editTextCertificationAgencyValue, editTextCertificationNumberValue;

        /// <summary>
        /// certificationEditAction holds the string form of a CertificationEditActions value and is
        /// compared against Add.ToString() and Edit.ToString(). certificationInfoJson is the
        /// serialized LocationCertification passed in the arguments.
        /// </summary>
        private static string certificationEditAction, certificationInfoJson;
        /// <summary>
        /// myLocationCertification is the certification as received and is never edited.
        /// newLocationCertification is the working copy that collects form input.
        /// HandleNextOrDoneButtons compares the two with IsEqualTo.
        /// </summary>
        static LocationCertification myLocationCertification, newLocationCertification;
        private static string locationId;
        /// <summary>
        /// Written by the worker thread in GetCertificationListToAdd and read on the UI thread by
        /// HandleCertificationResponse. The hand-off happens through RunOnUiThread.
        /// </summary>
        private static Response<List<Certification>, Certification> certificationToAddResponse;
        /// <summary>
        /// The full server list that DoFilter searches. Because it is static it keeps its value
        /// across fragment instances, so Populate does not fetch again unless a refresh is in
        /// progress.
        /// </summary>
        private static List<Certification> myCertificationList;

        private static View emptyView;
        private static TextView textViewEmptyMessage, textViewEmptyIcon;
        public static RecyclerView lstViewCertificationsToAdd;
        private LinearLayoutManager linearLayoutManager;

        /// <summary>
        /// Grouping built by DoFilter from the filtered list. HandleCertificationResponse uses a
        /// local variable of the same name, so it leaves this field untouched.
        /// </summary>
        private static Dictionary<string, List<Certification>> map;
        private static SeparatedListAdapterCertifications adapter;
        private static CertificationsAdapter certificationsAdapter;
        private FastScroller fastScroller;

        #endregion

        #region Actions

        /// <summary>
        /// Order matters here: the arguments are read and deserialized first, then the views are
        /// bound, then the working copy is cloned. Only after that do Populate and LoadViews run,
        /// because both read the static views and certifications set above.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            myContext = (MasterActivity)Activity;
            self = this;
            myLastClickTime = 0;

            // The arguments must be present and carry these three keys. keyCertificationObject
            // must hold JSON for a LocationCertification, because the deserialized object is used
            // below without a null check.
            certificationEditAction = Arguments.GetString("keyCertificationEditActions");
            certificationInfoJson = Arguments.GetString("keyCertificationObject");
            locationId = Arguments.GetString("keyLocationId");

            myLocationCertification = (LocationCertification)JsonConvert.DeserializeObject(certificationInfoJson, typeof(LocationCertification));

            rootView = inflater.Inflate(Resource.Layout.ListViewWithoutSearchView, container, false);
            SwipeToRefresh = rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.SwipeToRefresh);

            // Both entries are the same color, so the refresh spinner shows a single color.
            int[] swipeToRefreshColors = { myContext.Resources.GetColor(Resource.Color.renrorioBlue), myContext.Resources.GetColor(Resource.Color.renrorioBlue) };

            SwipeToRefresh.SetColorSchemeColors(swipeToRefreshColors);
            SwipeToRefresh.Refresh += SwipeToRefresh_Refresh;

            emptyView = rootView.FindViewById(Resource.Id.emptyView);
            textViewEmptyMessage = rootView.FindViewById<TextView>(Resource.Id.textViewEmptyMessage);
            textViewEmptyIcon = rootView.FindViewById<TextView>(Resource.Id.textViewEmptyIcon);

            linearLayoutManager = new LinearLayoutManager(myContext);
            lstViewCertificationsToAdd = rootView.FindViewById<RecyclerView>(Resource.Id.rvListViewWithoutSearchView);
            lstViewCertificationsToAdd.SetLayoutManager(linearLayoutManager);
            fastScroller = rootView.FindViewById<FastScroller>(Resource.Id.fastScroller);
            // Adds a divider drawable between rows and connects the fast scroller to the same
            // RecyclerView. Both are set up once, whether or not the list is ever shown.
            RecyclerView.ItemDecoration itemDecoration = new DividerItemDecoration(ContextCompat.GetDrawable(Activity, Resource.Drawable.gray_divider_scroll_fast));
            lstViewCertificationsToAdd.AddItemDecoration(itemDecoration);
            fastScroller.SetRecyclerView(lstViewCertificationsToAdd);

            linearLayoutCertificationDetail = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutCertificationDetail);
            textViewCertificationNameTitle = rootView.FindViewById<TextView>(Resource.Id.textViewCertificationNameTitle);
            textViewCertificationNameValue = rootView.FindViewById<TextView>(Resource.Id.textViewCertificationNameTitleValue);
            textViewCertificationTypeTitle = rootView.FindViewById<TextView>(Resource.Id.textViewCertificationTypeTitle);
            textViewCertificationTypeValue = rootView.FindViewById<TextView>(Resource.Id.textViewCertificationTypeValue);
            textViewCertificationAgencyTitle = rootView.FindViewById<TextView>(Resource.Id.textViewCertificationAgencyTitle);
            editTextCertificationAgencyValue = rootView.FindViewById<EditText>(Resource.Id.editTextCertificationAgencyNumberValue);
            textViewCertificationNumberTitle = rootView.FindViewById<TextView>(Resource.Id.textViewCertificationNumberTitle);
            editTextCertificationNumberValue = rootView.FindViewById<EditText>(Resource.Id.editTextCertificationNumberValue);
            textViewExpirationDateTitle = rootView.FindViewById<TextView>(Resource.Id.textViewExpirationDateTitle);
            textViewExpirationDateValue = rootView.FindViewById<TextView>(Resource.Id.textViewExpirationDateValue);

            relativeLayoutSearch = rootView.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutSearch);
            // This layout's own search bar is hidden. Searching goes through the activity's
            // searchItem, which EnableCertificationDetail and EnableCertificationList hide and
            // show.
            relativeLayoutSearch.Visibility = ViewStates.Gone;

            // Clearing Behavior stops CoordinatorLayout from moving the floating action button in
            // response to other views. An AnchorId of -1 detaches it from any anchor. The params
            // are assigned back so the change takes effect, and then the button is hidden.
            var layoutParameter = (CoordinatorLayout.LayoutParams)myContext.GetFloatingActionButton().LayoutParameters;
            layoutParameter.Behavior = null;
            layoutParameter.AnchorId = -1;
            myContext.GetFloatingActionButton().LayoutParameters = layoutParameter;
            myContext.GetFloatingActionButton().Visibility = ViewStates.Gone;

            //Styles
            textViewEmptyMessage.Text = GeneralString.LabelFeedbackEmptySearch;
            StylesManager.Instance.Set02_Body1(textViewEmptyMessage);

            textViewEmptyIcon.Text = "1";
            StylesManager.Instance.SetAppGrayIcon_Headline(textViewEmptyIcon);

            //Detail
            StylesManager.Instance.Set01_Subheadline(textViewCertificationTypeTitle);
            StylesManager.Instance.Set02_Subheadline(textViewCertificationTypeValue);
            StylesManager.Instance.Set01_Subheadline(textViewCertificationNameTitle);
            StylesManager.Instance.Set02_Subheadline(textViewCertificationNameValue);
            StylesManager.Instance.Set02_Body1(textViewCertificationAgencyTitle);
            StylesManager.Instance.Set02_Body1(textViewCertificationNumberTitle);
            StylesManager.Instance.Set02_Body1(textViewExpirationDateTitle);
            StylesManager.Instance.Set01_Subheadline(editTextCertificationAgencyValue);
            StylesManager.Instance.Set01_Subheadline(editTextCertificationNumberValue);
            
            textViewCertificationAgencyTitle.Text = CompanyDetailString.LabelCertificationAgency;
            textViewCertificationNumberTitle.Text = CompanyDetailString.LabelCertificationNumber;
            textViewExpirationDateTitle.Text = CompanyDetailString.LabelCertificationExpiration;
            // The MM-dd-yyyy format must match the ParseExact pattern in LoadNewCertification,
            // with month and day zero-padded to two digits. When there is no expiration, the
            // LabelSelectDate placeholder is shown, and LoadNewCertification skips that
            // placeholder.
            textViewExpirationDateValue.Text = myLocationCertification.Expiration.HasValue ? myLocationCertification.Expiration.Value.ToString("MM-dd-yyyy") : GeneralString.LabelSelectDate;

            StylesManager.Instance.Set01_Subheadline(textViewExpirationDateValue);
            // The picker receives the expiration text view itself. Once
            // AddHandlersAfterTextChanged has run, any text change on that view goes through
            // HandleChanges.
            textViewExpirationDateValue.Click += delegate
            {
                CustomDialog.ShowDatePickerDialog(myContext, textViewExpirationDateValue, false);
            };

            //New certification
            newLocationCertification = myLocationCertification.CloneByJson();
            // Populate runs before LoadViews. On a first open myCertificationList is still null,
            // so Populate starts a fetch whatever the mode.
            Populate();
            LoadViews();

            return rootView;
        }
        /// <summary>
        /// Keeps the certifications whose name contains the text, ignoring case. For example,
        /// "Fire" becomes "fire" and matches a name of "Fire Safety". An empty text matches every
        /// name. With no match, only the empty view is shown and the previous adapter stays
        /// attached. myCertificationList must already be loaded, or FindAll is called on null.
        /// </summary>
        public static void DoFilter(string text)
        {
            List<Certification> filteredList = myCertificationList.FindAll(certificationCode => {
                var name = certificationCode.name.ToLower();
                text = text.ToLower();
                return name.Contains(text);
            });

            if (filteredList.Count == 0)
            {
                emptyView.Visibility = ViewStates.Visible;
                return;
            }
            emptyView.Visibility = ViewStates.Gone;

            // Builds the grouping from the filtered items only. A fresh adapter then replaces the
            // current one.
            map = CertificationDA.GetCertificationsIndexedTable(filteredList, "");
            certificationsAdapter = new CertificationsAdapter(myContext, map);

            lstViewCertificationsToAdd.SetAdapter(certificationsAdapter);
            // Removing the handler before adding it keeps OnClick attached once to this adapter.
            certificationsAdapter.ItemClick -= OnClick;
            certificationsAdapter.ItemClick += OnClick;

        }
        /// <summary>
        /// Asks the adapter for the certification at the tapped position, then switches the screen
        /// from the list to the detail form for that item.
        /// </summary>
        static void OnClick(object sender, int position)
        {
            var certificationToAdd = certificationsAdapter.GetCertification(position);
            EnableCertificationDetail(certificationToAdd);
        }
        #endregion

        #region Certifications
        /// <summary>
        /// A pull to refresh fetches only while the list is showing. While the detail form is
        /// visible, the pull triggers no request.
        /// </summary>
        public static void SwipeToRefresh_Refresh(object sender, EventArgs e)
        {
            if (linearLayoutCertificationDetail.Visibility == ViewStates.Gone)
            {
                Populate();
            }
        }
        /// <summary>
        /// Fetches only when the user pulled to refresh or nothing has been loaded yet. Otherwise
        /// the current list and adapter stay as they are.
        /// </summary>
        public static void Populate()
        {
            if (SwipeToRefresh.Refreshing || myCertificationList == null)
				GetCertificationListToAdd();
        }
        /// <summary>
        /// With no network, the method only stops the refresh spinner and shows no message.
        /// Otherwise a progress dialog covers the blocking server call on a new thread. The result
        /// is handled, and the dialog hidden and dismissed, back on the UI thread.
        /// </summary>
        static void GetCertificationListToAdd()
        {
            if (UtilitiesHelper.CheckForNetwork(myContext))
            {
                ProgressDialog progress = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                (new Thread(() =>
                {
                    certificationToAddResponse = CertificationDA.GetCertifications(locationId, Constants.defaultGetSetOption);
                    myContext.RunOnUiThread(new Action(() =>
                    {
                        HandleCertificationResponse();
                        SwipeToRefresh.Refreshing = false;
                        progress.Hide();
                        progress.Dismiss();
                    }));
                })).Start();
            }
            else
            {
                SwipeToRefresh.Refreshing = false;
            }
        }
        /// <summary>
        /// On success with items, the adapter is built from the grouping the server response
        /// already provides, and the plain list is kept for DoFilter. On success with no items, the
        /// empty view shows the empty-certifications message. Error statuses show a toast, and
        /// PassportKeyError also sends the user to login. Any other status shows the server's
        /// message, or the status name followed by the error label.
        /// </summary>
        static void HandleCertificationResponse()
        {
            Dictionary<string, List<Certification>> map;
            switch (certificationToAddResponse.Status)
            {
                case StatusCode.Successful:
                    map = certificationToAddResponse.Dictionary;
                    myCertificationList = certificationToAddResponse.ResponseObject;
                    if (myCertificationList.Count > 0)
                    {
                        certificationsAdapter = new CertificationsAdapter(myContext, map);

                        lstViewCertificationsToAdd.SetAdapter(certificationsAdapter);
                        certificationsAdapter.ItemClick -= OnClick;
                        certificationsAdapter.ItemClick += OnClick;
                    }
                    else
                    {
                        emptyView.Visibility = ViewStates.Visible;
                        textViewEmptyMessage.Text = CompanyDetailString.LabelEmptyCertifications;
                    }
                    break;
                case StatusCode.EmptyResponseException:
                    Toast.MakeText(myContext, CompanyDetailString.AlertNoCertification, ToastLength.Long).Show();
                    break;
                case StatusCode.SerializationError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                    break;
                case StatusCode.NetworkError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;
                case StatusCode.ClientError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;
                case StatusCode.PassportKeyError:
                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                    LoginActivity.GoToLogin(myContext);
                    break;
                case StatusCode.AuthorizationError:
                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                    break;
                default:
                    if (certificationToAddResponse.ErrorResponseObject != null)
                    {
                        Toast.MakeText(myContext, certificationToAddResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(myContext, certificationToAddResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                    }
                    break;
            }
        }

        #endregion

        #region Views

        /// <summary>
        /// Picks the mode from the action string. Edit also fills the form from the original
        /// certification. Any other value leaves the list and the detail form as the layout defines
        /// them.
        /// </summary>
        static void LoadViews()
        {
            if (certificationEditAction == CertificationEditActions.Add.ToString())
            { ShowAndSetADDView(); } //asignar certification
            else if (certificationEditAction == CertificationEditActions.Edit.ToString())
            { ShowAndSetEDITView(); PopulateViews(); }
        }
        /// <summary>
        /// Sets the title and back button, starts a fetch, and shows the list so the user can pick
        /// a certification.
        /// </summary>
        static void ShowAndSetADDView()
        {
            myContext.TitleIcon = "p";
            myContext.ZALLENEXTitle = CompanyDetailString.TitleAssignCertification;

            myContext.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, myContext));
            GetCertificationListToAdd();
            EnableCertificationList();
        }
        /// <summary>
        /// Skips the list and opens the detail form directly for the certification being edited.
        /// </summary>
        static void ShowAndSetEDITView()
        {
            myContext.TitleIcon = "p";
            myContext.ZALLENEXTitle = CompanyDetailString.TitleEditCertification;
            myContext.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, myContext));
            EnableCertificationDetail(myLocationCertification.certification);
        }
        /// <summary>
        /// Runs after EnableCertificationDetail has attached the change handlers, so each
        /// assignment here already goes through HandleChanges. It also replaces the name text with
        /// the plain name, dropping the abbreviation form set there.
        /// </summary>
        static void PopulateViews()
        {
            textViewCertificationNameValue.Text = myLocationCertification.certification.name;
            textViewCertificationTypeValue.Text = myLocationCertification.certification.type;
            editTextCertificationAgencyValue.Text = myLocationCertification.Agency;
            editTextCertificationNumberValue.Text = myLocationCertification.Number;
            textViewExpirationDateValue.Text = myLocationCertification.Expiration.HasValue ? myLocationCertification.Expiration.Value.ToString("MM-dd-yyyy") : GeneralString.LabelSelectDate;
        }
        static void AddHandlersAfterTextChanged()
        {
            editTextCertificationAgencyValue.AfterTextChanged += HandleChanges;
            editTextCertificationNumberValue.AfterTextChanged += HandleChanges;
            textViewExpirationDateValue.AfterTextChanged += HandleChanges;
        }
        static void HandleChanges(object sender, AfterTextChangedEventArgs e)
        {
            HandleNextOrDoneButtons();
        }
        /// <summary>
        /// Copies the form into the working copy, then clears the navigation buttons before
        /// deciding. A confirm button is added only when the working copy differs from the
        /// original. Its handler is HandleConfirmAdd or HandleConfirmEdit, depending on the mode.
        /// </summary>
        static void HandleNextOrDoneButtons()
        {
            LoadNewCertification();
            myContext.ClearLeftAndRightButtons(false, true);

            if (myLocationCertification.IsEqualTo(newLocationCertification))
            {
                myContext.ClearLeftAndRightButtons(false, true);
                return;
            }
            else
            {
                if (certificationEditAction == CertificationEditActions.Add.ToString())
                    myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), HandleConfirmAdd, myContext));
                else if (certificationEditAction == CertificationEditActions.Edit.ToString())
                    myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), HandleConfirmEdit, myContext));
                return;
            }
        }
        /// <summary>
        /// Agency and number are copied even when empty. Expiration is set only when the text is
        /// neither blank nor the placeholder, so a placeholder leaves the previous Expiration in
        /// place. Any other text must be in MM-dd-yyyy form, or ParseExact throws a
        /// FormatException.
        /// </summary>
        static void LoadNewCertification()
        {
            newLocationCertification.SetAgency(editTextCertificationAgencyValue.Text);
            newLocationCertification.SetNumber(editTextCertificationNumberValue.Text);

            if (!string.IsNullOrWhiteSpace(textViewExpirationDateValue.Text) && textViewExpirationDateValue.Text != GeneralString.LabelSelectDate)
            {
                DateTime dateTime = DateTime.ParseExact(textViewExpirationDateValue.Text, "MM-dd-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                newLocationCertification.Expiration = dateTime;
            }
        }
        #endregion

        #region Handle

        /// <summary>
        /// Ignores taps that come less than 1000 ms after the last accepted one. For example, after
        /// a tap accepted at 50,000 ms, a tap at 50,600 gives 600 and is dropped. A tap at 51,200
        /// gives 1,200, so it is accepted and becomes the new timestamp.
        /// </summary>
        static void HandleConfirmAdd(object sender, EventArgs e)
        {
            if (SystemClock.ElapsedRealtime() - myLastClickTime < 1000)
            {
                return;
            }
            myLastClickTime = SystemClock.ElapsedRealtime();
            ConfirmAdd();
        }
        /// <summary>
        /// Uses the same 1000 ms guard as HandleConfirmAdd and shares the same timestamp.
        /// </summary>
        static void HandleConfirmEdit(object sender, EventArgs e)
        {
            if (SystemClock.ElapsedRealtime() - myLastClickTime < 1000)
            {
                return;
            }
            myLastClickTime = SystemClock.ElapsedRealtime();
            ConfirmEdit();
        }
        /// <summary>
        /// Reads the form again so the latest text is sent. ValidAllData returns null when the data
        /// is valid, or a message that is shown in an alert. With no network nothing happens. On a
        /// successful patch, the list fragment is flagged to reload its certifications and the
        /// activity closes. Other statuses only toast, and ClientError reuses the network-error
        /// label.
        /// </summary>
        static void ConfirmEdit()
        {
            LoadNewCertification();
            string validData = LocationCertification.ValidAllData(newLocationCertification);
            if (validData != null)
            {
                CustomDialog.ShowAlertDialog(myContext, validData, GeneralString.LabelError).Show();
                return;
            }
            if (UtilitiesHelper.CheckForNetwork(myContext))
            {
                ProgressDialog progress = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                (new Thread(() =>
                {
					Response<LocationCertification> patchCertificationResponse = CertificationDA.PatchLocationCertification(newLocationCertification, locationId);
                    myContext.RunOnUiThread(new Action(() =>
                    {
                        switch (patchCertificationResponse.Status)
                        {
                            case StatusCode.Successful:
                                LocationCertificationsListFragment.RefreshCertifications = true;
                                Toast.MakeText(myContext, GeneralString.ResponseMessageSuccess, ToastLength.Long).Show();
                                myContext.Finish();
                                break;
                            case StatusCode.SerializationError:
                                Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                                break;
                            case StatusCode.NetworkError:
                                Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                break;
                            case StatusCode.ClientError:
                                Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                break;
                            case StatusCode.PassportKeyError:
                                Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                LoginActivity.GoToLogin(myContext);
                                break;
                            case StatusCode.AuthorizationError:
                                Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                break;
                            default:
                                if (patchCertificationResponse.ErrorResponseObject != null)
                                {
                                    Toast.MakeText(myContext, patchCertificationResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                                }
                                else
                                {
                                    Toast.MakeText(myContext, patchCertificationResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                }
                                break;
                        }
                        progress.Hide();
                    }));
                })).Start();
            }
        }
        /// <summary>
        /// Follows the same steps as ConfirmEdit but creates the certification with a post through
        /// LocationDA. Its ClientError toast shows only the status name.
        /// </summary>
        public static void ConfirmAdd()
        {
            LoadNewCertification();
            string validData = LocationCertification.ValidAllData(newLocationCertification);
            if (validData != null)
            {
                CustomDialog.ShowAlertDialog(myContext, validData, GeneralString.LabelError).Show();
                return;
            }
            if (UtilitiesHelper.CheckForNetwork(myContext))
            {
                ProgressDialog progress = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                (new Thread(() =>
                {
					Response<LocationCertification> postCertificationResponse = LocationDA.PostCompanyLocationCertification(newLocationCertification, locationId);
                    myContext.RunOnUiThread(new Action(() =>
                    {
                        switch (postCertificationResponse.Status)
                        {
                            case StatusCode.Successful:
                                LocationCertificationsListFragment.RefreshCertifications = true;
                                Toast.MakeText(myContext, GeneralString.ResponseMessageSuccess, ToastLength.Long).Show();
                                myContext.Finish();
                                break;
                            case StatusCode.SerializationError:
                                Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                                break;
                            case StatusCode.NetworkError:
                                Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                break;
                            case StatusCode.ClientError:
                                Toast.MakeText(myContext, postCertificationResponse.Status.ToString(), ToastLength.Long).Show();
                                break;
                            case StatusCode.PassportKeyError:
                                Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                LoginActivity.GoToLogin(myContext);
                                break;
                            case StatusCode.AuthorizationError:
                                Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                break;
                            default:
                                if (postCertificationResponse.ErrorResponseObject != null)
                                {
                                    Toast.MakeText(myContext, postCertificationResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                                }
                                else
                                {
                                    Toast.MakeText(myContext, postCertificationResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                }
                                break;
                        }
                        progress.Hide();
                    }));
                })).Start();
            }
        }
        #endregion

        #region HandleList
        /// <summary>
        /// Stores the chosen certification on the working copy and attaches the change handlers. It
        /// then swaps the list for the form and collapses and hides the activity's search item if
        /// there is one. The name shows as "abbreviation (name)" when an abbreviation exists:
        /// abbreviation "ABC" with name "Sample Cert" shows "ABC (Sample Cert)". Focus moves to the
        /// agency field.
        /// </summary>
        public static void EnableCertificationDetail(Certification certificationToAdd)
		{
            newLocationCertification.certification = certificationToAdd;
            AddHandlersAfterTextChanged();

            lstViewCertificationsToAdd.Visibility = ViewStates.Gone;
            linearLayoutCertificationDetail.Visibility = ViewStates.Visible;

            if (CertificationEditActivity.searchItem != null)
            {
                CertificationEditActivity.searchItem.CollapseActionView();
                CertificationEditActivity.searchItem.SetVisible(false);
            }

            textViewCertificationNameTitle.Text = CompanyDetailString.LabelCertificationName + ": ";
            if (certificationToAdd.abbreviation != null)
            {
                textViewCertificationNameValue.Text = certificationToAdd.abbreviation + " (" + certificationToAdd.name + ")";
            }
            else
            {
                textViewCertificationNameValue.Text = certificationToAdd.name;
            }
            textViewCertificationTypeTitle.Text = CompanyDetailString.LabelTitleCertificationType + ": ";
            textViewCertificationTypeValue.Text = certificationToAdd.type;
            editTextCertificationAgencyValue.RequestFocus();
        }
        /// <summary>
        /// Reverses EnableCertificationDetail. It clears the navigation buttons, shows the search
        /// item again, and swaps the form for the list. Populate then fetches only if nothing is
        /// loaded yet or a refresh is running.
        /// </summary>
        public static void EnableCertificationList()
        {
            myContext.ClearLeftAndRightButtons(false, true);

            if (CertificationEditActivity.searchItem != null)
            {
                CertificationEditActivity.searchItem.SetVisible(true);
            }

            linearLayoutCertificationDetail.Visibility = ViewStates.Gone;
            lstViewCertificationsToAdd.Visibility = ViewStates.Visible;

            Populate();
        }
        /// <summary>
        /// Builds a sectioned adapter with one section per grouping key, in ascending key order.
        /// Keys "B" and "A" give section "A" first, and each header is the certification-type
        /// label, ": " and the key.
        /// </summary>
        private static SeparatedListAdapterCertifications CreateAdapter(Dictionary<string, List<Certification>> map, List<Certification> listCertification)
        {
            SeparatedListAdapterCertifications sectionedAdapter = new SeparatedListAdapterCertifications(myContext, listCertification);

            foreach (var pair in map.OrderBy(de => de.Key))
            {
                string typeKey = CompanyDetailString.LabelTitleCertificationType + ": " + pair.Key;
                List<Certification> listCertificationSection = pair.Value;
                sectionedAdapter.AddSection(typeKey, new GetCertificationAdapter(myContext, listCertificationSection));
            }
            return sectionedAdapter;
        }

        #endregion

        #region BackButton
        /// <summary>
        /// In Add mode with the form showing, back clears the agency and number, resets the date to
        /// the placeholder, and returns to the list without closing. In every other case the
        /// activity is finished.
        /// </summary>
        public static void MyOnBackPressed()
        {
            if (linearLayoutCertificationDetail.Visibility == ViewStates.Visible)
            {
                if (certificationEditAction == CertificationEditActions.Add.ToString())
                {
                    editTextCertificationAgencyValue.Text = string.Empty;
                    editTextCertificationNumberValue.Text = string.Empty;
                    textViewExpirationDateValue.Text = GeneralString.LabelSelectDate;
                    EnableCertificationList();
                    return;
                }
            }
            myContext.Finish();
        }
        #endregion
    }
}
