/*
 * Drives a screen for adding or editing a company's details. OnCreateView reads an edit action and
 * a JSON-serialized CompanyLocationDetails from Arguments, binds the views, and keeps two copies
 * of the company: the loaded baseline in myCompanyInfo and a working copy in newCompanyInfo.
 * LoadCompanyInfoViews then shows the ADD or EDIT layout and loads qualifications and
 * organizations on a worker thread. After that load, every edit is copied into the working copy by
 * LoadNewCompanyInfo. HandleNextOrDoneButtons compares the working copy with the baseline as JSON
 * and shows a toolbar button only when they differ. In ADD mode that button opens
 * LocationEditFragment, and picking a potential duplicate opens it for the existing company; in
 * EDIT mode it patches the company on the server and returns the result to the calling activity.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using TalriTix.Core;
using TalriTix.Core.DataAccess;
using TalriTix.Core.ViewModels.Common;
using TalriTix.Core.ViewModels.Global;
using TalriTix.Droid.Utilities.Toolbars;
using CheckBox = Android.Widget.CheckBox;
using TextView = Android.Widget.TextView;
using Android.Support.V4.App;

namespace TalriTix.Droid
{
    /// <summary>
    /// Views and screen state live in static fields, so each OnCreateView overwrites what an
    /// earlier instance stored. The nested dismiss listener reaches buttonView through these fields
    /// without holding a fragment reference.
    /// </summary>
    public class CompanyEditFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// The inflated layout that OnCreateView returns to the fragment manager.
        /// </summary>
        View rootView;
        static RelativeLayout relativeLayoutCompanyEditContainer;
        static LinearLayout linearLayoutBasicCompanyInfo;
        static LinearLayout linearLayoutSecundaryCompanyInfo;
        static LinearLayout linearLayoutCheckBoxes;
        static TextView textViewHeaderCompanyInfo;
        static TextView textViewSubTitleCompanyName;
        static TextView textViewSubTitleWebSite;
        static TextView textViewSubHeaderFEIN;
        static TextView textViewSubHeaderExpirationDate;
        static TextView textViewSubHeaderContractLimit;
        static TextView textViewSubHeaderOrganization;
        static TextView textViewSubHeaderQualifications;
        static CheckBox checkBoxDoNotUse;
        static CheckBox checkBoxOutOfBusiness;
        public static EditText editTextCompanyName;
        public static EditText editTextWebSite;
        public static EditText editTextFEIN;
        public static EditText editTextContractLimit;
        public static TextView textViewExpirationDateValue;
        public static Android.Widget.Toolbar toolbarEdit;
        /// <summary>
        /// The hosting activity, cast on every OnCreateView. Hosting this fragment in any other
        /// activity type makes the cast throw InvalidCastException.
        /// </summary>
        public static MasterActivity myContext;
        public static LinearLayout linearLayoutViewPotentialDuplicate;
        public static TextView textViewPotentialDuplicate;
        public static Button buttonView;
        public static Button buttonDismiss;
        /// <summary>
        /// Results of the last duplicate-name lookup. HandleDialogListViewItemClick indexes this
        /// list by the clicked row, so it must be the same list handed to companyAdapter.
        /// </summary>
        static List<CompanyForList> companiesList;
        static BaseAdapter companyAdapter;
        /// <summary>
        /// The custom list dialog layout is inflated once per OnCreateView and reused each time the
        /// dialog opens. Because of that, it has to be detached from its previous parent before
        /// reuse.
        /// </summary>
        static View viewCustomDialogComplete;
        static AlertDialog.Builder dialog_Builder;
        static AlertDialog dialog_WithListView;
        static TextView dialog_titleView;
        static ListView dialog_listViewItems;
        static Button dialog_button1;
        /// <summary>
        /// Baseline company as loaded. HandleNextOrDoneButtons compares it against newCompanyInfo,
        /// the working copy that LoadNewCompanyInfo fills from the form.
        /// </summary>
        static CompanyInfo myCompanyInfo;
        static CompanyInfo newCompanyInfo;
        static LocationInfo myLocationInfo;
        static CompanyLocationDetails companyLocationDetails;
        static Response<List<string>> organizationsResponse;
        static List<string> organizationsResponseList;
        /// <summary>
        /// Organization string picked in the spinner. LoadNewCompanyInfo writes it into
        /// newCompanyInfo in every mode except ADD.
        /// </summary>
        static string organizationsSelected;
        static Response<List<Qualification>> qualificationsResponse;
        static List<Qualification> qualificationsResponseList;
        static List<string> qualificationsNamesList;
        /// <summary>
        /// Qualification object at the spinner's position in qualificationsResponseList, where
        /// index 0 is the inserted placeholder.
        /// </summary>
        static Qualification qualificationsSelected;
        /// <summary>
        /// ElapsedRealtime in milliseconds of the last confirm tap that was accepted. OnCreateView
        /// resets it to 0.
        /// </summary>
        static long myLastClickTime;
        /// <summary>
        /// String form of a CompanyEditActions value. It is compared against the enum members'
        /// ToString() results throughout.
        /// </summary>
        static string companyLocationEditAction;
        static string companyLocationInfoJson;
        static SpinnerHandler spinnerOrganizationHandler;
        static SpinnerHandler spinnerQualificationsHandler;


        /// <summary>
        /// Order matters here: views are bound first, then the company is deserialized, then
        /// formatting handlers are attached, and only then does LoadCompanyInfoViews fill the
        /// fields. Filling in that order reformats the FEIN and contract limit without toggling the
        /// toolbar buttons.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {



            myContext = (MasterActivity)this.Activity;
            myLastClickTime = 0;
            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            rootView = inflater.Inflate(Resource.Layout.CompanyEditFragment, container, false);


            // Inflated with no parent so it can later be set as an AlertDialog's content. Its
            // extra button is hidden because the duplicate dialog only uses the title and list.
            viewCustomDialogComplete = GetLayoutInflater(savedInstanceState).Inflate(Resource.Layout.CustomDialogList, null);
            dialog_Builder = new AlertDialog.Builder(myContext);
            dialog_titleView = viewCustomDialogComplete.FindViewById<TextView>(Resource.Id.custom_title);
            dialog_listViewItems = viewCustomDialogComplete.FindViewById<ListView>(Resource.Id.custom_list_view);
            dialog_button1 = viewCustomDialogComplete.FindViewById<Button>(Resource.Id.custom_button);
            dialog_button1.Visibility = ViewStates.Gone;


            relativeLayoutCompanyEditContainer = rootView.FindViewById<RelativeLayout>(Resource.Id.relativeLayout_company_edit_fragment);
            textViewHeaderCompanyInfo = rootView.FindViewById<TextView>(Resource.Id.textView_header_edit_company);
            linearLayoutBasicCompanyInfo = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_company_edit_info_basic);
            textViewSubTitleCompanyName = rootView.FindViewById<TextView>(Resource.Id.TextView_SubTitle_company);
            editTextCompanyName = rootView.FindViewById<EditText>(Resource.Id.EditText_Company_Name_title);
            textViewSubTitleWebSite = rootView.FindViewById<TextView>(Resource.Id.TextView_SubTitle_Website);
            editTextWebSite = rootView.FindViewById<EditText>(Resource.Id.EditText_Company_Website);
            linearLayoutCheckBoxes = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_companyInfo_edit_checkBox);
            checkBoxDoNotUse = rootView.FindViewById<CheckBox>(Resource.Id.CheckBox_DoNotUse);
            checkBoxOutOfBusiness = rootView.FindViewById<CheckBox>(Resource.Id.CheckBox_OutOfBusiness);
            linearLayoutSecundaryCompanyInfo = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_company_edit_info_secundary);
            textViewSubHeaderOrganization = rootView.FindViewById<TextView>(Resource.Id.textView_subheader_edit_company_org);
            // SpinnerHandler calls EventItemClickOrganization when the user picks an entry. The
            // spinner stays empty until HandleOrganizationResponse loads it.
            spinnerOrganizationHandler = new SpinnerHandler(Activity,
                                                            rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_spinner_org_edit_company),
                                                            rootView.FindViewById<TextView>(Resource.Id.TextViewSpinnerLabelCompanyOrg),
                                                            EventItemClickOrganization);
            textViewSubHeaderQualifications = rootView.FindViewById<TextView>(Resource.Id.textView_subheader_edit_company_quali);
            spinnerQualificationsHandler = new SpinnerHandler(Activity,
                                                              rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_spinner_quali_edit_company),
                                                              rootView.FindViewById<TextView>(Resource.Id.TextViewSpinnerLabelCompanyQuali),
                                                              EventItemClickQualification);
            textViewSubHeaderExpirationDate = rootView.FindViewById<TextView>(Resource.Id.textView_subheader_edit_company_expiration_date);
            textViewExpirationDateValue = rootView.FindViewById<TextView>(Resource.Id.TextView_ExpirationDate_value);
            StylesManager.Instance.Set07_Subheadline(textViewExpirationDateValue);
            textViewSubHeaderContractLimit = rootView.FindViewById<TextView>(Resource.Id.textView_subheader_edit_company_contract_limit);
            editTextContractLimit = rootView.FindViewById<EditText>(Resource.Id.editText_edit_location_company_edit_contract_limit);
            textViewSubHeaderFEIN = rootView.FindViewById<TextView>(Resource.Id.textView_subheader_edit_company_fein);
            editTextFEIN = rootView.FindViewById<EditText>(Resource.Id.editText_edit_location_company_edit_fein);
            //potential duplicate
            linearLayoutViewPotentialDuplicate = rootView.FindViewById<LinearLayout>(Resource.Id.LinearLayout_potentialDuplicate);
            textViewPotentialDuplicate = rootView.FindViewById<TextView>(Resource.Id.TextViewPotentialDuplicate);
            buttonView = rootView.FindViewById<Button>(Resource.Id.buttonView);
            buttonDismiss = rootView.FindViewById<Button>(Resource.Id.buttonDismiss);
            StylesManager.Instance.SetOrangeButton(buttonDismiss);
            StylesManager.Instance.SetOrangeButton(buttonView);
            // Hidden until FindCompanyNameDuplicates finds matches for the typed name.
            linearLayoutViewPotentialDuplicate.Visibility = ViewStates.Gone;




            // Both argument keys must be present. The JSON carries the company and location
            // objects that this screen edits and later passes on.
            companyLocationEditAction = Arguments.GetString("keyLocationInfoEditAction");
            companyLocationInfoJson = Arguments.GetString("keyCompanyLocationInfoObject");
            companyLocationDetails = (CompanyLocationDetails)JsonConvert.DeserializeObject(companyLocationInfoJson, typeof(CompanyLocationDetails));



            //set company and corresponding values
            myCompanyInfo = companyLocationDetails.companyInformation;
            // Each loaded value goes back through the same setters that LoadNewCompanyInfo uses
            // for form input. That way any normalisation those setters apply is also on the
            // baseline that HandleNextOrDoneButtons compares against.
            myCompanyInfo.SetCompanyName(myCompanyInfo.name);
            myCompanyInfo.SetContractLimit(myCompanyInfo.contractLimit);
            myCompanyInfo.SetFein(myCompanyInfo.fein);
            myCompanyInfo.SetWebsite(myCompanyInfo.website);

            //locationInfo for decision note
            myLocationInfo = companyLocationDetails.locationInformation;
            myCompanyInfo.SetDecisionNote(myCompanyInfo.decisionNote);

            //set hints
            textViewHeaderCompanyInfo.Text = CompanyDetailString.LabelHeaderInfo;

            StylesManager.Instance.Set01_Body2Menu(textViewHeaderCompanyInfo);

            //company name and website
            textViewSubTitleCompanyName.Text = CompanyDetailString.LabelCompanyName;
            textViewSubTitleWebSite.Text = CompanyDetailString.LabelWebSite;

            StylesManager.Instance.Set02_Body1(textViewSubTitleCompanyName);
            StylesManager.Instance.Set02_Body1(textViewSubTitleWebSite);

            //checkbox
            checkBoxDoNotUse.Text = CompanyDetailString.LabelDoNotUse;
            checkBoxOutOfBusiness.Text = CompanyDetailString.OutOfBusiness;

            StylesManager.Instance.Set01_Subheadline(checkBoxDoNotUse);
            StylesManager.Instance.Set01_Subheadline(checkBoxOutOfBusiness);


            StylesManager.Instance.Set01_Subheadline(editTextCompanyName);
            StylesManager.Instance.Set01_Subheadline(editTextWebSite);
            //Organization and Qualifications
            textViewSubHeaderOrganization.Text = CompanyDetailString.LabelOrganization;
            textViewSubHeaderQualifications.Text = CompanyDetailString.LabelQualification;

            //Expiration Date
            textViewSubHeaderExpirationDate.Text = CompanyDetailString.LabelExpirationDate;
            // Tapping the date opens a picker that writes into this same TextView.
            // LoadNewCompanyInfo later parses that text as MM-dd-yyyy.
            textViewExpirationDateValue.Click += ((object sender, EventArgs e) =>
            {
                CustomDialog.ShowDatePickerDialog(myContext, textViewExpirationDateValue, false);

            });
            //ContractLimit
            textViewSubHeaderContractLimit.Text = CompanyDetailString.LabelContractLimit;
            //FEIN
            textViewSubHeaderFEIN.Text = CompanyDetailString.LabelFEIN;

            StylesManager.Instance.Set02_Body1(textViewSubHeaderOrganization);
            StylesManager.Instance.Set02_Body1(textViewSubHeaderQualifications);
            StylesManager.Instance.Set02_Body1(textViewSubHeaderExpirationDate);
            StylesManager.Instance.Set02_Body1(textViewSubHeaderContractLimit);
            StylesManager.Instance.Set02_Body1(textViewSubHeaderFEIN);

            StylesManager.Instance.Set01_Subheadline(editTextContractLimit);
            StylesManager.Instance.Set01_Subheadline(editTextFEIN);
            //Potential duplicate

            textViewPotentialDuplicate.Text = CompanyDetailString.LabelPotentialDuplicate;
            buttonView.Text = CompanyDetailString.ButtonView;
            buttonDismiss.Text = CompanyDetailString.ButtonDismiss;

            StylesManager.Instance.Set01_Subheadline(textViewPotentialDuplicate);
            StylesManager.Instance.Set01_Button(buttonView);
            StylesManager.Instance.Set01_Button(buttonDismiss);

            //get visibilities for checkboxes
            if (!User.Instance.CanManageLocationDoNotUse(myLocationInfo.UserLocationManager?.UserKey) && !User.Instance.CanManageLocationOutOfBusiness(myLocationInfo.UserLocationManager?.UserKey))
            {
                linearLayoutCheckBoxes.Visibility = ViewStates.Gone;
            }
            else
            {
                if (!User.Instance.CanManageLocationDoNotUse(myLocationInfo.UserLocationManager?.UserKey))
                {
                    checkBoxDoNotUse.Visibility = ViewStates.Gone;
                }
                if (!User.Instance.CanManageLocationOutOfBusiness(myLocationInfo.UserLocationManager?.UserKey))
                {
                    checkBoxOutOfBusiness.Visibility = ViewStates.Gone;
                }
            }

#region change handlers
            // Attached before LoadCompanyInfoViews, so values filled in EDIT mode are masked and
            // formatted just like typed input.
            editTextContractLimit.AfterTextChanged += HandleCompanyContractLimitChanges;
            editTextFEIN.AfterTextChanged += HandleCompanyFein;
#endregion
            // Deep copy through a JSON round trip, so editing the working copy never changes the
            // baseline it is compared with.
            newCompanyInfo = ZALLENEXToolBox.CloneByJson<CompanyInfo>(myCompanyInfo);

            LoadCompanyInfoViews();

            return rootView;
        }

        /// <summary>
        /// Re-masks the whole FEIN text on every change. The handler detaches itself while
        /// assigning Text, because that assignment raises AfterTextChanged again and would
        /// otherwise recurse. The cursor is then moved to the end of the masked string.
        /// </summary>
        void HandleCompanyFein(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            string myString = ZALLENEXToolBox.MaskFein(e.Editable.ToString());
            editTextFEIN.AfterTextChanged -= HandleCompanyFein;
            editTextFEIN.Text = myString;
            editTextFEIN.SetSelection(myString.Length);
            editTextFEIN.AfterTextChanged += HandleCompanyFein;
        }

        /// <summary>
        /// Same detach, write and reattach pattern as the FEIN handler, applied to the display
        /// format of the contract limit. The cursor position is left wherever Android places it
        /// after the assignment.
        /// </summary>
        void HandleCompanyContractLimitChanges(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            string myString = e.Editable.ToString();
            editTextContractLimit.AfterTextChanged -= HandleCompanyContractLimitChanges;
            editTextContractLimit.Text = ZALLENEXToolBox.companyContractLimitToFormat(myString);
            editTextContractLimit.AfterTextChanged += HandleCompanyContractLimitChanges;
        }

        /// <summary>
        /// Picks the layout from the edit action: ADD gets the add layout, EDIT gets the edit
        /// layout plus the loaded values, and any other action gets neither. The spinners load in
        /// every case.
        /// </summary>
        void LoadCompanyInfoViews()
        {

            if (companyLocationEditAction == CompanyEditActions.ADD.ToString())
            {
                ShowAndSetADDView();
            }
            else
            {
                if (companyLocationEditAction == CompanyEditActions.EDIT.ToString())
                {
                    ShowAndSetEDITView();
                    PopulateCompanyViews();
                }
            }
            PopulateSpinners();
        }

        /// <summary>
        /// EDIT mode shows the secondary section holding organization, qualification, expiration
        /// date, contract limit and FEIN.
        /// </summary>
        void ShowAndSetEDITView()
        {
            myContext.RemoveTitle();
            myContext.ZALLENEXTitle = CompanyDetailString.LabelTitleEditCompanyInfo;
            linearLayoutSecundaryCompanyInfo.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Drops taps that come less than 1000 ms after the last accepted one. For example, with a
        /// last accepted tap at 5000, a tap at 5600 (600 ms later) is ignored, while one at 6100 is
        /// accepted and becomes the new reference time.
        /// </summary>
        void HandleConfirmEditCompanyInfo(object sender, EventArgs e)
        {
            if (SystemClock.ElapsedRealtime() - myLastClickTime < 1000)
            {
                return;
            }
            myLastClickTime = SystemClock.ElapsedRealtime();
            ConfirmEditCompanyInfo();
        }

        /// <summary>
        /// Copies the form into the working copy, validates it, and then patches the company on a
        /// worker thread. Results are handled back on the UI thread.
        /// </summary>
        void ConfirmEditCompanyInfo()
        {
            LoadNewCompanyInfo();
            //need to validate new info
            string validationMessage = CompanyInfo.ValidAllData(newCompanyInfo);
            newCompanyInfo.contractLimit = ZALLENEXToolBox.companyContractLimitToSave(newCompanyInfo.contractLimit);
            // An empty website is allowed; a non-empty one must pass ValidateUrl. The URL alert is
            // shown ahead of any validation message.
            if (!string.IsNullOrEmpty(newCompanyInfo.website) && !ZALLENEXToolBox.ValidateUrl(newCompanyInfo.website))
            {
                CustomDialog.ShowAlertDialog(myContext, CompanyDetailString.LabelCheckUrl, GeneralString.LabelAlert).Show();
                return;
            }
            if (validationMessage != null)
            {
                CustomDialog.ShowAlertDialog(myContext, validationMessage, GeneralString.LabelError).Show();
                return;
            }

            //check for network access
            if (UtilitiesHelper.CheckForNetwork(myContext))
            {
                var progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    // The shared details object is updated before the patch, so it keeps the
                    // edited company whatever the response is.
                    companyLocationDetails.companyInformation = newCompanyInfo;
                    Response<CompanyInfo> patchCompanyResponse = CompanyDA.PatchCompanyDetail(companyLocationDetails);
                    myContext.RunOnUiThread(() =>
                    {

                        switch (patchCompanyResponse.Status)
                        {
                            // On success, the company returned by the server is serialized under
                            // keyCompanyInfoObject and set as an Ok result for the activity that
                            // started this one. The hosting activity is then finished.
                            case StatusCode.Successful:
                                //go to location details
                                Bundle mybundle = new Bundle();
                                string companyInfoJson = JsonConvert.SerializeObject(patchCompanyResponse.ResponseObject);
                                mybundle.PutString("keyCompanyInfoObject", companyInfoJson);

                                Intent returnIntent = new Intent(myContext, typeof(LocationDetailActivity));

                                returnIntent.PutExtras(mybundle);

                                myContext.SetResult(Result.Ok, returnIntent);
                                myContext.Finish();
                                break;
                            case StatusCode.SerializationError:
                                Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                                break;
                            case StatusCode.NetworkError:
                                Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                break;
                            // A passport key error shows a message and then sends the user to
                            // login.
                            case StatusCode.PassportKeyError:
                                Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                LoginActivity.GoToLogin(myContext);
                                break;
                            case StatusCode.AuthorizationError:
                                Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                break;
                            // Any other status shows the server's error message when there is one;
                            // otherwise it shows the status name followed by the error label.
                            default:
                                if(patchCompanyResponse.ErrorResponseObject != null)
                                {
                                    Toast.MakeText(myContext, patchCompanyResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                                }
                                else
                                {
                                    Toast.MakeText(myContext, patchCompanyResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                }
                                break;
                        }
                        // The progress dialog is hidden after every case, including failures.
                        progressDialog.Hide();

                    });
                })).Start();
            }
        }

        /// <summary>
        /// ADD mode hides the secondary section. LoadNewCompanyInfo also skips those fields in ADD,
        /// so they keep the values cloned from the loaded company.
        /// </summary>
        void ShowAndSetADDView()
        {
            myContext.RemoveTitle();
            myContext.ZALLENEXTitle = CompanyDetailString.LabelTitleAddCompany;
            linearLayoutSecundaryCompanyInfo.Visibility = ViewStates.Gone;

            //handlers for potential duplicate
            editTextCompanyName.FocusChange += HandleCompanyNameFocusChange;
            buttonDismiss.Click += ((object sender, EventArgs e) =>
            {
                linearLayoutViewPotentialDuplicate.Visibility = ViewStates.Gone;
            });
            // Removing before adding leaves exactly one subscription of ShowAlertDialogCustom,
            // even if this method runs more than once.
            buttonView.Click -= ShowAlertDialogCustom;
            buttonView.Click += ShowAlertDialogCustom;
        }


        /// <summary>
        /// Toolbar callback for ADD mode. It stores a clone of the working copy in the shared
        /// details, so later edits on this screen do not alter what is sent. It then opens
        /// LocationEditFragment with the ADD_WITH_COMPANY action, and the back stack entry lets
        /// Back return here.
        /// </summary>
        public void HandleNextButton(object sender, EventArgs e)
        {
            LoadNewCompanyInfo();

            // The clone is stored before the URL check. An invalid URL therefore stops navigation
            // but leaves the shared details already updated.
            companyLocationDetails.companyInformation = ZALLENEXToolBox.CloneByJson<CompanyInfo>(newCompanyInfo);

            //buttons validation
            if (!string.IsNullOrEmpty(companyLocationDetails.companyInformation.website) && !ZALLENEXToolBox.ValidateUrl(companyLocationDetails.companyInformation.website))
            {
                CustomDialog.ShowAlertDialog(myContext, CompanyDetailString.LabelCheckUrl, GeneralString.LabelAlert).Show();
                return;
            }

            Bundle mybundle = new Bundle();
            companyLocationInfoJson = JsonConvert.SerializeObject(companyLocationDetails);
            mybundle.PutString("keyLocationInfoEditAction", CompanyEditActions.ADD_WITH_COMPANY.ToString());
            mybundle.PutString("keyCompanyLocationInfoObject", companyLocationInfoJson);


            LocationEditFragment myFragment = new LocationEditFragment();
            myFragment.Arguments = mybundle;
            Android.Support.V4.App.FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
            ft.Replace(Resource.Id.FrameLayoutMasterPage, myFragment).AddToBackStack("Location Edit Fragment").Commit();
        }
        //**************POPULAR VIEWS*****************

        static void PopulateCompanyViews()
        {

            //company and website info
            editTextCompanyName.Text = myCompanyInfo.name;
            // Runs only in EDIT mode, before AddHandlersAfterTextChanged, so these assignments
            // reformat the FEIN and contract limit without changing the toolbar buttons.
            editTextWebSite.Text = myCompanyInfo.website;
            //checkbox data
            checkBoxDoNotUse.Checked = myCompanyInfo.doNotUse.GetValueOrDefault(false);
            // A null flag shows as unchecked and disables the box; any stored value enables it.
            if (myCompanyInfo.doNotUse != null)
            {
                checkBoxDoNotUse.Enabled = true;
            }
            else
            {
                checkBoxDoNotUse.Enabled = false;
            }
            checkBoxOutOfBusiness.Checked = myCompanyInfo.outOfBusiness.GetValueOrDefault(false);
            if (myCompanyInfo.outOfBusiness != null)
            {
                checkBoxOutOfBusiness.Enabled = true;
            }
            else
            {
                checkBoxOutOfBusiness.Enabled = false;
            }
            // This assignment fires HandleCompanyFein, which masks the stored value for display.
            editTextFEIN.Text = myCompanyInfo.fein;
            // An empty or blank limit leaves the field empty instead of formatting it.
            if (!string.IsNullOrWhiteSpace(myCompanyInfo.contractLimit))
            {
                editTextContractLimit.Text = UtilitiesHelper.SetNumberFormat(myCompanyInfo.contractLimit);
            }
            // Uses the same MM-dd-yyyy pattern that LoadNewCompanyInfo parses back. A null date
            // shows the select-date label, which that parser skips.
            textViewExpirationDateValue.Text = myCompanyInfo.ExpirationDate != null ? ((DateTime)myCompanyInfo.ExpirationDate).ToString("MM-dd-yyyy") : GeneralString.LabelSelectDate;
        }

        /// <summary>
        /// Copies the form into newCompanyInfo and creates it first if it is null. It runs before
        /// every comparison, confirm and Next, so the working copy always reflects the current
        /// fields.
        /// </summary>
        void LoadNewCompanyInfo()
        {

            if (newCompanyInfo == null)
            {
                newCompanyInfo = new CompanyInfo();
            }

            newCompanyInfo.SetCompanyName(editTextCompanyName.Text);
            newCompanyInfo.SetWebsite(editTextWebSite.Text);
            newCompanyInfo.SetDoNotUse(checkBoxDoNotUse.Checked);
            newCompanyInfo.SetOutOfBusiness(checkBoxOutOfBusiness.Checked);
            // In ADD mode only the name, website and the two flags come from the form.
            if (companyLocationEditAction != CompanyEditActions.ADD.ToString())
            {
                newCompanyInfo.SetFein(editTextFEIN.Text);

                // Strips non-digits both from the field and from the model: for example,
                // "1,250,000" becomes "1250000". HandleChangesInCompanyInfo is detached around the
                // write because it calls back into this method. The formatting handler stays
                // attached and reformats the field, which is why the model value is stripped again
                // on the next line.
                if (!string.IsNullOrWhiteSpace(editTextContractLimit.Text))
                {
                    editTextContractLimit.AfterTextChanged -= HandleChangesInCompanyInfo;
                    editTextContractLimit.Text = Regex.Replace(editTextContractLimit.Text, @"\D", string.Empty);
                    newCompanyInfo.SetContractLimit(Regex.Replace(editTextContractLimit.Text, @"\D", string.Empty));
                    editTextContractLimit.SetSelection(editTextContractLimit.Length());
                    editTextContractLimit.AfterTextChanged += HandleChangesInCompanyInfo;
                }
                // The placeholder label is skipped. ParseExact throws FormatException on any text
                // that is not in MM-dd-yyyy form.
                if (!string.IsNullOrWhiteSpace(textViewExpirationDateValue.Text) && textViewExpirationDateValue.Text != GeneralString.LabelSelectDate)
                {
                    newCompanyInfo.ExpirationDate = DateTime.ParseExact(textViewExpirationDateValue.Text, "MM-dd-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                }

                //add org a qualification to new object
                newCompanyInfo.SetOrganization(organizationsSelected);
                // The qualification is copied only when the spinner has a position of 0 or more
                // and the list has entries; otherwise the working copy keeps the qualification it
                // already had.
                if (spinnerQualificationsHandler.GetSpinnerPosition() >= 0 && qualificationsResponseList.Count > 0)
                {
                    newCompanyInfo.qualification = qualificationsSelected;
                }

            }
        }
        /// <summary>
        /// Attached only after the spinners load, so populating the form and spinners does not
        /// count as user edits. Every later change re-evaluates the toolbar button.
        /// </summary>
        void AddHandlersAfterTextChanged()
        {
            editTextCompanyName.AfterTextChanged += HandleChangesInCompanyInfo;
            editTextWebSite.AfterTextChanged += HandleChangesInCompanyInfo;
            editTextFEIN.AfterTextChanged += HandleChangesInCompanyInfo;
            editTextContractLimit.AfterTextChanged += HandleChangesInCompanyInfo;
            textViewExpirationDateValue.AfterTextChanged += HandleChangesInCompanyInfo;
            checkBoxDoNotUse.CheckedChange += HandleChangesInCompanyInfoCheckBox;
            checkBoxOutOfBusiness.CheckedChange += HandleChangesInCompanyInfoCheckBox;
        }


        /// <summary>
        /// The spinner position indexes qualificationsResponseList, which lines up with
        /// qualificationsNamesList. Position 0 is the placeholder whose key is "0".
        /// </summary>
        void EventItemClickQualification()
        {
            qualificationsSelected = qualificationsResponseList[spinnerQualificationsHandler.GetSpinnerPosition()];
            spinnerQualificationsHandler.SetSpinnerValueAndUpdatePosition(spinnerQualificationsHandler.GetSpinnerPosition(), qualificationsSelected.name);
            HandleNextOrDoneButtons();
        }

        /// <summary>
        /// The organization list doubles as the spinner's labels, so the position maps straight to
        /// the selected string.
        /// </summary>
        void EventItemClickOrganization()
        {
            organizationsSelected = organizationsResponseList[spinnerOrganizationHandler.GetSpinnerPosition()];
            spinnerOrganizationHandler.SetSpinnerValueAndUpdatePosition(spinnerOrganizationHandler.GetSpinnerPosition(), organizationsSelected);
            HandleNextOrDoneButtons();

        }
        void HandleChangesInCompanyInfo(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            HandleNextOrDoneButtons();
        }

        void HandleChangesInCompanyInfoCheckBox(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            HandleNextOrDoneButtons();
        }

        /// <summary>
        /// Focus changes fire both when the field gains focus and when it loses it. Non-empty text
        /// starts a server lookup, while empty text hides the duplicate banner.
        /// </summary>
        void HandleCompanyNameFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(editTextCompanyName.Text))
            {
                FindCompanyNameDuplicates();
            }
            else
            {
                linearLayoutViewPotentialDuplicate.Visibility = ViewStates.Gone;
                return;
            }
        }
        /// <summary>
        /// If the working copy equals the baseline as JSON, only the right-hand buttons are
        /// cleared. Otherwise the buttons are cleared and one is added to match the mode. ADD needs
        /// a name that is not the empty string; EDIT always gets the confirm button; other modes
        /// get no button.
        /// </summary>
        void HandleNextOrDoneButtons()
        {
            LoadNewCompanyInfo();
            if (myCompanyInfo.IsEqualTo_ByJSON(newCompanyInfo))
            {
                //hidden next or create update button
                myContext.ClearLeftAndRightButtons(false, true);
                return;
            }
            myContext.ClearLeftAndRightButtons(false, true);
            if (companyLocationEditAction == CompanyEditActions.ADD.ToString() && newCompanyInfo.name != string.Empty)
            {
                // The character passed to NavigationBarButton is what it shows, and
                // HandleNextButton runs when it is tapped.
                myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("0"), HandleNextButton, myContext));
            }
            else
            {
                if (companyLocationEditAction == CompanyEditActions.EDIT.ToString())
                {
                    myContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), HandleConfirmEditCompanyInfo, myContext));
                }
            }
        }
        #region fill spinners
        /// <summary>
        /// Both lists are requested one after the other on a single worker thread and handled
        /// together on the UI thread. Without network none of this runs, so the change handlers are
        /// not attached and no toolbar button appears.
        /// </summary>
        void PopulateSpinners()
        {

            if (UtilitiesHelper.CheckForNetwork(myContext))
            {
                var progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    qualificationsResponse = QualificationDA.GetQualifications();
                    organizationsResponse = OrganizationDA.GetOrganizations();

                    myContext.RunOnUiThread(() =>
                    {
                        HandleQualificationResponse();
                        HandleOrganizationResponse();

                        AddHandlersAfterTextChanged();
                        progressDialog.Hide();

                    });
                })).Start();
            }

        }
        /// <summary>
        /// On success, a placeholder with key "0" is inserted at index 0, shifting every server
        /// entry one position later. qualificationsNamesList is built in the same order, so the
        /// spinner position and list index match.
        /// </summary>
        void HandleQualificationResponse()
        {
            switch (qualificationsResponse.Status)
            {
                case StatusCode.Successful:
                    qualificationsResponseList = qualificationsResponse.ResponseObject;
                    var firstQualification = new Qualification();
                    firstQualification.qualificationKey = "0";
                    firstQualification.name = CompanyDetailString.LabelSelectQualificationStatus;
                    qualificationsResponseList.Insert(0, firstQualification);

                    qualificationsNamesList = new List<string>();

                    foreach (Qualification qualification in qualificationsResponseList)
                    {
                        qualificationsNamesList.Add(qualification.name);
                    }

                    spinnerQualificationsHandler.LoadSpinner(myContext, qualificationsNamesList);


                    // With no stored qualification, the placeholder is set on both the baseline
                    // and the working copy so the comparison does not report a change.
                    if (myCompanyInfo.qualification == null)
                    {
                        qualificationsSelected = qualificationsResponseList[0];
                        myCompanyInfo.qualification = qualificationsSelected;
                        newCompanyInfo.qualification = qualificationsSelected;
                        spinnerQualificationsHandler.SetSpinnerValueAndUpdatePosition(0);
                    }
                    else
                    {

                        // Every entry is checked. If several keys match, the last one wins; if
                        // none match, qualificationsSelected and the spinner keep their previous
                        // values.
                        for (int i = 0; i < qualificationsResponseList.Count; i++)
                        {
                            if (qualificationsResponseList[i].qualificationKey == myCompanyInfo.qualification.qualificationKey)
                            {
                                qualificationsSelected = qualificationsResponseList[i];
                                spinnerQualificationsHandler.SetSpinnerValueAndUpdatePosition(i);

                            }

                        }
                    }
                    break;
                // NotFound hides the spinner and replaces the section header with a no-values
                // label.
                case StatusCode.NotFound:
                    spinnerQualificationsHandler.SetSpinnerVisibility(ViewStates.Gone);
                    textViewSubHeaderQualifications.Text = GeneralString.LabelThereAreNoValuesToShow;
                    break;
                case StatusCode.SerializationError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                    break;
                case StatusCode.NetworkError:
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
                    if(qualificationsResponse.ErrorResponseObject != null)
                    {
                        Toast.MakeText(myContext, qualificationsResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(myContext, qualificationsResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                    }
                    break;
            }
        }

        /// <summary>
        /// On success, the server list's first entry is replaced by the select-organization label.
        /// An empty list makes RemoveAt throw ArgumentOutOfRangeException.
        /// </summary>
        void HandleOrganizationResponse()
        {
            switch (organizationsResponse.Status)
            {
                case StatusCode.Successful:
                    organizationsResponseList = organizationsResponse.ResponseObject;
                    organizationsResponseList.RemoveAt(0);
                    organizationsResponseList.Insert(0, CompanyDetailString.LabelSelectOrganization);
                    spinnerOrganizationHandler.LoadSpinner(myContext, organizationsResponseList);


                    //SETTING organization
                    if (string.IsNullOrEmpty(myCompanyInfo.organization))
                    {
                        organizationsSelected = organizationsResponseList[0];
                        myCompanyInfo.SetOrganization(organizationsSelected);
                        newCompanyInfo.SetOrganization(organizationsSelected);
                        spinnerOrganizationHandler.SetSpinnerValueAndUpdatePosition(0);
                    }
                    else
                    {
                        // Matching uses case-sensitive string equality; the last match wins, and
                        // with no match the selection is unchanged.
                        for (int i = 0; i < organizationsResponseList.Count; i++)
                        {
                            if (organizationsResponseList[i] == myCompanyInfo.organization)
                            {
                                organizationsSelected = organizationsResponseList[i];
                                spinnerOrganizationHandler.SetSpinnerValueAndUpdatePosition(i);

                            }

                        }
                    }

                    break;
                // NotFound hides the organization spinner and replaces its header text.
                case StatusCode.NotFound:
                    spinnerOrganizationHandler.SetSpinnerVisibility(ViewStates.Gone);
                    textViewSubHeaderOrganization.Text = GeneralString.LabelThereAreNoValuesToShow;
                    break;
                case StatusCode.SerializationError:
                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
                    break;
                case StatusCode.NetworkError:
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
                    if(organizationsResponse.ErrorResponseObject != null)
                    {
                        Toast.MakeText(myContext, organizationsResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(myContext, organizationsResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                    }
                    break;
            }
        }

        #endregion

        #region duplicate section

        /// <summary>
        /// Looks up companies by the typed name on a worker thread, which reads the field text
        /// directly. Non-success statuses only hide the progress dialog and leave the banner as it
        /// was.
        /// </summary>
        void FindCompanyNameDuplicates()
        {

            var progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);

            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                Response<List<CompanyForList>> companyResponse = CompanyDA.GetCompaniesByText(editTextCompanyName.Text);
                myContext.RunOnUiThread(() =>
                {
                    if (companyResponse.Status == StatusCode.Successful)
                    {
                        companiesList = companyResponse.ResponseObject;

                        // The banner appears only if the name is still non-empty when the response
                        // arrives and the response's Dictionary has entries. The adapter is built
                        // from ResponseObject.
                        if (!string.IsNullOrWhiteSpace(editTextCompanyName.Text) && companyResponse.Dictionary.Count > 0)
                        {
                            linearLayoutViewPotentialDuplicate.Visibility = ViewStates.Visible;
                            buttonView.Visibility = ViewStates.Visible;
                            buttonDismiss.Visibility = ViewStates.Visible;
                            companyAdapter = new GetCompanyListAdapter(myContext, companiesList);
                           
                        }
                        else
                        {
                            linearLayoutViewPotentialDuplicate.Visibility = ViewStates.Gone;
                        }
                    }

                    progressDialog.Hide();
                });
            })).Start();
        }

        /// <summary>
        /// Disables the View button until the dismiss listener turns it back on. A new builder is
        /// made for every showing.
        /// </summary>
        void ShowAlertDialogCustom(object sender, EventArgs e)
        {
            buttonView.Enabled = false;
            dialog_Builder = new AlertDialog.Builder(myContext);
            //Prevent existing child error
            ViewGroup parent = (ViewGroup)viewCustomDialogComplete.Parent;
            if (parent != null)
                parent.RemoveView(viewCustomDialogComplete);
            dialog_Builder.SetView(viewCustomDialogComplete);
            dialog_titleView.Text = CompanyDetailString.LabelAddLocationFor;
            dialog_listViewItems.Adapter = companyAdapter;
            // Removing before adding keeps a single item-click subscription across repeated
            // showings.
            dialog_listViewItems.ItemClick -= HandleDialogListViewItemClick;
            dialog_listViewItems.ItemClick += HandleDialogListViewItemClick;
            //create the alert dialog with view
            dialog_WithListView = dialog_Builder.Show();
            // Dismissal by any route, including the item-click handler, re-enables the View
            // button.
            dialog_WithListView.SetOnDismissListener(new OnDismissPotentialDuplicateListener());

        }

        /// <summary>
        /// Replaces the baseline with a new CompanyInfo that holds only the chosen company's key
        /// and name. It passes the details on with the ADD_LOCATION_TO_COMPANY action, so the
        /// location is added to that existing company. The call order of AddToBackStack and Replace
        /// does not matter because both apply on Commit.
        /// </summary>
        void HandleDialogListViewItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {

            myCompanyInfo = new CompanyInfo();
            myCompanyInfo.SetUpdateKey(companiesList[e.Position].companyKey);
            myCompanyInfo.SetCompanyName(companiesList[e.Position].name);
            companyLocationDetails.companyInformation = myCompanyInfo;
            companyLocationInfoJson = JsonConvert.SerializeObject(companyLocationDetails);
            Bundle mybundle = new Bundle();
            mybundle.PutString("keyLocationInfoEditAction", CompanyEditActions.ADD_LOCATION_TO_COMPANY.ToString());
            mybundle.PutString("keyCompanyLocationInfoObject", companyLocationInfoJson);

            LocationEditFragment myFragment = new LocationEditFragment();
            myFragment.Arguments = mybundle;
            Android.Support.V4.App.FragmentTransaction ft = Activity.SupportFragmentManager.BeginTransaction();
            ft.AddToBackStack("Location Edit Fragment").Replace(Resource.Id.FrameLayoutMasterPage, myFragment).Commit();

            dialog_WithListView.Dismiss();
        }


        /// <summary>
        /// Derives from Java.Lang.Object so that Android can call this C# implementation of a Java
        /// listener interface. It touches only the static buttonView.
        /// </summary>
        class OnDismissPotentialDuplicateListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
        {

            public OnDismissPotentialDuplicateListener() { }
            public void OnDismiss(IDialogInterface dialog)
            {
                //when the dialog is dismiss return button on
                buttonView.Enabled = true;
            }
        }


        #endregion
    }
}
