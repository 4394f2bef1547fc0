/*
 * Drives a screen for adding or editing a company location: it fills labelled text fields and four
 * pickers, tracks the user's edits in a working copy of the location, and sends that copy to the
 * server when the user confirms. OnCreateView reads an edit action and a JSON-encoded
 * CompanyLocationDetails from the fragment arguments. It keeps the parsed location as a baseline
 * and a JSON clone as the working copy, then LoadLocationInfoViews picks the add or edit flow.
 * Picker data comes from one background fetch whose results are applied on the UI thread, after
 * which the text-change handlers are attached. Every change calls HandleNextOrDoneButtons, which
 * shows a confirm button only while the working copy differs from the baseline; confirming
 * validates, then PATCHes or POSTs on a worker thread and finishes the host activity on success.
 * All views and data live in static fields, so every instance of the fragment shares them.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;
using TalriTix.Core.ViewModels.Common;
using TalriTix.Core.ViewModels.Common.Beans;
using TalriTix.Droid.Utilities.Toolbars;
using Android.Text;
using Android.App;
using Newtonsoft.Json;
using System.Threading;
using TalriTix.Core.DataAccess;

namespace TalriTix.Droid
{
    /// <summary>
    /// A support-library fragment that keeps its views, picker data and edit state in static
    /// fields. Its static handlers and callbacks therefore always act on the views of the most
    /// recently created instance.
    /// </summary>
    public class LocationEditFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Host activity, cast in OnCreateView, so the fragment can only be hosted by a
        /// MasterActivity. It supplies the title, the navigation-bar buttons, the UI thread for
        /// callbacks and the activity result.
        /// </summary>
        private static MasterActivity myContext;
        private LocationEditFragment self;

        /// <summary>
        /// Inflated layout for the whole screen. It is replaced on every OnCreateView, and each
        /// view field below is looked up from it.
        /// </summary>
        private static View rootView;

        /// <summary>
        /// Section containers. linearLayoutInternalOffice is hidden when the current user may not
        /// manage the location's internal office.
        /// </summary>
        private static LinearLayout linearLayoutLocationEditContainer,
            linearLayoutLocation,
            linearLayoutDUNSContainer,
            linearLayoutInternalOffice;

        /// <summary>
        /// Label views. Each has its text set from the string resources in OnCreateView; the
        /// manager, internal office, country and state labels are later overwritten with a "none to
        /// show" text when their lookup returns NotFound.
        /// </summary>
        private static TextView textViewLocationNameTitle,
            textViewPhoneTitle,
            textViewFaxTitle,
            textViewAddress1Title,
            textViewAddress2Title,
            textViewDUNSTitle,
            textViewZipCodeTitle,
            textViewPlusFourTitle,
            textViewCityTitle,
            textViewCountyTitle,
            textViewManagedByTitle,
            textViewAddDUNIcon,
            textViewInternalOfficeTitle,
            textViewSharedOfficesTitle,
            textViewCountryTitle,
            textViewStateTitle,
            textViewLocationHeader,
            textViewPhysicalAddressHeader;

        /// <summary>
        /// Editable fields that LoadNewLocationInfo reads back into the working copy on every
        /// change. The phone, fax and DUNS fields rewrite their own text through masking handlers.
        /// </summary>
        private static EditText editTextLocationNameValue,
            editTextPhoneValue,
            editTextFaxValue,
            editTextDUNValue,
            editTextAddress1Value,
            editTextAddress2Value,
            editTextZipCodeValue,
            editTextPlusFourValue,
            editTextCityValue,
            editTextCountyValue;
        /// <summary>
        /// Shows DUNSList through a DUNSAdapter. Its height is set by hand in MyRunnable, AddDUN
        /// and RemoveDUN rather than left to the layout.
        /// </summary>
        private static ListView listViewDUN;


        /// <summary>
        /// Picker wrappers for manager, internal office, state and country. Each maps a chosen
        /// position to an index in the matching response list below, and the lambda passed in runs
        /// when the user picks an item.
        /// </summary>
        public static SpinnerHandler spinnerManagedByHandler, spinnerInternalOfficeHandler, spinnerStateHandler, spinnerCountryHandler;

        /// <summary>
        /// Raw result of the manager lookup. It is filled on a worker thread and read by
        /// HandleManagedResponse on the UI thread.
        /// </summary>
        private static Response<List<UserLocationManager>> managedResponse;
        /// <summary>
        /// After a successful load this holds a placeholder at index 0 followed by the server's
        /// managers, in the same order as managedNamesList. A picker position is therefore a direct
        /// index into it.
        /// </summary>
        private static List<UserLocationManager> managedResponseList = new List<UserLocationManager>();
        private static List<string> managedNamesList;
        /// <summary>
        /// Manager currently chosen in the picker. LoadNewLocationInfo copies it into the working
        /// copy.
        /// </summary>
        private static UserLocationManager managedSelected;

        private static Response<List<InternalOffice>> internalOfficeResponse;
        private static List<InternalOffice> internalOfficeResponseList = new List<InternalOffice>();
        private static List<string> internalOfficeNamesList;
        private static InternalOffice internalOfficeSelected;

        private static Response<List<Country>> countryResponse;
        private static List<Country> countryResponseList = new List<Country>();
        private static List<string> countryNamesList;
        private static Country countrySelected;

        private static Response<List<State>> stateResponse;
        private static List<State> stateResponseList = new List<State>();
        private static List<string> stateNamesList;
        private static State stateSelected;

        /// <summary>
        /// Displays a summary of the chosen shared offices. Once offices load, tapping it opens the
        /// multi-select dialog.
        /// </summary>
        private static TextView textViewSharedOfficesValueSelected;

        /// <summary>
        /// Shared offices come from a second GetOffices call. Once loaded, index 0 of the list
        /// holds a select-all placeholder whose key is "0".
        /// </summary>
        private static Response<List<InternalOffice>> sharedOfficeResponse;
        private static List<InternalOffice> sharedOfficeResponseList;
        private static BaseAdapter sharedOfficeAdapter;
        /// <summary>
        /// Keys of the ticked shared offices. It may also contain "0", the placeholder's key, to
        /// mark that every office is ticked; SetSharedOfficeTextToShow subtracts it when counting.
        /// </summary>
        public static List<string> sharedOfficesListSelectedKeys;

        /// <summary>
        /// One custom dialog layout, inflated once in OnCreateView and reused by each shared-office
        /// dialog. That is why ShowAlertDialogCustom detaches it from its previous parent before
        /// reuse.
        /// </summary>
        private static View viewCustomDialogComplete;
        private static Android.App.AlertDialog.Builder dialog_Builder;
        private static Android.App.AlertDialog dialog_WithListView;
        private static TextView dialog_titleView;
        private static ListView dialog_listViewItems;
        private static LinearLayout dialog_linearLayoutButtons;
        private static Button dialog_button1;


        /// <summary>
        /// Working list of DUNS numbers, kept in masked form for the selected country. It is copied
        /// into the working location by LoadNewLocationInfo, so edits to it never touch the
        /// baseline's list.
        /// </summary>
        private static List<string> DUNSList = new List<string>();

        /// <summary>
        /// Baseline location as loaded. HandleNextOrDoneButtons compares the working copy against
        /// it to decide whether there are unsaved changes.
        /// </summary>
        private static LocationInfo myLocationInfo;
        /// <summary>
        /// Working copy, a JSON clone of the baseline. Every field on screen is written into it
        /// before comparison, validation and sending.
        /// </summary>
        private static LocationInfo newLocationInfo;

        private static Response<CompanyLocationDetails> patchLocationResponse;
        private static Response<CompanyLocationDetails> postLocationResponse;
        private static Response<CompanyLocationDetails> companyLocationDetailResponse;

        private static CompanyLocationDetails newCompanyLocationDetails;

        /// <summary>
        /// Action string from the fragment arguments. It is compared with CompanyEditActions values
        /// rendered through ToString to choose the add, edit or fetch-then-edit flow.
        /// </summary>
        public static string companyLocationEditAction;
        public static string companyLocationInfoJson;
        public static CompanyLocationDetails companyLocationDetails;

        /// <summary>
        /// ElapsedRealtime timestamp in milliseconds of the last accepted confirm tap. The confirm
        /// handlers use it to drop taps less than one second apart.
        /// </summary>
        private static long myLastClickTime;

        /// <summary>
        /// Builds the screen. It parses the arguments, sets up the baseline and working copy, binds
        /// and styles every view, wires the pickers, then starts the chosen flow. The returned view
        /// is also kept in the static rootView.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Set before anything else because the dialog builder, pickers and every later
            // callback use it.
            myContext = (MasterActivity)Activity;
            self = this;

            // Resets the debounce, so the first confirm tap on a new screen is always accepted.
            myLastClickTime = 0;

            // Both argument keys must be present. A null JSON string makes the deserialize call
            // throw, and a null result fails on the next line.
            companyLocationEditAction = this.Arguments.GetString("keyLocationInfoEditAction");
            companyLocationInfoJson = this.Arguments.GetString("keyCompanyLocationInfoObject");
            companyLocationDetails = (CompanyLocationDetails)JsonConvert.DeserializeObject(companyLocationInfoJson, typeof(CompanyLocationDetails));

            // The baseline and the working copy must be separate objects. Otherwise editing the
            // copy would also change the baseline, and the two would never differ.
            myLocationInfo = companyLocationDetails.locationInformation;
            newLocationInfo = ZALLENEXToolBox.CloneByJson<LocationInfo>(myLocationInfo);

            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            rootView = inflater.Inflate(Resource.Layout.LocationEditView, container, false);

            linearLayoutLocationEditContainer = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_EditLocation_Container);

            // The dialog's content view and buttons are looked up once here; ShowAlertDialogCustom
            // only rebinds the adapter and ticks on each opening.
            viewCustomDialogComplete = GetLayoutInflater(savedInstanceState).Inflate(Resource.Layout.CustomListViewWithButtonContainer, null, false);
            dialog_Builder = new Android.App.AlertDialog.Builder(myContext);
            dialog_titleView = viewCustomDialogComplete.FindViewById<TextView>(Resource.Id.textView_Custom_Title);
            dialog_listViewItems = viewCustomDialogComplete.FindViewById<ListView>(Resource.Id.listView_Custom_Items);
            dialog_linearLayoutButtons = viewCustomDialogComplete.FindViewById<LinearLayout>(Resource.Id.linearLayout_Buttons);
            dialog_button1 = viewCustomDialogComplete.FindViewById<Button>(Resource.Id.button_Custom_1);

            // The button row is always shown. The dialog is built as non-cancelable, so this OK
            // button is the only way to close it.
            dialog_linearLayoutButtons.Visibility = ViewStates.Visible;
            dialog_button1.Text = GeneralString.LabelOk;
            StylesManager.Instance.SetOrangeButton(dialog_button1);

            #region Location
            linearLayoutLocation = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_CompanyDetails_LocationContainer);

            textViewLocationHeader = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_ToolbarTitle);
            textViewLocationHeader.Text = CompanyDetailString.LabelHeaderLocation;
            StylesManager.Instance.Set01_Body2Menu(textViewLocationHeader);


            textViewLocationNameTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_TitleHeader_1);
            textViewLocationNameTitle.Text = CompanyDetailString.LabelLocationName;
            editTextLocationNameValue = rootView.FindViewById<EditText>(Resource.Id.textView_HRLocation_TitleHeaderValue_1);
            StylesManager.Instance.Set02_Body1(textViewLocationNameTitle);
            StylesManager.Instance.Set01_Subheadline(editTextLocationNameValue);


            textViewPhoneTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_TitleHeader_4);
            textViewPhoneTitle.Text = CompanyDetailString.LabelPhone;
            editTextPhoneValue = rootView.FindViewById<EditText>(Resource.Id.textView_HRLocation_TitleHeaderValue_4);
            StylesManager.Instance.Set02_Body1(textViewPhoneTitle);
            StylesManager.Instance.Set01_Subheadline(editTextPhoneValue);


            textViewFaxTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_TitleHeader_5);
            textViewFaxTitle.Text = CompanyDetailString.LabelFax;
            editTextFaxValue = rootView.FindViewById<EditText>(Resource.Id.textView_HRLocation_TitleHeaderValue_5);
            StylesManager.Instance.Set02_Body1(textViewFaxTitle);
            StylesManager.Instance.Set01_Subheadline(editTextFaxValue);


            textViewManagedByTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_TitleHeader_8);
            textViewManagedByTitle.Text = CompanyDetailString.LabelManagedby;
            StylesManager.Instance.Set02_Body1(textViewManagedByTitle);


            linearLayoutInternalOffice = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_HRLocation_InternalOffice);
            textViewInternalOfficeTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_TitleHeader_2);
            textViewInternalOfficeTitle.Text = CompanyDetailString.LabelInternalOffice;
            StylesManager.Instance.Set02_Body1(textViewInternalOfficeTitle);
            // Visibility depends on the user and the location's current manager key. A location
            // without a manager passes null through the ?. operator to
            // CanManageLocationInternalOffice.
            if (!User.Instance.CanManageLocationInternalOffice(myLocationInfo.UserLocationManager?.UserKey))
            {
                linearLayoutInternalOffice.Visibility = ViewStates.Gone;
            }

            textViewSharedOfficesTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_TitleHeader_3);
            textViewSharedOfficesTitle.Text = CompanyDetailString.LabelSharedOffice;
            textViewSharedOfficesValueSelected = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_TitleHeaderValue_3);
            StylesManager.Instance.Set02_Body1(textViewSharedOfficesTitle);
            StylesManager.Instance.Set01_Subheadline(textViewSharedOfficesValueSelected);


            linearLayoutDUNSContainer = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_HRLocation_DUNSContainer);
            textViewDUNSTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_TitleHeader_6);
            textViewDUNSTitle.Text = CompanyDetailString.LabelDUNS;
            editTextDUNValue = rootView.FindViewById<EditText>(Resource.Id.textView_HRLocation_TitleHeaderValue_6);
            // Attached at once, unlike the other text handlers, which wait for the picker data.
            // HandleChangesDUNS reads the selected country from countryResponseList, so it only
            // works once countries have loaded.
            editTextDUNValue.AfterTextChanged += HandleChangesDUNS;
            StylesManager.Instance.Set02_Body1(textViewDUNSTitle);
            StylesManager.Instance.Set01_Subheadline(editTextDUNValue);

            textViewAddDUNIcon = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_TitleHeaderValueAddDUN_IconData);
            listViewDUN = rootView.FindViewById<ListView>(Resource.Id.listView_HRLocation_DUNList);

            // Reset for each new screen so that DUNS numbers left from an earlier instance do not
            // carry over through the static field.
            DUNSList = new List<string>();

            textViewAddDUNIcon.Text = "\uE067";
            StylesManager.Instance.SetAppOrangeIcon_Headline(textViewAddDUNIcon);
            // A tap on the add icon accepts the typed DUNS only if it is not blank and not already
            // listed. Otherwise it shows a toast and empties the field.
            textViewAddDUNIcon.Click += delegate {
                if (ValidateDUN())
                {
                    AddDUN();
                }
                else
                {                    
                    Toast.MakeText(myContext, CompanyDetailString.LabelDUNSInvalid, ToastLength.Long).Show();
                    editTextDUNValue.Text = string.Empty;
                }
            };
            #endregion


            #region Physical Address
            textViewPhysicalAddressHeader = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_PhysicalAddressHeader);
            textViewPhysicalAddressHeader.Text = CompanyDetailString.LabelHeaderPhysicalAddress;
            StylesManager.Instance.Set01_Body2Menu(textViewPhysicalAddressHeader);

            textViewCountryTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_CountryHeader);
            textViewCountryTitle.Text = GeneralString.LabelCountry;
            StylesManager.Instance.Set02_Body1(textViewCountryTitle);


            textViewStateTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_StateHeader);
            textViewStateTitle.Text = GeneralString.LabelState;
            StylesManager.Instance.Set02_Body1(textViewStateTitle);


            textViewAddress1Title = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_AddressTitleHeader_1);
            textViewAddress1Title.Text = GeneralString.LabelAddress1;
            editTextAddress1Value = rootView.FindViewById<EditText>(Resource.Id.textView_HRLocation_AddressTitleHeaderValue_1);
            StylesManager.Instance.Set02_Body1(textViewAddress1Title);
            StylesManager.Instance.Set01_Subheadline(editTextAddress1Value);


            textViewAddress2Title = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_AddressTitleHeader_2);
            textViewAddress2Title.Text = GeneralString.LabelAddress2;
            editTextAddress2Value = rootView.FindViewById<EditText>(Resource.Id.textView_HRLocation_AddressTitleHeaderValue_2);
            StylesManager.Instance.Set02_Body1(textViewAddress2Title);
            StylesManager.Instance.Set01_Subheadline(editTextAddress2Value);


            textViewZipCodeTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_AddressTitleHeader_3);
            textViewZipCodeTitle.Text = GeneralString.LabelZipCode;
            editTextZipCodeValue = rootView.FindViewById<EditText>(Resource.Id.textView_HRLocation_AddressTitleHeaderValue_3);            
            StylesManager.Instance.Set02_Body1(textViewZipCodeTitle);
            StylesManager.Instance.Set01_Subheadline(editTextZipCodeValue);


            textViewPlusFourTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_AddressTitleHeader_4);
            textViewPlusFourTitle.Text = GeneralString.LabelPlusFour;
            editTextPlusFourValue = rootView.FindViewById<EditText>(Resource.Id.textView_HRLocation_TitleHeaderValue_PlusFour);
            StylesManager.Instance.Set02_Body1(textViewPlusFourTitle);
            StylesManager.Instance.Set01_Subheadline(editTextPlusFourValue);


            textViewCityTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_AddressTitleHeader_5);
            textViewCityTitle.Text = GeneralString.LabelCity;
            editTextCityValue = rootView.FindViewById<EditText>(Resource.Id.textView_HRLocation_TitleHeaderValue_City);
            StylesManager.Instance.Set02_Body1(textViewCityTitle);
            StylesManager.Instance.Set01_Subheadline(editTextCityValue);


            textViewCountyTitle = rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_AddressTitleHeader_6);
            textViewCountyTitle.Text = GeneralString.LabelCounty;
            editTextCountyValue = rootView.FindViewById<EditText>(Resource.Id.textView_HRLocation_AddressTitleHeaderValue_6);
            StylesManager.Instance.Set02_Body1(textViewCountyTitle);
            StylesManager.Instance.Set01_Subheadline(editTextCountyValue);
            #endregion



            // Each handler gets the picker's container and open icon plus a callback. The
            // callbacks read the picker's position afterwards, so they depend on the lists being
            // filled by the response handlers.
            spinnerManagedByHandler = new SpinnerHandler(Activity,
                                                        rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_HRLocation_TitleHeaderValueManagedBy_SpinnerContainer),
                                                        rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_TitleHeaderValueManagedBy_SpinnerIconOpen),
            () => EventItemClickManagedBy());

            spinnerInternalOfficeHandler = new SpinnerHandler(Activity,
                                                        rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_HRLocation_TitleHeaderValueInternalOffice_SpinnerContainer),
                                                        rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_TitleHeaderValueInternalOffice_SpinnerIconOpen),
            () => EventItemClickInternalOffice());

            spinnerCountryHandler = new SpinnerHandler(Activity,
                                           rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_HRLocation_CountryValueContainer),
                                           rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_CountryValueIconSpinnerOpen),
            () => EventItemClickCountry());

            spinnerStateHandler = new SpinnerHandler(Activity,
                                           rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_HRLocation_StateValueContainer),
                                           rootView.FindViewById<TextView>(Resource.Id.textView_HRLocation_StateValueIconSpinnerOpen),
            () => EventItemClickState());

            // Must come last, because the flows it starts write into the views bound above.
            LoadLocationInfoViews();

            return rootView;
        }


        /// <summary>
        /// Chooses the flow from the action string. Both add actions set the add title and load the
        /// pickers. EDIT_LOCATION also fills the text fields from the arguments. EDIT_WITH_COMPANY
        /// first fetches full details from the server and then runs the same steps as
        /// EDIT_LOCATION. Any other action leaves the screen empty.
        /// </summary>
        static void LoadLocationInfoViews()
        {
            if (companyLocationEditAction == CompanyEditActions.ADD_WITH_COMPANY.ToString() ||
                companyLocationEditAction == CompanyEditActions.ADD_LOCATION_TO_COMPANY.ToString())
            {
                ShowAndSetADDView();
                PopulateSpinners();
            }
            else if (companyLocationEditAction == CompanyEditActions.EDIT_LOCATION.ToString())
            {
                ShowAndSetEDITView();
                PopulateLocationViews();
                PopulateSpinners();
            }
            else if (companyLocationEditAction == CompanyEditActions.EDIT_WITH_COMPANY.ToString())
            {
                // The location from the arguments is used only for its key here; the fetched
                // details replace the baseline and the working copy.
                GetAndSetFullLocationInfo(myLocationInfo.locationKey);
            }
        }

        /// <summary>
        /// Used by both edit paths. Unlike the add view, it leaves the navigation-bar buttons as
        /// they are.
        /// </summary>
        static void ShowAndSetEDITView()
        {
            myContext.ZALLENEXTitle = CompanyDetailString.LabelTitleEditLocationInfo;
        }

        /// <summary>
        /// Debounced confirm for the edit flows. Taps at 5000 ms and 5600 ms since boot: the second
        /// is 600 ms later and is dropped. Because a dropped tap does not update the timestamp, a
        /// tap at 6100 ms (1100 ms after the first) goes through.
        /// </summary>
        private static void HandleConfirmEditLocation(object sender, EventArgs e)
        {
            // ElapsedRealtime counts from boot and is not affected by changes to the wall clock,
            // so the gap is always a real interval.
            if (SystemClock.ElapsedRealtime() - myLastClickTime < 1000)
            {
                return;
            }
            myLastClickTime = SystemClock.ElapsedRealtime();

            ConfirmEditLocationInfo();
        }

        /// <summary>
        /// Saves an edited location. It refreshes the working copy from the views, validates it,
        /// and on success sends a PATCH on a worker thread. It returns the server's version to the
        /// calling activity as a JSON extra and finishes the activity.
        /// </summary>
        static void ConfirmEditLocationInfo()
        {
            LoadNewLocationInfo();
            // ValidAllData returns null when the location is valid, and otherwise a message that
            // is shown in an error alert.
            string validData = LocationInfo.ValidAllData(newLocationInfo);
            if (validData == null)
            {
                // Without a network nothing is sent and the screen stays as it is.
                if (UtilitiesHelper.CheckForNetwork(myContext))
                {
                    var progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                    new Thread(new ThreadStart(delegate
                    {
                        // The details from the arguments are reused as the request body, with
                        // their location replaced by the working copy.
                        newCompanyLocationDetails = companyLocationDetails;
                        newCompanyLocationDetails.locationInformation = newLocationInfo;

                        patchLocationResponse = LocationDA.PatchCompanyLocation(newCompanyLocationDetails);

                        // The switch touches views and the activity, so it must run on the UI
                        // thread. The worker thread only makes the network call.
                        myContext.RunOnUiThread(() =>
                        {
                            switch (patchLocationResponse.Status)
                            {
                                case StatusCode.Successful:
                                    // The result is sent back under the same key the fragment was
                                    // launched with, so the caller can parse it the way
                                    // OnCreateView parses its arguments.
                                    Bundle b = new Bundle();
                                    string locationInfoObjJson = JsonConvert.SerializeObject(patchLocationResponse.ResponseObject);
                                    b.PutString("keyCompanyLocationInfoObject", locationInfoObjJson);
                                    Android.Content.Intent intent = new Android.Content.Intent();
                                    intent.PutExtras(b);
                                    myContext.SetResult(Android.App.Result.Ok, intent);
                                    myContext.Finish();
                                    break;
                                case StatusCode.SerializationError:
                                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                                    break;
                                case StatusCode.NetworkError:
                                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                    break;
                                case StatusCode.ServerError:
                                    Toast.MakeText(myContext, GeneralString.LabelFeedbackServerError, ToastLength.Long).Show();
                                    break;
                                case StatusCode.PassportKeyError:
                                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                    // An invalid passport key sends the user to the login screen
                                    // after the toast.
                                    LoginActivity.GoToLogin(myContext);
                                    break;
                                case StatusCode.AuthorizationError:
                                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                    break;
                                // For any other status it shows the server's own error message
                                // when one came back, and otherwise the status name followed by
                                // the error label.
                                default:
                                    if (patchLocationResponse.ErrorResponseObject != null)
                                    {
                                        Toast.MakeText(myContext, patchLocationResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                                    }
                                    else
                                    {
                                        Toast.MakeText(myContext, patchLocationResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                    }
                                    break;
                            }

                            // Runs after every branch, including after Finish on success, so the
                            // progress dialog is always hidden.
                            progressDialog.Hide();
                        });
                    })).Start();
                }
            }
            else
            {
                CustomDialog.ShowAlertDialog(myContext, validData, GeneralString.LabelError).Show();
                return;
            }
        }



        /// <summary>
        /// Copies the baseline's text values and DUNS numbers into the views. Pickers are filled
        /// later by the response handlers. It does nothing when there is no baseline.
        /// </summary>
        static void PopulateLocationViews()
        {
            if (myLocationInfo != null)
            {
                editTextLocationNameValue.Text = myLocationInfo.name;
                editTextPhoneValue.Text = myLocationInfo.phone;
                editTextFaxValue.Text = myLocationInfo.fax;

                // With no DUNS numbers the list keeps its empty adapter and layout height.
                if (myLocationInfo.duns.Count != 0)
                {
                    // The clone keeps later edits to DUNSList out of the baseline's list.
                    DUNSList = ZALLENEXToolBox.CloneByJson<List<string>>(myLocationInfo.duns);
                    DUNSAdapter dunsAdapter = new DUNSAdapter(myContext, DUNSList);
                    listViewDUN.Adapter = dunsAdapter;
                    // Posting defers MyRunnable until the list has been laid out, so it can read a
                    // measured Height.
                    listViewDUN.Post(new MyRunnable());
                    listViewDUN.Divider = null;
                }

                // These assignments happen before AddHandlersAfterTextChanged runs, so they do not
                // trigger the change-tracking handlers.
                editTextAddress1Value.Text = myLocationInfo.PhysicalAddress.address1;
                editTextAddress2Value.Text = myLocationInfo.PhysicalAddress.address2;
                editTextZipCodeValue.Text = myLocationInfo.PhysicalAddress.zipCode;
                editTextPlusFourValue.Text = myLocationInfo.PhysicalAddress.plusFour;
                editTextCityValue.Text = myLocationInfo.PhysicalAddress.city;
                editTextCountyValue.Text = myLocationInfo.PhysicalAddress.county;
            }
        }

        #region AddView
        //--------------------------------------------------------------------------
        //-----------------------Add Location View----------------------------------
        //--------------------------------------------------------------------------
        static void ShowAndSetADDView()
        {
            // The add flow starts with no confirm button. HandleNextOrDoneButtons adds one once
            // the working copy differs from the baseline. The title is the add label followed by
            // the company name from the arguments.
            myContext.ClearLeftAndRightButtons(false, true);
            myContext.ZALLENEXTitle = CompanyDetailString.LabelAddLocationFor + companyLocationDetails.companyInformation.name;            
        }
        /// <summary>
        /// Debounced confirm for both add flows, using the same one-second rule and shared
        /// timestamp as HandleConfirmEditLocation.
        /// </summary>
        private static void HandleConfirmAddLocation(object sender, EventArgs e)
        {
            if (SystemClock.ElapsedRealtime() - myLastClickTime < 1000)
            {
                return;
            }
            myLastClickTime = SystemClock.ElapsedRealtime();

            ConfirmAddLocationInfo();
        }

        /// <summary>
        /// Creates a location. It has the same validation, network check and threading as
        /// ConfirmEditLocationInfo, but POSTs, and on success opens the detail screen for the new
        /// location instead of returning a result.
        /// </summary>
        static void ConfirmAddLocationInfo()
        {
            LoadNewLocationInfo();
            string validData = LocationInfo.ValidAllData(newLocationInfo);
            if (validData == null)
            {
                if (UtilitiesHelper.CheckForNetwork(myContext))
                {
                    var progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                    new Thread(new ThreadStart(delegate
                    {
                        newCompanyLocationDetails = companyLocationDetails;
                        newCompanyLocationDetails.locationInformation = newLocationInfo;

                        // ADD_WITH_COMPANY posts the company together with the location;
                        // ADD_LOCATION_TO_COMPANY adds the location to an existing company.
                        if (companyLocationEditAction == CompanyEditActions.ADD_WITH_COMPANY.ToString())
                        {
                            postLocationResponse = CompanyDA.PostCompanyWithLocation(newCompanyLocationDetails);
                        }
                        else
                        {
                            postLocationResponse = CompanyDA.PostCompanyLocation(newCompanyLocationDetails);
                        }


                        myContext.RunOnUiThread(() =>
                        {
                            switch (postLocationResponse.Status)
                            {
                                case StatusCode.Successful:
                                    // The server's response replaces the request object, so the
                                    // new location key and names come from the server.
                                    newCompanyLocationDetails = postLocationResponse.ResponseObject;

                                    // Builds the title as "Company (Location)"; for example,
                                    // "Acme" and "Depot" give "Acme (Depot)".
                                    string titleLocation = newCompanyLocationDetails.companyInformation.name + " (" + newCompanyLocationDetails.locationInformation.name + ")";

                                    // Any detail screen that is already open is closed first, so
                                    // only the screen for the new location remains.
                                    if (LocationDetailActivity.self != null)
                                    {
                                        LocationDetailActivity.self.Finish();
                                    }
                                    // The host is finished right after, so going back from the
                                    // detail screen does not return to this form.
                                    LocationDetailActivity.SetAndStartActivity(myContext, newCompanyLocationDetails.locationInformation.locationKey, titleLocation, false, null);
                                    
                                    myContext.Finish();
                                    break;
                                case StatusCode.SerializationError:
                                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                                    break;
                                case StatusCode.NetworkError:
                                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                    break;
                                case StatusCode.ServerError:
                                    Toast.MakeText(myContext, GeneralString.LabelFeedbackServerError, ToastLength.Long).Show();
                                    break;
                                case StatusCode.AuthorizationError:
                                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                    break;
                                case StatusCode.ClientError:
                                    Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                                    break;
                                case StatusCode.PassportKeyError:
                                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                    LoginActivity.GoToLogin(myContext);
                                    break;
                                default:
                                    if (postLocationResponse.ErrorResponseObject != null)
                                    {
                                        Toast.MakeText(myContext, postLocationResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                                    }
                                    else
                                    {
                                        Toast.MakeText(myContext, postLocationResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                    }
                                    break;
                            }

                            progressDialog.Hide();
                        });
                    })).Start();
                }

            }
            else
            {
                CustomDialog.ShowAlertDialog(myContext, validData, GeneralString.LabelError).Show();
                return;
            }
        }
        #endregion


        

        #region Handlers
        /// <summary>
        /// Masks the phone number as it is typed. The handler unsubscribes before writing the
        /// masked text, because setting Text fires AfterTextChanged again and would recurse, and
        /// resubscribes afterwards.
        /// </summary>
        static void HandlePhoneChanges(object sender, AfterTextChangedEventArgs e)
        {
            string text = ZALLENEXToolBox.MaskPhoneOrMobile(e.Editable.ToString(), true);
            editTextPhoneValue.AfterTextChanged -= HandlePhoneChanges;
            editTextPhoneValue.Text = text;
            // Writing Text resets the cursor, so it is moved back to the end of the masked value.
            editTextPhoneValue.SetSelection(text.Length);
            editTextPhoneValue.AfterTextChanged += HandlePhoneChanges;
        }
        /// <summary>
        /// The same unsubscribe, rewrite and resubscribe pattern as HandlePhoneChanges, using the
        /// fax mask.
        /// </summary>
        static void HandleFaxChanges(object sender, AfterTextChangedEventArgs e)
        {
            string text = ZALLENEXToolBox.MaskFax(e.Editable.ToString(), true);
            editTextFaxValue.AfterTextChanged -= HandleFaxChanges;
            editTextFaxValue.Text = text;
            editTextFaxValue.SetSelection(text.Length);
            editTextFaxValue.AfterTextChanged += HandleFaxChanges;
        }

        /// <summary>
        /// Attaches the masking and change-tracking handlers. It runs only after the picker data
        /// has been applied, so the text filled in programmatically before then causes no change
        /// checks. Each call adds one more subscription to every field.
        /// </summary>
        static void AddHandlersAfterTextChanged()
        {
            if (editTextPhoneValue != null)
            {
                // The phone and fax fields get their mask handler before the change tracker, so
                // the comparison sees the masked text.
                editTextPhoneValue.AfterTextChanged += HandlePhoneChanges;
            }
            if (editTextFaxValue != null)
            {
                editTextFaxValue.AfterTextChanged += HandleFaxChanges;
            }

            if (editTextLocationNameValue != null)
            {
                editTextLocationNameValue.AfterTextChanged += HandleChangesInCompanyInfo;
            }
            if (editTextPhoneValue != null)
            {
                editTextPhoneValue.AfterTextChanged += HandleChangesInCompanyInfo;
            }
            if (editTextFaxValue != null)
            {
                editTextFaxValue.AfterTextChanged += HandleChangesInCompanyInfo;
            }


            if (editTextAddress1Value != null)
            {
                editTextAddress1Value.AfterTextChanged += HandleChangesInCompanyInfo;
            }
            if (editTextAddress2Value != null)
            {
                editTextAddress2Value.AfterTextChanged += HandleChangesInCompanyInfo;
            }
            if (editTextZipCodeValue != null)
            {
                editTextZipCodeValue.AfterTextChanged += HandleChangesInCompanyInfo;
            }
            if (editTextPlusFourValue != null)
            {
                editTextPlusFourValue.AfterTextChanged += HandleChangesInCompanyInfo;
            }
            if (editTextCityValue != null)
            {
                editTextCityValue.AfterTextChanged += HandleChangesInCompanyInfo;
            }
            if (editTextCountyValue != null)
            {
                editTextCountyValue.AfterTextChanged += HandleChangesInCompanyInfo;
            }

        }

        /// <summary>
        /// Maps the chosen position to managedResponseList; position 0 is the placeholder. The
        /// picker then shows the full name and the confirm button is re-evaluated.
        /// </summary>
        private static void EventItemClickManagedBy()
        {
            managedSelected = managedResponseList[spinnerManagedByHandler.GetSpinnerPosition()];
            spinnerManagedByHandler.SetSpinnerValueAndUpdatePosition(spinnerManagedByHandler.GetSpinnerPosition(), managedSelected.GetFullName());
            HandleNextOrDoneButtons();
        }

        /// <summary>
        /// Same as EventItemClickManagedBy, for the internal office list and the office name.
        /// </summary>
        private static void EventItemClickInternalOffice()
        {
            internalOfficeSelected = internalOfficeResponseList[spinnerInternalOfficeHandler.GetSpinnerPosition()];
            spinnerInternalOfficeHandler.SetSpinnerValueAndUpdatePosition(spinnerInternalOfficeHandler.GetSpinnerPosition(), internalOfficeSelected.name);
            HandleNextOrDoneButtons();
        }

        /// <summary>
        /// Handles a country pick. When it differs from the current one, existing DUNS numbers are
        /// re-masked for the new country and that country's states are reloaded.
        /// </summary>
        private static void EventItemClickCountry()
        {
            Country countrySelectedTemp = countryResponseList[spinnerCountryHandler.GetSpinnerPosition()];
            spinnerCountryHandler.SetSpinnerValueAndUpdatePosition(spinnerCountryHandler.GetSpinnerPosition(), countrySelectedTemp.name);
            // Compares references. Choosing the same list entry again does nothing but refresh the
            // buttons.
            if (countrySelected != countrySelectedTemp)
            {
                countrySelected = countryResponseList[spinnerCountryHandler.GetSpinnerPosition()];
                // The keys "181" and "32" choose the DUNS mask whose flag is true; every other
                // country uses the flag false. HandleChangesDUNS and HandleCountryResponse use the
                // same rule.
                if (countrySelected.countryKey == "181" || countrySelected.countryKey == "32")
                {
                    editTextDUNValue.AfterTextChanged -= HandleChangesDUNS;
                    // The handler is detached so that rewriting the field here does not run
                    // HandleChangesDUNS a second time.
                    editTextDUNValue.SetText(ZALLENEXToolBox.MaskDUNS(editTextDUNValue.Text, true), TextView.BufferType.Normal);
                    editTextDUNValue.AfterTextChanged += HandleChangesDUNS;
                    for (int i = 0; i < DUNSList.Count; i++)
                    {
                        DUNSList[i] = ZALLENEXToolBox.MaskDUNS(DUNSList[i], true);
                    }
                }
                else
                {
                    editTextDUNValue.AfterTextChanged -= HandleChangesDUNS;
                    editTextDUNValue.SetText(ZALLENEXToolBox.MaskDUNS(editTextDUNValue.Text, false), TextView.BufferType.Normal);
                    editTextDUNValue.AfterTextChanged += HandleChangesDUNS;

                    for (int i = 0; i < DUNSList.Count; i++)
                    {
                        DUNSList[i] = ZALLENEXToolBox.MaskDUNS(DUNSList[i], false);
                    }
                }
                // A new adapter is set so the list shows the re-masked strings.
                DUNSAdapter dunsAdapter = new DUNSAdapter(myContext, DUNSList);
                listViewDUN.Adapter = dunsAdapter;                
                listViewDUN.Divider = null;

                // Starts an asynchronous reload of the states. The call on the next line runs
                // first, while the previously selected state is still in place.
                PopulateStateSpinnersAfterSelectCountry(countrySelected.countryKey);
            }
            HandleNextOrDoneButtons();
        }

        /// <summary>
        /// Maps the chosen position to stateResponseList, where index 0 is the placeholder, and
        /// re-evaluates the confirm button.
        /// </summary>
        private static void EventItemClickState()
        {
            stateSelected = stateResponseList[spinnerStateHandler.GetSpinnerPosition()];
            spinnerStateHandler.SetSpinnerValueAndUpdatePosition(spinnerStateHandler.GetSpinnerPosition(), stateSelected.name);
            HandleNextOrDoneButtons();
        }

        /// <summary>
        /// Shared AfterTextChanged handler for all plain text fields. Any edit re-runs the change
        /// check.
        /// </summary>
        private static void HandleChangesInCompanyInfo(object sender, AfterTextChangedEventArgs e)
        {
            HandleNextOrDoneButtons();
        }

        /// <summary>
        /// Shows or hides the confirm button. It copies the views into the working copy and
        /// compares it with the baseline through IsEqualTo_ByJSON. When equal, the right-hand
        /// buttons are cleared. When different, they are cleared and one confirm button is added,
        /// wired to the add or edit handler.
        /// </summary>
        static void HandleNextOrDoneButtons()
        {
            // This is the only place besides the confirm methods that refreshes the working copy,
            // so the comparison always reflects the views.
            LoadNewLocationInfo();
            if (newLocationInfo != null)
            {
                if (myLocationInfo.IsEqualTo_ByJSON(newLocationInfo))
                {
                    myContext.ClearLeftAndRightButtons(false, true);
                }
                else
                {
                    // Clearing before adding keeps repeated calls from stacking several confirm
                    // buttons.
                    myContext.ClearLeftAndRightButtons(false, true);
                    // Only the two add actions get the add handler. Both edit actions, including
                    // EDIT_WITH_COMPANY, get the edit handler.
                    if (companyLocationEditAction == CompanyEditActions.ADD_WITH_COMPANY.ToString() ||
                        companyLocationEditAction == CompanyEditActions.ADD_LOCATION_TO_COMPANY.ToString())
                    {
                        myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), HandleConfirmAddLocation, myContext));
                    }
                    else
                    {
                        myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), HandleConfirmEditLocation, myContext));
                    }
                }
            }
        }

        /// <summary>
        /// Masks the DUNS entry as it is typed, using the country currently shown in the country
        /// picker. It needs countryResponseList to be loaded first.
        /// </summary>
        static void HandleChangesDUNS(object sender, AfterTextChangedEventArgs e)
        {
            if (countryResponseList[spinnerCountryHandler.GetSpinnerPosition()].countryKey == "181" || countryResponseList[spinnerCountryHandler.GetSpinnerPosition()].countryKey == "32")
            {
                editTextDUNValue.AfterTextChanged -= HandleChangesDUNS;
                editTextDUNValue.Text = ZALLENEXToolBox.MaskDUNS(editTextDUNValue.Text, true);
                editTextDUNValue.AfterTextChanged += HandleChangesDUNS;
                // The cursor is moved to the end because rewriting the text resets it.
                editTextDUNValue.SetSelection(editTextDUNValue.Text.Length);
            }
            else
            {
                editTextDUNValue.AfterTextChanged -= HandleChangesDUNS;
                editTextDUNValue.SetText(ZALLENEXToolBox.MaskDUNS(editTextDUNValue.Text, false), TextView.BufferType.Normal);
                editTextDUNValue.AfterTextChanged += HandleChangesDUNS;
                editTextDUNValue.SetSelection(editTextDUNValue.Text.Length);
            }
        }
        #endregion Handlers


        #region Methods

        /// <summary>
        /// Copies every view and picker selection into the working copy. It runs before each
        /// comparison and each confirm, so the working copy never keeps stale values.
        /// </summary>
        static void LoadNewLocationInfo()
        {
            newLocationInfo.SetLocationName(editTextLocationNameValue.Text);
            newLocationInfo.SetPhone(editTextPhoneValue.Text);
            newLocationInfo.SetFax(editTextFaxValue.Text);
            // The selections are the response-list entries, so an untouched picker contributes the
            // placeholder or the matched entry chosen by the response handler.
            newLocationInfo.SetUserLocationManager(managedSelected);
            newLocationInfo.internalOffice = internalOfficeSelected;
            // The selected keys may include the placeholder key "0"; GetOfficesByKeys receives the
            // full list, placeholder included.
            newLocationInfo.sharedOffices = LocationDA.GetOfficesByKeys(sharedOfficeResponseList, sharedOfficesListSelectedKeys);

            // The country is read from the picker position rather than from countrySelected.
            newLocationInfo.PhysicalAddress.country = countryResponseList[spinnerCountryHandler.GetSpinnerPosition()];
            newLocationInfo.PhysicalAddress.address1 = editTextAddress1Value.Text;
            newLocationInfo.PhysicalAddress.address2 = editTextAddress2Value.Text;
            newLocationInfo.PhysicalAddress.zipCode = editTextZipCodeValue.Text;
            newLocationInfo.PhysicalAddress.plusFour = editTextPlusFourValue.Text;
            newLocationInfo.PhysicalAddress.city = editTextCityValue.Text;
            newLocationInfo.PhysicalAddress.county = editTextCountyValue.Text;
            // The state is copied only when a state list has loaded and the country picker has a
            // non-negative position. Otherwise the working copy keeps the state it already held.
            if (stateResponseList.Count > 0 && spinnerCountryHandler.GetSpinnerPosition() >= 0)
            {
                newLocationInfo.PhysicalAddress.state = stateSelected;
            }
            // The DUNS numbers are stored in their masked form.
            newLocationInfo.SetDUNS(DUNSList);            
        }

        /// <summary>
        /// Loads all picker data on one worker thread, in order: managers, shared offices, internal
        /// offices, countries and then states. It applies the results on the UI thread and finally
        /// attaches the text handlers. Without a network nothing loads and the pickers stay empty.
        /// </summary>
        static void PopulateSpinners()
        {
            if (UtilitiesHelper.CheckForNetwork(myContext))
            {
                var progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                new Thread(new ThreadStart(delegate
                {
                    managedResponse = LocationDA.GetCompanyLocationManagers();
                    // Shared and internal offices come from two separate GetOffices calls, each
                    // stored in its own response.
                    sharedOfficeResponse = InternalOfficeDA.GetOffices();
                    internalOfficeResponse = InternalOfficeDA.GetOffices();
                    countryResponse = CountryDA.GetCountries();
                    // States are fetched for the location's country when it has a non-empty key,
                    // and for key "181" otherwise. This matches HandleCountryResponse, which puts
                    // that country first and selects it by default.
                    if (!string.IsNullOrEmpty(myLocationInfo.PhysicalAddress.country != null ? myLocationInfo.PhysicalAddress.country.countryKey : string.Empty))
                    {
                        stateResponse = CountryDA.GetCountryStates(myLocationInfo.PhysicalAddress.country.countryKey);
                    }
                    else
                    {
                        stateResponse = CountryDA.GetCountryStates("181");
                    }

                    // The handlers apply the responses to the views, so they run on the UI thread.
                    // The text handlers are attached only after all of them, so the programmatic
                    // setup does not run the change check.
                    myContext.RunOnUiThread(() =>
                    {
                        HandleManagedResponse();
                        HandleInternalOfficeResponse();
                        HandleSharedOfficeResponse();
                        HandleCountryResponse();
                        HandleStateResponse();

                        AddHandlersAfterTextChanged();

                        progressDialog.Hide();
                    });
                })).Start();
            }
        }

        /// <summary>
        /// Reloads only the states after a country change, then re-attaches the text handlers.
        /// Without a network the previous state list stays.
        /// </summary>
        static void PopulateStateSpinnersAfterSelectCountry(string countryKeySelected)
        {
            if (UtilitiesHelper.CheckForNetwork(myContext))
            {
                var progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                new Thread(new ThreadStart(delegate
                {
                    stateResponse = CountryDA.GetCountryStates(countryKeySelected);

                    myContext.RunOnUiThread(() =>
                    {
                        HandleStateResponse();

                        AddHandlersAfterTextChanged();

                        progressDialog.Hide();
                    });
                })).Start();
            }
        }

        /// <summary>
        /// Applies the manager response. On success it puts a placeholder at index 0, loads the
        /// picker with names in list order, and selects the location's manager, or the placeholder
        /// when there is none. Other statuses hide the picker or show a toast.
        /// </summary>
        static void HandleManagedResponse()
        {
            switch (managedResponse.Status)
            {
                case StatusCode.Successful:
                    managedResponseList = managedResponse.ResponseObject;

                    // The placeholder has key "0" and uses the select prompt as its first name, so
                    // GetFullName shows the prompt in the picker.
                    UserLocationManager emptyLocationManager = new UserLocationManager();
                    emptyLocationManager.UserKey = "0";
                    emptyLocationManager.middleName = string.Empty;
                    emptyLocationManager.lastName = string.Empty;
                    emptyLocationManager.username = string.Empty;
                    emptyLocationManager.email = string.Empty;
                    emptyLocationManager.firstName = CompanyDetailString.LabelSelectManaged;
                    // Inserting at 0 shifts the server entries by one, so a picker position always
                    // equals its list index.
                    managedResponseList.Insert(0, emptyLocationManager);

                    managedNamesList = new List<string>();
                    foreach (var item in managedResponseList)
                    {
                        managedNamesList.Add(item.GetFullName());
                    }
                    spinnerManagedByHandler.LoadSpinner(myContext, managedNamesList);

                    // A location without a manager gets the placeholder in both the baseline and
                    // the working copy, so the comparison does not see a change the user never
                    // made.
                    if (string.IsNullOrEmpty(myLocationInfo.UserLocationManager?.UserKey))
                    {
                        managedSelected = managedResponseList[0];
                        myLocationInfo.SetUserLocationManager(managedSelected);
                        newLocationInfo.SetUserLocationManager(managedSelected);
                        spinnerManagedByHandler.SetSpinnerValueAndUpdatePosition(0, managedSelected.GetFullName());
                    }
                    else
                    {
                        // The loop has no break, so if several entries share the key, the last one
                        // wins. If none matches, managedSelected keeps its earlier value.
                        for (int i = 0; i < managedResponseList.Count; i++)
                        {
                            if (managedResponseList[i].UserKey == myLocationInfo.UserLocationManager.UserKey)
                            {
                                managedSelected = managedResponseList[i];
                                spinnerManagedByHandler.SetSpinnerValueAndUpdatePosition(i, managedSelected.GetFullName());
                            }
                        }
                    }
                    break;

                // NotFound hides the picker and turns the label into a "no managers" message.
                case StatusCode.NotFound:
                    spinnerManagedByHandler.SetSpinnerVisibility(ViewStates.Gone);
                    textViewManagedByTitle.Text = CompanyDetailString.LabelThereAreNoManagersToShow;
                    break;
                case StatusCode.SerializationError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                    break;
                case StatusCode.NetworkError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;
                case StatusCode.ServerError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackServerError, ToastLength.Long).Show();
                    break;
                case StatusCode.PassportKeyError:
                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                    LoginActivity.GoToLogin(myContext);
                    break;
                case StatusCode.AuthorizationError:
                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                    break;
                case StatusCode.ClientError:
                    Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                    break;
                // Any status not listed above shows the network-error text.
                default:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;
            }
        }

        /// <summary>
        /// Applies the internal office response the same way as HandleManagedResponse: placeholder
        /// with key "0" at index 0, picker names in list order, then the location's office or the
        /// placeholder.
        /// </summary>
        static void HandleInternalOfficeResponse()
        {
            switch (internalOfficeResponse.Status)
            {
                case StatusCode.Successful:
                    internalOfficeResponseList = internalOfficeResponse.ResponseObject;

                    InternalOffice emptyInternalOffice = new InternalOffice();
                    emptyInternalOffice.selected = false;
                    emptyInternalOffice.internalOfficeKey = "0";
                    emptyInternalOffice.name = CompanyDetailString.LabelSelectInternalOffice;
                    internalOfficeResponseList.Insert(0, emptyInternalOffice);

                    internalOfficeNamesList = new List<string>();
                    foreach (var item in internalOfficeResponseList)
                    {
                        internalOfficeNamesList.Add(item.name);
                    }
                    spinnerInternalOfficeHandler.LoadSpinner(myContext, internalOfficeNamesList);

                    // A null office or an empty key both count as "no office". The placeholder is
                    // then written into the baseline and the working copy so that they stay equal.
                    if (string.IsNullOrEmpty(myLocationInfo.internalOffice != null ? myLocationInfo.internalOffice.internalOfficeKey : string.Empty))
                    {

                        internalOfficeSelected = internalOfficeResponseList[0];
                        myLocationInfo.SetInternalOffice(internalOfficeSelected.internalOfficeKey, internalOfficeSelected.name);
                        newLocationInfo.SetInternalOffice(internalOfficeSelected.internalOfficeKey, internalOfficeSelected.name);
                        spinnerInternalOfficeHandler.SetSpinnerValueAndUpdatePosition(0, internalOfficeSelected.name);
                    }
                    else
                    {
                        for (int i = 0; i < internalOfficeResponseList.Count; i++)
                        {
                            if (internalOfficeResponseList[i].internalOfficeKey == myLocationInfo.internalOffice.internalOfficeKey)
                            {
                                internalOfficeSelected = internalOfficeResponseList[i];
                                spinnerInternalOfficeHandler.SetSpinnerValueAndUpdatePosition(i, internalOfficeSelected.name);
                            }
                        }
                    }
                    break;

                case StatusCode.NotFound:
                    spinnerInternalOfficeHandler.SetSpinnerVisibility(ViewStates.Gone);
                    textViewInternalOfficeTitle.Text = CompanyDetailString.LabelThereAreNoInternalOfficeToShow;
                    break;
                case StatusCode.SerializationError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                    break;
                case StatusCode.NetworkError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;
                case StatusCode.ServerError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackServerError, ToastLength.Long).Show();
                    break;
                case StatusCode.PassportKeyError:
                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                    LoginActivity.GoToLogin(myContext);
                    break;
                case StatusCode.AuthorizationError:
                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                    break;
                default:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;
            }
        }

        /// <summary>
        /// Applies the country response. It reorders the list, loads the picker, selects the
        /// location's country or the first entry, and rebuilds DUNSList from the baseline masked
        /// for that country.
        /// </summary>
        static void HandleCountryResponse()
        {
            switch (countryResponse.Status)
            {
                case StatusCode.Successful:
                    countryResponseList = countryResponse.ResponseObject;

                    // The entries with keys "181" and "32" are inserted at the front and a
                    // separator at index 2. Insert does not remove them from their old places, so
                    // they appear twice. Server order [A, k181, B, k32] becomes [k181, k32, sep,
                    // A, k181, B, k32].
                    Country countryUSA = CountryDA.FindCountryByKey(countryResponseList, "181");
                    countryResponseList.Insert(0, countryUSA);
                    
                    Country countryColombia = CountryDA.FindCountryByKey(countryResponseList, "32");
                    countryResponseList.Insert(1, countryColombia);
                    
                    // The separator has key "0" and is an ordinary entry, so the user can pick it.
                    Country emptyCountry = new Country();
                    emptyCountry.countryKey = "0";
                    emptyCountry.name = "------";
                    emptyCountry.code ="0";
                    emptyCountry.phoneCode = "0";
                    countryResponseList.Insert(2, emptyCountry);

                    // The names are built after the reordering, so picker positions match
                    // countryResponseList indices.
                    countryNamesList = new List<string>();
                    foreach (var item in countryResponseList)
                    {
                        countryNamesList.Add(item.name);
                    }
                    
                    spinnerCountryHandler.LoadSpinner(myContext, countryNamesList);

                    // With no country key, index 0 (the "181" entry) is selected and written into
                    // both the baseline and the working copy, so no change is detected.
                    if (string.IsNullOrEmpty(myLocationInfo.PhysicalAddress.country != null ? myLocationInfo.PhysicalAddress.country.countryKey : string.Empty))
                    {
                        countrySelected = countryResponseList[0];
                        myLocationInfo.PhysicalAddress.country = countrySelected;
                        newLocationInfo.PhysicalAddress.country = countrySelected;
                        spinnerCountryHandler.SetSpinnerValueAndUpdatePosition(0, countrySelected.name);

                    }
                    else
                    {
                        // The loop has no break, so for a key that was moved to the top, the later
                        // duplicate is the one selected. In the example above, key "181" ends at
                        // index 4, not 0.
                        for (int i = 0; i < countryResponseList.Count; i++)
                        {
                            if (countryResponseList[i].countryKey == myLocationInfo.PhysicalAddress.country.countryKey)
                            {
                                countrySelected = countryResponseList[i];
                                myLocationInfo.PhysicalAddress.country = countryResponseList[i];
                                newLocationInfo.PhysicalAddress.country = countryResponseList[i];
                                spinnerCountryHandler.SetSpinnerValueAndUpdatePosition(i, countrySelected.name);
                            }
                        }
                    }

                    // DUNSList is rebuilt from the baseline, which replaces any DUNS edits made
                    // before the countries loaded.
                    DUNSList = ZALLENEXToolBox.CloneByJson<List<string>>(myLocationInfo.duns);
                    
                    // Masks with the flag true for keys "181" and "32" and false for other keys,
                    // the same rule HandleChangesDUNS uses when typing.
                    if (countrySelected.countryKey == "181" || countrySelected.countryKey == "32")
                    {                        
                        for (int i = 0; i < DUNSList.Count; i++)
                        {
                            DUNSList[i] = ZALLENEXToolBox.MaskDUNS(DUNSList[i], true);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < DUNSList.Count; i++)
                        {
                            DUNSList[i] = ZALLENEXToolBox.MaskDUNS(DUNSList[i], false);
                        }
                    }

                    // A new adapter is needed for the rebuilt list. The list's height is not
                    // changed here.
                    DUNSAdapter dunsAdapter = new DUNSAdapter(myContext, DUNSList);
                    listViewDUN.Adapter = dunsAdapter;
                    listViewDUN.Divider = null;
                    break;

                // NotFound hides the country picker and turns the label into a "no countries"
                // message.
                case StatusCode.NotFound:
                    spinnerCountryHandler.SetSpinnerVisibility(ViewStates.Gone);
                    textViewCountryTitle.Text = CompanyDetailString.LabelThereAreNoCountryToShow;
                    break;

                case StatusCode.SerializationError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                    break;

                case StatusCode.NetworkError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;

                case StatusCode.ServerError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackServerError, ToastLength.Long).Show();
                    break;

                case StatusCode.AuthorizationError:
                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                    break;

                case StatusCode.ClientError:
                    Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                    break;

                case StatusCode.PassportKeyError:
                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                    LoginActivity.GoToLogin(myContext);
                    break;

                // Unlisted statuses show the server message when present, otherwise the status
                // name followed by the error label.
                default:
                    if (countryResponse.ErrorResponseObject != null)
                    {
                        Toast.MakeText(myContext, countryResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(myContext, countryResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies a state response, both on first load and after each country change. On success
        /// it shows the picker again, puts a placeholder at index 0, and selects the location's
        /// state if it is in the new list, otherwise the placeholder.
        /// </summary>
        static void HandleStateResponse()
        {
            switch (stateResponse.Status)
            {
                case StatusCode.Successful:
                    // Restores the picker and label, because an earlier NotFound for another
                    // country may have hidden the picker and replaced the label.
                    spinnerStateHandler.SetSpinnerVisibility(ViewStates.Visible);
                    textViewStateTitle.Text = GeneralString.LabelState;

                    stateResponseList = stateResponse.ResponseObject;

                    State emptyState = new State();
                    emptyState.stateKey = "0";
                    emptyState.name = CompanyDetailString.LabelSelectState;
                    emptyState.code = "0";
                    emptyState.phoneCode = "0";
                    // The placeholder has key "0" and sits at index 0, keeping picker positions
                    // equal to list indices.
                    stateResponseList.Insert(0, emptyState);

                    stateNamesList = new List<string>();
                    foreach (var item in stateResponseList)
                    {
                        stateNamesList.Add(item.name);
                    }

                    spinnerStateHandler.LoadSpinner(myContext, stateNamesList);

                    // With no state key, the placeholder is written into both copies so that the
                    // comparison stays equal.
                    if (string.IsNullOrEmpty(myLocationInfo.PhysicalAddress.state != null ? myLocationInfo.PhysicalAddress.state.stateKey : string.Empty))
                    {
                        stateSelected = stateResponseList[0];
                        myLocationInfo.PhysicalAddress.state = stateSelected;
                        newLocationInfo.PhysicalAddress.state = stateSelected;
                        spinnerStateHandler.SetSpinnerValueAndUpdatePosition(0, stateSelected.name);
                    }
                    else
                    {
                        // Defaults to the placeholder first, so a state missing from the newly
                        // loaded country's list leaves the picker on the prompt. The old state
                        // stays in the baseline.
                        stateSelected = stateResponseList[0];
                        spinnerStateHandler.SetSpinnerValueAndUpdatePosition(0, stateSelected.name);
                        // A match replaces the baseline's and the working copy's state with the
                        // list entry, keeping them equal. Without a break, the last match wins.
                        for (int i = 0; i < stateResponseList.Count; i++)
                        {
                            if (stateResponseList[i].stateKey == myLocationInfo.PhysicalAddress.state.stateKey)
                            {
                                stateSelected = stateResponseList[i];
                                myLocationInfo.PhysicalAddress.state = stateResponseList[i];
                                newLocationInfo.PhysicalAddress.state = stateResponseList[i];
                                spinnerStateHandler.SetSpinnerValueAndUpdatePosition(i, stateSelected.name);
                            }
                        }
                    }
                    break;

                // NotFound hides the state picker and shows a "no states" message in its label;
                // the next successful load undoes this.
                case StatusCode.NotFound:
                    spinnerStateHandler.SetSpinnerVisibility(ViewStates.Gone);
                    textViewStateTitle.Text = CompanyDetailString.LabelThereAreNoStateToShow;
                    break;

                case StatusCode.SerializationError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                    break;

                case StatusCode.NetworkError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;

                case StatusCode.ServerError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackServerError, ToastLength.Long).Show();
                    break;

                case StatusCode.PassportKeyError:
                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                    LoginActivity.GoToLogin(myContext);
                    break;

                case StatusCode.AuthorizationError:
                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                    break;

                default:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;
            }
        }

        /// <summary>
        /// Applies the shared office response. It adds a select-all placeholder, seeds the ticked
        /// keys from the baseline, shows the summary and makes the summary open the dialog.
        /// </summary>
        static void HandleSharedOfficeResponse()
        {
            switch (sharedOfficeResponse.Status)
            {
                case StatusCode.Successful:
                    sharedOfficeResponseList = sharedOfficeResponse.ResponseObject;

                    // The adapter is created before the placeholder is inserted. The dialog code
                    // assumes its rows line up with sharedOfficeResponseList positions,
                    // placeholder included.
                    sharedOfficeAdapter = new GetSharedOfficeListAdapter(myContext, sharedOfficeResponseList);

                    InternalOffice emptyLocationSharedOffice = new InternalOffice();
                    emptyLocationSharedOffice.selected = false;
                    emptyLocationSharedOffice.internalOfficeKey = "0";
                    emptyLocationSharedOffice.name = GeneralString.LabelSelectAll;
                    // Index 0 is the select-all row. HandleDialogListViewItemClick treats position
                    // 0 as "toggle all".
                    sharedOfficeResponseList.Insert(0, emptyLocationSharedOffice);


                    // Always a new list. When the baseline has no shared offices it stays empty,
                    // and the summary shows the select prompt.
                    sharedOfficesListSelectedKeys = new List<string>();
                    if (myLocationInfo.sharedOffices.Count != 0)
                    {
                        foreach (var item in myLocationInfo.sharedOffices)
                        {
                            sharedOfficesListSelectedKeys.Add(item.internalOfficeKey);
                        }
                    }

                    SetSharedOfficeTextToShow();
                    // The click handler is attached only after a successful load, so the dialog
                    // cannot open without data.
                    textViewSharedOfficesValueSelected.Click += ShowAlertDialogCustom;
                    break;

                case StatusCode.NotFound:
                    textViewSharedOfficesValueSelected.Text = CompanyDetailString.LabelThereAreNoSharedOfficeToShow;
                    break;
                case StatusCode.SerializationError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                    break;
                case StatusCode.NetworkError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;
                case StatusCode.ServerError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackServerError, ToastLength.Long).Show();
                    break;
                case StatusCode.PassportKeyError:
                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                    LoginActivity.GoToLogin(myContext);
                    break;
                case StatusCode.AuthorizationError:
                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                    break;
                case StatusCode.ClientError:
                    Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                    break;
                default:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                    break;
            }
        }

        /// <summary>
        /// Opens the shared office dialog. It rebuilds the dialog around the reused content view,
        /// sets multi-choice mode, ticks the rows whose adapter item id matches a selected key, and
        /// wires the row and OK handlers.
        /// </summary>
        static void ShowAlertDialogCustom(object sender, EventArgs e)
        {
            // A new builder each time, because the content view is moved into a new dialog.
            dialog_Builder = new Android.App.AlertDialog.Builder(myContext);

            // Android lets a view have only one parent, so the view must be removed from the
            // previous dialog before SetView. Otherwise showing the dialog throws.
            var parent = (ViewGroup)viewCustomDialogComplete.Parent;
            if (parent != null)
                parent.RemoveView(viewCustomDialogComplete);

            dialog_Builder.SetView(viewCustomDialogComplete);
            // The dialog cannot be dismissed with back or an outside tap. The summary and buttons
            // are refreshed only through the OK button.
            dialog_Builder.SetCancelable(false);
            dialog_titleView.Text = CompanyDetailString.LabelSelectSharedOffice;
            dialog_listViewItems.ChoiceMode = ChoiceMode.Multiple;

            dialog_listViewItems.Adapter = sharedOfficeAdapter;
            // Ticks are set from the key list on every opening, so the dialog reflects the current
            // selection rather than the last ticks shown.
            for (int i = 0; i < dialog_listViewItems.Count; i++)
            {
                // The adapter's item id is turned into text and compared with the string keys, so
                // the ids must match the office keys.
                string itemId = sharedOfficeAdapter.GetItemId(i).ToString();
                if (sharedOfficesListSelectedKeys.Contains(itemId))
                {
                    dialog_listViewItems.SetItemChecked(i, true);
                }
                else
                {
                    dialog_listViewItems.SetItemChecked(i, false);
                }
            }

            // Show is called before the row handler is wired, and the reference is kept so the OK
            // handler can dismiss this dialog.
            dialog_WithListView = dialog_Builder.Show();
            // Removing before adding leaves exactly one row-click subscription, however many times
            // the dialog opens.
            dialog_listViewItems.ItemClick -= HandleDialogListViewItemClick;
            dialog_listViewItems.ItemClick += HandleDialogListViewItemClick;

            // OK updates the summary, closes the dialog if it is still showing, and re-runs the
            // change check so the confirm button reflects the new selection.
            dialog_button1.Click += delegate
            {
                SetSharedOfficeTextToShow();

                if (dialog_WithListView.IsShowing)
                {
                    dialog_WithListView.Dismiss();
                }

                HandleNextOrDoneButtons();
            };
        }

        /// <summary>
        /// Keeps sharedOfficesListSelectedKeys in step with the ticks. Row 0 toggles every row.
        /// Other rows toggle one key and add or remove "0" so that it is present exactly when all
        /// real offices are ticked.
        /// </summary>
        static void HandleDialogListViewItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string officeKey = sharedOfficeResponseList[e.Position].internalOfficeKey;
            // For 4 rows (the placeholder plus A, B, C) with keys {A}: count 1 is not 4, so every
            // key including "0" is added and every row ticked. A second tap sees 4 equal to 4 and
            // clears everything.
            if (e.Position == 0)
            {
                bool selected = false;
                // The comparison counts the placeholder key, so only a full selection including
                // "0" is treated as "all selected".
                if (sharedOfficesListSelectedKeys.Count != sharedOfficeResponseList.Count)
                {
                    selected = true;
                }
                sharedOfficesListSelectedKeys.Clear();
                int pos = 0;
                foreach (var item in sharedOfficeResponseList)
                {
                    if (selected)
                    {
                        sharedOfficesListSelectedKeys.Add(item.internalOfficeKey);
                    }

                    dialog_listViewItems.SetItemChecked(pos, selected);
                    pos++;
                }
            }
            else
            {
                // Unticking with {0,A,B,C} and 4 rows: count 4 is not 3, so "0" is removed and row
                // 0 unticked, then B is removed, leaving {A,C}.
                if (sharedOfficesListSelectedKeys.Contains(officeKey))
                {
                    // If the keys hold exactly the real offices without "0" (3 of 3), there is no
                    // "0" to remove, so only the office key goes.
                    if (sharedOfficesListSelectedKeys.Count != sharedOfficeResponseList.Count - 1)
                    {
                        sharedOfficesListSelectedKeys.Remove("0");
                        dialog_listViewItems.SetItemChecked(0, false);
                    }
                    sharedOfficesListSelectedKeys.Remove(officeKey);
                }
                else
                {
                    // Ticking with {A,B} and 4 rows: adding C makes 3, which equals 4 minus 1, so
                    // "0" is added and row 0 ticked, giving {A,B,C,0}.
                    sharedOfficesListSelectedKeys.Add(officeKey);
                    if (sharedOfficesListSelectedKeys.Count == sharedOfficeResponseList.Count - 1)
                    {
                        sharedOfficesListSelectedKeys.Add("0");
                        dialog_listViewItems.SetItemChecked(0, true);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the shared office summary. With no keys it shows the prompt between dashes. With
        /// one key it shows that office's name, looked up in the full list. Otherwise it shows a
        /// count followed by the "selected" label.
        /// </summary>
        static void SetSharedOfficeTextToShow()
        {
            if (sharedOfficesListSelectedKeys.Count == 0)
            {
                textViewSharedOfficesValueSelected.Text = "-- " + CompanyDetailString.LabelSelectSharedOffice + " --";
            }
            else if (sharedOfficesListSelectedKeys.Count == 1)
            {
                // A single key can only be a real office. "0" is added only together with all real
                // offices, so it never appears on its own.
                InternalOffice selectedOffice = InternalOfficeDA.FindOfficeByKey(sharedOfficeResponseList, sharedOfficesListSelectedKeys[0]);
                textViewSharedOfficesValueSelected.Text = selectedOffice.name;
            }
            else if (sharedOfficesListSelectedKeys.Contains("0"))
            {
                // The placeholder key is not counted: {0,A,B,C} shows "3" followed by the label.
                textViewSharedOfficesValueSelected.Text = (sharedOfficesListSelectedKeys.Count - 1).ToString() + " " + GeneralString.LabelSelected;
            }
            else
            {
                textViewSharedOfficesValueSelected.Text = sharedOfficesListSelectedKeys.Count.ToString() + " " + GeneralString.LabelSelected;
            }
        }
        

        /// <summary>
        /// Rejects a blank entry or one already in DUNSList. The check compares whole strings, so a
        /// duplicate is caught only if it has the same masked form.
        /// </summary>
        public static bool ValidateDUN()
        {
            bool ret = true;
            if (string.IsNullOrWhiteSpace(editTextDUNValue.Text) || DUNSList.Contains(editTextDUNValue.Text))
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Adds the typed DUNS number, rebinds the list, grows its height by 0.7 of the entry
        /// field's height, then clears the field, hides the keyboard and re-runs the change check.
        /// Blank input does nothing.
        /// </summary>
        public static void AddDUN()
        {
            if (!string.IsNullOrWhiteSpace(editTextDUNValue.Text))
            {
                string dunValueText = editTextDUNValue.Text;
                DUNSList.Add(dunValueText);
                DUNSAdapter dunsAdapter = new DUNSAdapter(myContext, DUNSList);
                listViewDUN.Adapter = dunsAdapter;
                listViewDUN.Divider = null;

                // The growth is based on the current measured heights. For a 120 px list and a 50
                // px field, the new height is 120 + 35 = 155 px.
                int heightItems = Convert.ToInt32(listViewDUN.Height + editTextDUNValue.Height * 0.7);

                LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(
                    LinearLayout.LayoutParams.MatchParent,
                     heightItems
                );
                listViewDUN.LayoutParameters = param;
                // Clearing the field fires HandleChangesDUNS, which masks the now empty text.
                editTextDUNValue.Text = string.Empty;
                UtilitiesHelper.DismissKeyboard_RelatedWithEditText(myContext, editTextDUNValue);

                HandleNextOrDoneButtons();
            }
        }
        /// <summary>
        /// Removes a DUNS entry using the row index that the adapter stores as text in the view
        /// holder. It rebinds the list and shrinks it by the same 0.7 field-height step that AddDUN
        /// adds.
        /// </summary>
        public static void RemoveDUN(DUNSAdapter.ViewHolder viewToRemove)
        {
            // The index must be a valid integer within DUNSList. Convert.ToInt32 throws on text
            // that is not a number, and RemoveAt throws when the index is out of range.
            DUNSList.RemoveAt(Convert.ToInt32(viewToRemove.position.Text));
            DUNSAdapter dunsAdapter = new DUNSAdapter(myContext, DUNSList);
            listViewDUN.Adapter = dunsAdapter;            
            listViewDUN.Divider = null;

            // Reverses the AddDUN growth: a 155 px list with a 50 px field goes back to 155 - 35 =
            // 120 px.
            int heightItems = Convert.ToInt32(listViewDUN.Height - editTextDUNValue.Height * 0.7);

            LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(
                LinearLayout.LayoutParams.MatchParent,
                 heightItems
            );
            listViewDUN.LayoutParameters = param;

            HandleNextOrDoneButtons();
        }

        /// <summary>
        /// Posted to the DUNS list by PopulateLocationViews so that it runs after layout, when the
        /// list's Height has been measured.
        /// </summary>
        class MyRunnable : Java.Lang.Object, Java.Lang.IRunnable
        {
            public void Run()
            {
                // Multiplies the measured height by the baseline's DUNS count. A list measured at
                // 60 px with 3 numbers becomes 180 px tall.
                int heightItems = listViewDUN.Height * myLocationInfo.duns.Count;

                LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(
                    LinearLayout.LayoutParams.MatchParent,
                     heightItems
                );
                listViewDUN.LayoutParameters = param;
            }
        }
        #endregion



        /// <summary>
        /// Used by EDIT_WITH_COMPANY. It fetches the full details for the location key on a worker
        /// thread. On success it replaces the arguments' details, baseline and working copy, and
        /// then runs the same steps as EDIT_LOCATION. Without a network nothing loads.
        /// </summary>
        static void GetAndSetFullLocationInfo(string locationId)
        {
            if (UtilitiesHelper.CheckForNetwork(myContext))
            {
                var progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                new Thread(new ThreadStart(delegate
                {
                    // The server is called only for a non-null key; otherwise the switch below
                    // reads whatever companyLocationDetailResponse already holds.
                    if (locationId != null)
                    {
                        companyLocationDetailResponse = LocationDA.GetCompanyLocationDetails(locationId);
                    }

                    myContext.RunOnUiThread(() =>
                    {
                        switch (companyLocationDetailResponse.Status)
                        {
                            case StatusCode.Successful:
                                // The baseline and the working copy are rebuilt from the fetched
                                // data before any view is filled, so later comparisons use the
                                // server's version.
                                companyLocationDetails = companyLocationDetailResponse.ResponseObject;
                                myLocationInfo = companyLocationDetails.locationInformation;
                                newLocationInfo = ZALLENEXToolBox.CloneByJson<LocationInfo>(myLocationInfo);
                                ShowAndSetEDITView();
                                PopulateLocationViews();
                                PopulateSpinners();
                                break;
                            case StatusCode.SerializationError:
                                Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                                break;
                            case StatusCode.NetworkError:
                                Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                break;
                            case StatusCode.ServerError:
                                Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                break;
                            case StatusCode.PassportKeyError:
                                Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                LoginActivity.GoToLogin(myContext);
                                break;
                            default:
                                // ?? binds more loosely than +, so the fallback is the whole
                                // "status name followed by the error label" text, used when the
                                // error object or its message is null.
                                Toast.MakeText(myContext, companyLocationDetailResponse.ErrorResponseObject?.message ?? companyLocationDetailResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                break;
                        }

                        progressDialog.Hide();
                    });
                })).Start();
            }
        }
    }
}
