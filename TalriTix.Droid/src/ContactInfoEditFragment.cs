/*
 * Edits an existing contact, or creates a new one, inside the hosting ContactInfoEditActivity, and
 * the action string in the fragment arguments picks which. OnCreateView deserializes the contact
 * into myContactInfo, fills the form through LoadContactInfoViews, and keeps a JSON clone in
 * newContactInfo, which LoadNewContact later rewrites from the widgets and spinners. Role and
 * time-zone lists are fetched on a background thread and applied on the UI thread. After that,
 * field and checkbox changes call HandleNextOrDoneButtons, which adds a confirm button to the
 * activity toolbar when the form differs from the original and removes it when they match.
 * Confirming validates the copy and either patches the contact or posts it to a location, then
 * sets an Ok result and finishes the activity.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.Collections.Generic;
using System.Threading;
using System;
using TalriTix.Droid.Resources.Values;
using TalriTix.Core;
using Android.Text;
using TalriTix.Droid.Utilities.Toolbars;
using Newtonsoft.Json;

namespace TalriTix.Droid
{
    /// <summary>
    /// OnCreateView casts Activity to ContactInfoEditActivity, so this fragment must be hosted by
    /// that activity or it throws InvalidCastException.
    /// </summary>
    public class ContactInfoEditFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Inflated ContactInfoEdit layout; every widget field below is looked up from it in
        /// OnCreateView.
        /// </summary>
        View rootView;

        // exterior
        ContactInfoEditActivity contactInfoEditContext;
        public ContactInfoEditFragment self;
        public string myLocationId, myCompanyLocationName, contactInfoExtra, myCompanyLocationCountry;
        private string contactEditAction;        
        ProgressDialog progressDialog;
        /// <summary>
        /// Static, so the one-second double-tap window is shared by every instance of this
        /// fragment; OnCreateView resets it to 0 so the first tap on a newly created screen is
        /// accepted.
        /// </summary>
        static long myLastClickTime = 0;

        // interior
        Contact myContactInfo;
        /// <summary>
        /// Working copy holding the form's current values. HandleNextOrDoneButtons compares it with
        /// myContactInfo, and the confirm methods send it to the server.
        /// </summary>
        Contact newContactInfo;

        // variables for th information passed for EDIT
        string locationPhone, locationFax;


        // executable pieces
        public LinearLayout linearLayoutChooseLocationOption;
        public TextView textViewHeaderContactInfo, textViewChooseLocation;
        public TextView textViewCompanyLocationName, textViewCompanyRoleTitle, textViewTimeZoneTitle;
        TextView textViewContactFirstNameTitle, textViewContactMiddleNameTitle, textViewContactLastNameTitle, textViewContactCompanyTitle,
                textViewContactEmailTitle, textViewContactPhoneTitle, textViewContactFaxTitle, textViewContactMobileTitle;
        public Button buttonChooseLocation;
        EditText editTextContactFirstNameValue, editTextContactMiddleNameValue, editTextContactLastNameValue, editTextContactCompanyTitleValue;
        SpinnerHandler spinnerCompanyRoleHandler;
        SpinnerHandler spinnerTimeZoneHandler;
        CheckBox checkBoxProjectRecipient, checkBoxPrequalRecipient, checkBoxGeneralOrUpdateRecipient;
        EditText editTextContactEmailValue, editTextContactPhoneValue, editTextContactFaxValue, editTextContactMobileValue;

        // Choices lists for PICKERS
        ZALLENEXTimeZone timeZoneSelected;
        /// <summary>
        /// companyRoleList and companyRoleNamesList are built in the same order, so one spinner
        /// position indexes both. They stay null until roles load, and LoadNewContact skips the
        /// role while companyRoleList is null.
        /// </summary>
        List<Core.Role> companyRoleList;
        List<Core.ZALLENEXTimeZone> timeZoneList;        
        List<string> companyRoleNamesList;
        List<string> timeZoneNamesList;

        /// <summary>
        /// Written on a background thread and read only inside the RunOnUiThread callback queued
        /// after the write, so the UI code always sees the finished response.
        /// </summary>
        Core.Response<List<Core.Role>> contactRolesResponse;
        Core.Response<List<Core.ZALLENEXTimeZone>> timeZoneResponse;

        /// <summary>
        /// Same pattern as the lookup responses: assigned on the worker thread, then inspected in
        /// the UI-thread callback that follows.
        /// </summary>
        Response<Contact> patchContactResponse;
        Response<Contact> postContactResponse;
        /// <summary>
        /// Order matters here: widgets are bound and styled first, then LoadContactInfoViews fills
        /// them, then the clone is taken, and only then are the phone, mobile and fax masking
        /// handlers attached.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            contactInfoEditContext = (ContactInfoEditActivity)Activity;
            self = this;
            myLastClickTime = 0;

            rootView = inflater.Inflate(Resource.Layout.ContactInfoEdit, container, false);

            // The contact arrives as JSON text under keyContactObject and is deserialized into the
            // original that later comparisons use as the baseline.
            contactInfoExtra = Arguments.GetString("keyContactObject");
            myContactInfo = (Contact)JsonConvert.DeserializeObject(contactInfoExtra, typeof(Contact));

            myLocationId = Arguments.GetString("keyCompanyLocationId");
            myCompanyLocationName = Arguments.GetString("keyCompanyLocationName");
            contactEditAction = Arguments.GetString("keyContactEditActions");

            textViewHeaderContactInfo = rootView.FindViewById<TextView>(Resource.Id.textViewHeaderContactInfo);
            textViewHeaderContactInfo.Text = Core.ContactInfoString.LabelTitleContactInfo;
            StylesManager.Instance.Set01_Body2Menu(textViewHeaderContactInfo);

            linearLayoutChooseLocationOption = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutChooseLocationOption);
            textViewChooseLocation = rootView.FindViewById<TextView>(Resource.Id.textViewChooseLocation);

            buttonChooseLocation = rootView.FindViewById<Button>(Resource.Id.buttonChooseLocation);
            StylesManager.Instance.SetOrangeButton(buttonChooseLocation);

            textViewCompanyLocationName = rootView.FindViewById<TextView>(Resource.Id.textViewCompanyLocationName);

            // Title and TextInputEditTExt for first name
            textViewContactFirstNameTitle = rootView.FindViewById<TextView>(Resource.Id.textViewContactFirstNameTitle);
            editTextContactFirstNameValue = rootView.FindViewById<EditText>(Resource.Id.editTextContactFirstNameValue);

            // Title and TextInputEditTExt for middle name
            textViewContactMiddleNameTitle = rootView.FindViewById<TextView>(Resource.Id.textViewContactMiddleNameTitle);
            editTextContactMiddleNameValue = rootView.FindViewById<EditText>(Resource.Id.editTextContactMiddleNameValue);

            // Title and TextInputEditTExt for last name
            textViewContactLastNameTitle = rootView.FindViewById<TextView>(Resource.Id.textViewContactLastNameTitle);
            editTextContactLastNameValue = rootView.FindViewById<EditText>(Resource.Id.editTextContactLastNameValue);

            // Title and TextInputEditTExt for Company title
            textViewContactCompanyTitle = rootView.FindViewById<TextView>(Resource.Id.textViewContactCompanyTitle);
            editTextContactCompanyTitleValue = rootView.FindViewById<EditText>(Resource.Id.editTextContactCompanyTitleValue);

            // Title and Spinner of contact company role
            textViewCompanyRoleTitle = rootView.FindViewById<TextView>(Resource.Id.textViewContactCompanyRoleTitle);


            // TextView and CheckBox for recipient and Redistribution
            checkBoxProjectRecipient = rootView.FindViewById<CheckBox>(Resource.Id.checkBoxProjectRecipient);
            checkBoxPrequalRecipient = rootView.FindViewById<CheckBox>(Resource.Id.checkBoxPrequalRecipient);
            checkBoxGeneralOrUpdateRecipient = rootView.FindViewById<CheckBox>(Resource.Id.checkBoxGeneralorUpdateRecipient);

            // Title and TextInputEditTExt for Email
            textViewContactEmailTitle = rootView.FindViewById<TextView>(Resource.Id.textViewContactEmailTitle);
            editTextContactEmailValue = rootView.FindViewById<EditText>(Resource.Id.editTextContactEmailValue);

            // Title and TextInputEditTExt for Contact phone
            textViewContactPhoneTitle = rootView.FindViewById<TextView>(Resource.Id.textViewContactPhoneTitle);
            editTextContactPhoneValue = rootView.FindViewById<EditText>(Resource.Id.editTextContactPhoneValue);

            // Title and TextInputEditTExt for Contact fax
            textViewContactFaxTitle = rootView.FindViewById<TextView>(Resource.Id.textViewContactFaxTitle);
            editTextContactFaxValue = rootView.FindViewById<EditText>(Resource.Id.editTextContactFaxValue);

            // Title and TextInputEditTExt for Contact mobile
            textViewContactMobileTitle = rootView.FindViewById<TextView>(Resource.Id.textViewContactMobileTitle);
            editTextContactMobileValue = rootView.FindViewById<EditText>(Resource.Id.editTextContactMobileValue);

            // Title and Spinner for Timezones
            textViewTimeZoneTitle = rootView.FindViewById<TextView>(Resource.Id.textViewTimeZoneTitle);

            // Inicializar el handler del spinner de company role
            spinnerCompanyRoleHandler = new SpinnerHandler(Activity, rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutContactRoleValue),
                                                            rootView.FindViewById<TextView>(Resource.Id.spinnerContactRoleValue), EventItemClickCompanyRole);

            // Inicializar el handler del spinner de contact timezone
            spinnerTimeZoneHandler = new SpinnerHandler(Activity, rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutTimeZoneValue),
                                                            rootView.FindViewById<TextView>(Resource.Id.spinnerContactTimeZoneValue), EventItemClickTimeZone);

            // The location phone and fax come from the activity's Intent extras, not the fragment
            // Arguments, and null or empty values become empty text. For csWithProjectPrequalEdit,
            // PopulateContactViews later overwrites both with the contact's own values. The
            // masking handlers are not attached yet, so these prefilled values are not
            // reformatted.
            if (contactEditAction == ContactEditActions.csNewInLocationChild.ToString() ||
                contactEditAction == ContactEditActions.csWithProjectPrequalEdit.ToString())
            {
                locationPhone = Activity.Intent.GetStringExtra("keyCompanyLocationPhone");
                locationFax = Activity.Intent.GetStringExtra("keyCompanyLocationFax");

                editTextContactPhoneValue.Text = (String.IsNullOrEmpty(locationPhone)) ? string.Empty : locationPhone;
                editTextContactFaxValue.Text = (String.IsNullOrEmpty(locationFax)) ? string.Empty : locationFax;
            }

            // LoadNewContact runs before serializing so that whatever the user has typed travels
            // in the activity's contactInfoExtra to the location-choosing fragment.
            buttonChooseLocation.Click += ((sender, e) =>
            {
                LoadNewContact();
                contactInfoEditContext.contactInfoExtra = JsonConvert.SerializeObject(newContactInfo);
                contactInfoEditContext.SetAndStartContactLocationEditFragment();
            });

            StylesManager.Instance.Set01_Subheadline(textViewCompanyLocationName);
            StylesManager.Instance.Set01_Subheadline(textViewChooseLocation);
            StylesManager.Instance.Set02_Body1(textViewContactFirstNameTitle);
            StylesManager.Instance.Set01_Subheadline(editTextContactFirstNameValue);
            StylesManager.Instance.Set02_Body1(textViewContactMiddleNameTitle);
            StylesManager.Instance.Set01_Subheadline(editTextContactMiddleNameValue);
            StylesManager.Instance.Set02_Body1(textViewContactLastNameTitle);
            StylesManager.Instance.Set01_Subheadline(editTextContactLastNameValue);
            StylesManager.Instance.Set02_Body1(textViewContactCompanyTitle);
            StylesManager.Instance.Set01_Subheadline(editTextContactCompanyTitleValue);

            StylesManager.Instance.Set02_Body1(textViewCompanyRoleTitle);

            StylesManager.Instance.Set01_Subheadline(checkBoxProjectRecipient);
            StylesManager.Instance.Set01_Subheadline(checkBoxPrequalRecipient);
            StylesManager.Instance.Set01_Subheadline(checkBoxGeneralOrUpdateRecipient);

            textViewContactFirstNameTitle.Text = Core.ContactInfoString.LabelFirstName;
            textViewContactMiddleNameTitle.Text = Core.ContactInfoString.LabelMiddleName;
            textViewContactLastNameTitle.Text = Core.ContactInfoString.LabelLastName;
            textViewContactCompanyTitle.Text = Core.ContactInfoString.LabelCompanyTitle;
            textViewCompanyRoleTitle.Text = Core.ContactInfoString.LabelCompanyRole;

            // Hiding the checkbox and forcing prequal to false on myContactInfo before the clone
            // means both copies agree. A user without this permission therefore never sees, or
            // changes, a prequal flag.
            if (!User.Instance.CanManageContactPrequal())
            {
                checkBoxPrequalRecipient.Visibility = ViewStates.Gone;
                myContactInfo.SetIsPrequalRecipient(false);
            }


            // Only Enabled stays off. Checked can be set again later by LoadContactInfoViews in
            // the add modes or by PopulateContactViews from the contact's stored value.
            if (!User.Instance.CanManageContactProjectRecipient())
            {
                checkBoxProjectRecipient.Enabled = false;
                checkBoxProjectRecipient.Checked = false;
            }

            checkBoxProjectRecipient.Text = Core.ContactInfoString.LabelProjectRecipient;
            checkBoxPrequalRecipient.Text = Core.ContactInfoString.LabelPrequalRecipient;
            checkBoxGeneralOrUpdateRecipient.Text = Core.ContactInfoString.LabelGeneralUpdateRecipient;

            StylesManager.Instance.Set02_Body1(textViewContactEmailTitle);
            StylesManager.Instance.Set01_Subheadline(editTextContactEmailValue);
            StylesManager.Instance.Set02_Body1(textViewContactPhoneTitle);
            StylesManager.Instance.Set01_Subheadline(editTextContactPhoneValue);
            StylesManager.Instance.Set02_Body1(textViewContactMobileTitle);
            StylesManager.Instance.Set01_Subheadline(editTextContactMobileValue);
            StylesManager.Instance.Set02_Body1(textViewContactFaxTitle);
            StylesManager.Instance.Set01_Subheadline(editTextContactFaxValue);
            StylesManager.Instance.Set01_Subheadline(textViewTimeZoneTitle);

            textViewContactEmailTitle.Text = Core.ContactInfoString.LabelEmail; 
            textViewContactPhoneTitle.Text = Core.ContactInfoString.LabelPhone; 
            textViewContactFaxTitle.Text = Core.ContactInfoString.LabelFax;
            textViewContactMobileTitle.Text = Core.ContactInfoString.LabelMobile;
            textViewTimeZoneTitle.Text = Core.ContactInfoString.LabelTimeZone;

            // The clone is taken after LoadContactInfoViews. If the lists are fetched on a
            // background thread, though, SetRoleSpinner and SetTimeZoneSpinner run later and
            // change only myContactInfo. The copy picks up role and time zone only when
            // LoadNewContact reads the spinners.
            LoadContactInfoViews();

            newContactInfo = Core.ViewModels.Global.ZALLENEXToolBox.CloneByJson<Contact>(myContactInfo);

            // Set AddTextChangedLister Form Masked texts
            editTextContactPhoneValue.AfterTextChanged += HandleContactPhoneChanges;
            // Each masking handler rewrites its field on every edit. They are attached after the
            // initial population, so text loaded from the contact is left as stored until the user
            // types.
            editTextContactMobileValue.AfterTextChanged += HandleContactMobileChanges;
            editTextContactFaxValue.AfterTextChanged += HandleContactFaxChanges;

            return rootView;
        }
        /// <summary>
        /// The add actions default the project and general-update flags to true on both the model
        /// and the checkboxes; the edit actions copy the stored contact into the form. The spinner
        /// loading after the branch runs for every action, including one that matches neither
        /// branch.
        /// </summary>
        public void LoadContactInfoViews()
        {
            if (contactEditAction == ContactEditActions.csAdd.ToString() || contactEditAction == ContactEditActions.csNewInLocationChild.ToString())
            {
                myContactInfo.SetIsProjectRecipient(true);
                myContactInfo.SetIsGeneralUpdateRecipient(true);

                checkBoxProjectRecipient.Checked = true; 
                checkBoxGeneralOrUpdateRecipient.Checked = true;

                ShowAndSetADDView();

            } else if (contactEditAction == ContactEditActions.csEdit.ToString() || contactEditAction == ContactEditActions.csWithProjectPrequalEdit.ToString())
            {
                ShowAndSetEDITView();
                PopulateContactViews();
            }

            PopulateRoleAndTimezoneSpinners();

        }

        /// <summary>
        /// In edit mode the contact stays at its current location, so the choose-location row is
        /// hidden and only the toolbar title changes.
        /// </summary>
        void ShowAndSetEDITView()
        {
            contactInfoEditContext.ZALLENEXTitle = Core.ContactInfoString.LabelEditContact;            
            linearLayoutChooseLocationOption.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Example: a tap at 5000 ms elapsed realtime is accepted; a second tap at 5600 ms gives
        /// 600 &lt; 1000 and is ignored; a tap at 6100 ms is accepted again.
        /// </summary>
        void HandleConfirmEditContact(object sender, EventArgs e)
        {
            if (SystemClock.ElapsedRealtime() - myLastClickTime < 1000) { return; }
            myLastClickTime = SystemClock.ElapsedRealtime();

            ConfirmEditContactInfo();
        }
        /// <summary>
        /// Gathers the form into newContactInfo, validates it, and PATCHes it on a worker thread.
        /// Every outcome is handled back on the UI thread.
        /// </summary>
        void ConfirmEditContactInfo()
        {
            LoadNewContact();
            // ValidAllData returns null when the contact is valid; any other value is the message
            // shown in the alert, and nothing is sent.
            string wrongValidations = Core.Contact.ValidAllData(newContactInfo);
            if (wrongValidations != null)
            {
                CustomDialog.ShowAlertDialog(contactInfoEditContext, wrongValidations, GeneralString.LabelError).Show();
            }
            else
            {
                // When CheckForNetwork returns false, this method does nothing further: no dialog
                // from here and no request.
                if (UtilitiesHelper.CheckForNetwork(contactInfoEditContext))
                {
                    progressDialog = CustomDialog.ShowProgressDialog(contactInfoEditContext, GeneralString.LabelPleaseWait);

                    // The network call runs off the UI thread; all widget, toast and activity
                    // calls are moved back through RunOnUiThread.
                    new Thread(new ThreadStart(delegate
                    {
                        patchContactResponse = ContactDA.PatchContact(newContactInfo);

                        contactInfoEditContext.RunOnUiThread(() => {
                            switch (patchContactResponse.Status)
                            {
                                case StatusCode.Successful:
                                    Intent returnIntent = new Intent();
                                    contactInfoEditContext.SetResult(Result.Ok, returnIntent);
                                    // When the edit screen was not opened from the contact-info
                                    // screen, that screen is started for the returned contactKey
                                    // before this activity finishes, so the user lands on the
                                    // saved contact.
                                    if (contactInfoEditContext.comeFromContactInfo == false)
                                    {
                                        ContactInfoActivity.SetAndStartActivity(contactInfoEditContext, patchContactResponse.ResponseObject.contactKey, false);
                                    }
                                    contactInfoEditContext.Finish();
                                    break;                                
                                case StatusCode.SerializationError:
                                    Toast.MakeText(contactInfoEditContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                                    break;
                                // A passport key error shows a toast and sends the user to the
                                // login screen; the other named errors only show a toast.
                                case StatusCode.PassportKeyError:
                                    Toast.MakeText(contactInfoEditContext, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                                    LoginActivity.GoToLogin(contactInfoEditContext);
                                    break;
                                case StatusCode.AuthorizationError:
                                    Toast.MakeText(contactInfoEditContext, GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                                    break;
                                case StatusCode.ClientError:
                                    Toast.MakeText(contactInfoEditContext, GeneralString.LabelClientError, ToastLength.Short).Show();
                                    break;
                                // Unlisted statuses show the server's error message when one came
                                // back, otherwise the status name followed by the generic error
                                // label.
                                default:
                                    if (patchContactResponse.ErrorResponseObject != null) {
                                        Toast.MakeText(contactInfoEditContext,  patchContactResponse.ErrorResponseObject.message, ToastLength.Short).Show();                                    
                                    }else{
                                        Toast.MakeText(contactInfoEditContext, patchContactResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Short).Show();
                                    }
                                    break;
                            }
                            // Runs after every status branch, including the success branch after
                            // Finish has been called.
                            progressDialog.Dismiss();
                        });
                    })).Start();
                }               
            }
        }
        /// <summary>
        /// Sets the new-contact title. For csAdd it shows the location row; for
        /// csNewInLocationChild the location is fixed, so the row is hidden.
        /// </summary>
        void ShowAndSetADDView()
        {
            contactInfoEditContext.ZALLENEXTitle = Core.ContactInfoString.LabelNewContact;

            if (contactEditAction == ContactEditActions.csAdd.ToString())
            {
                linearLayoutChooseLocationOption.Visibility = ViewStates.Visible;
                textViewChooseLocation.Text = Core.ContactInfoString.LabelNewContactFor + myCompanyLocationName;

                // With no location name the button invites choosing one. With a name, the button
                // reads as a change option, the form is prefilled from myContactInfo, and the
                // confirm button is shown at once instead of waiting for an edit.
                if (String.IsNullOrEmpty(myCompanyLocationName))
                {
                    buttonChooseLocation.Text = Core.ContactInfoString.LabelChooseLocation;
                }
                else
                {
                    buttonChooseLocation.Text = Core.ContactInfoString.LabelChangeLocation;
                    PopulateContactViews();

                    // Clearing before adding keeps a single confirm button in RightButtons when
                    // this path runs more than once.
                    contactInfoEditContext.ClearLeftAndRightButtons(false, true);
                    contactInfoEditContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), HandleConfirmAddContact, contactInfoEditContext));                   
                }                
            } else if (contactEditAction == ContactEditActions.csNewInLocationChild.ToString())
            {          
                linearLayoutChooseLocationOption.Visibility = ViewStates.Gone;         
            }
        }
        /// <summary>
        /// Same one-second guard as the edit handler, and it shares the same static timestamp.
        /// </summary>
        void HandleConfirmAddContact(object sender, EventArgs e)
        {
            if (SystemClock.ElapsedRealtime() - myLastClickTime < 1000) { return; }
            myLastClickTime = SystemClock.ElapsedRealtime();
            ConfirmAddContact();
        }

        /// <summary>
        /// Gathers the form, checks both the contact and the chosen location, and POSTs the contact
        /// to myLocationId on a worker thread.
        /// </summary>
        public void ConfirmAddContact()
        {
            LoadNewContact();
            string wrongValidations = Core.Contact.ValidAllData(newContactInfo);
            // Only the exact empty string counts as a missing location here, and it takes
            // precedence: with myLocationId "" the alert asks for a location even if the contact
            // data also failed validation. A null id goes to the else branch.
            if (wrongValidations != null || myLocationId == "")
            {
                var alertDialog = (myLocationId == "") ? 
                    CustomDialog.ShowAlertDialog(contactInfoEditContext, Core.ContactInfoString.LabelChooseLocation, GeneralString.LabelValidationMessage) : 
                    CustomDialog.ShowAlertDialog(contactInfoEditContext, wrongValidations, GeneralString.LabelValidationMessage)  ; 

                // This method runs from a UI click, and RunOnUiThread executes at once when
                // already on the UI thread, so the alert shows immediately.
                contactInfoEditContext.RunOnUiThread(() =>
                {
                    alertDialog.Show();
                });                    
            }
            else
            {
                if (UtilitiesHelper.CheckForNetwork(contactInfoEditContext))
                {
                    progressDialog = CustomDialog.ShowProgressDialog(contactInfoEditContext, GeneralString.LabelPleaseWait);
                    
                    new Thread(new ThreadStart(delegate
                    {                        
                        // The contact is created under the location id taken from
                        // keyCompanyLocationId.
                        postContactResponse = LocationDA.PostCompanyLocationContact(myLocationId, newContactInfo);

                        contactInfoEditContext.RunOnUiThread(() => {
                            
                            switch (postContactResponse.Status)
                            {
                                case StatusCode.Successful:
                                    // Resets the working copy to the original, so the compared
                                    // pair is equal again before the activity finishes.
                                    newContactInfo = Core.ViewModels.Global.ZALLENEXToolBox.CloneByJson<Contact>(myContactInfo);

                                    Intent returnIntent = new Intent();
                                    contactInfoEditContext.SetResult(Result.Ok, returnIntent);                                    
                                    if (contactInfoEditContext.comeFromContactInfo == false)
                                    {
                                        ContactInfoActivity.SetAndStartActivity(contactInfoEditContext, postContactResponse.ResponseObject.contactKey, false);
                                    }
                                    contactInfoEditContext.Finish();
                                    break;                                
                                case StatusCode.SerializationError:
                                    Toast.MakeText(contactInfoEditContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                                    break;
                                case StatusCode.PassportKeyError:
                                    Toast.MakeText(contactInfoEditContext, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                                    LoginActivity.GoToLogin(contactInfoEditContext);
                                    break;
                                case StatusCode.AuthorizationError:
                                    Toast.MakeText(contactInfoEditContext, GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                                    break;
                                case StatusCode.ClientError:
                                    Toast.MakeText(contactInfoEditContext, GeneralString.LabelClientError, ToastLength.Short).Show();
                                    break;
                                default:
                                    if (postContactResponse.ErrorResponseObject != null)
                                    {
                                        Toast.MakeText(contactInfoEditContext, postContactResponse.ErrorResponseObject.message, ToastLength.Short).Show();
                                    }else{
                                        Toast.MakeText(contactInfoEditContext, postContactResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Short).Show();
                                    }
                                    break;     
                            }

                            // The progress dialog is hidden after every status branch, the same as
                            // in the edit flow.
                            progressDialog.Hide();
                        });


                    })).Start();

                }
            }
        }

        /// <summary>
        /// Copies every text field and the three recipient flags from myContactInfo into the
        /// widgets. Role and time zone are set separately by SetRoleSpinner and SetTimeZoneSpinner.
        /// </summary>
        void PopulateContactViews()
        {
            editTextContactFirstNameValue.Text = myContactInfo.firstName;
            editTextContactMiddleNameValue.Text = myContactInfo.middleName;
            editTextContactLastNameValue.Text = myContactInfo.lastName;
            editTextContactCompanyTitleValue.Text = myContactInfo.title;

            checkBoxProjectRecipient.Checked = myContactInfo.projectRecipient;
            checkBoxPrequalRecipient.Checked = (bool)myContactInfo.prequalRecipient;
            checkBoxGeneralOrUpdateRecipient.Checked = myContactInfo.generalOrUpdateRecipient;

            editTextContactEmailValue.Text = myContactInfo.email;
            editTextContactPhoneValue.Text = myContactInfo.phone;
            editTextContactFaxValue.Text = myContactInfo.fax;
            editTextContactMobileValue.Text = myContactInfo.mobile;
        }

        /// <summary>
        /// Rebuilds newContactInfo from the current widget state each time it is called. Because it
        /// overwrites every field it sets, calling it repeatedly gives the same result for the same
        /// form.
        /// </summary>
        void LoadNewContact()
        {
            // Cargar los datos del contact de las editText's
            if (newContactInfo is null)
            {
                // Reached only if the clone in OnCreateView has not happened yet or produced null,
                // so the method never writes to a null contact.
                newContactInfo = new Contact();
            }

            newContactInfo.SetFirstName(editTextContactFirstNameValue.Text);
            newContactInfo.SetMiddleName(editTextContactMiddleNameValue.Text);
            newContactInfo.SetLastName(editTextContactLastNameValue.Text);
            newContactInfo.SetTitle(editTextContactCompanyTitleValue.Text); 
            newContactInfo.SetEmail(editTextContactEmailValue.Text);
            newContactInfo.SetPhone(editTextContactPhoneValue.Text);
            newContactInfo.SetFax(editTextContactFaxValue.Text);
            newContactInfo.SetMobile(editTextContactMobileValue.Text);
            newContactInfo.SetIsPrequalRecipient(checkBoxPrequalRecipient.Checked);
            newContactInfo.SetIsProjectRecipient(checkBoxProjectRecipient.Checked);
            newContactInfo.SetIsGeneralUpdateRecipient(checkBoxGeneralOrUpdateRecipient.Checked);

            // The spinner position indexes companyRoleList directly, which relies on
            // companyRoleNamesList having been built from that list in the same order.
            if (companyRoleList != null)
            {
                newContactInfo.SetCompanyRole(companyRoleList[spinnerCompanyRoleHandler.GetSpinnerPosition()]);
            }                      

            if (timeZoneList != null)
            {
                newContactInfo.SetTimeZone(timeZoneList[spinnerTimeZoneHandler.GetSpinnerPosition()]);
            }

        }
        /// <summary>
        /// Each keystroke re-formats the whole mobile text through MaskPhoneOrMobile and writes it
        /// back to the field.
        /// </summary>
        void HandleContactMobileChanges(object sender, AfterTextChangedEventArgs e)
        {
            string maskedNumber = Core.ViewModels.Global.ZALLENEXToolBox.MaskPhoneOrMobile(e.Editable.ToString(), true);
            // Setting Text raises AfterTextChanged again. Detaching first stops the handler from
            // re-entering itself on its own write; it is re-attached afterwards for the next user
            // edit.
            editTextContactMobileValue.AfterTextChanged -= HandleContactMobileChanges;
            editTextContactMobileValue.Text = maskedNumber;
            // Writing Text moves the cursor to the start, so the cursor is put at the end of the
            // masked value so typing continues naturally.
            editTextContactMobileValue.SetSelection(maskedNumber.Length);
            editTextContactMobileValue.AfterTextChanged += HandleContactMobileChanges;
        }

        /// <summary>
        /// Same detach, write, reattach sequence as the mobile handler, applied to the phone field.
        /// </summary>
        void HandleContactPhoneChanges(object sender, AfterTextChangedEventArgs e)
        {
            string maskedNumber = Core.ViewModels.Global.ZALLENEXToolBox.MaskPhoneOrMobile(e.Editable.ToString(), true);
            editTextContactPhoneValue.AfterTextChanged -= HandleContactPhoneChanges;
            editTextContactPhoneValue.Text = maskedNumber;
            editTextContactPhoneValue.SetSelection(maskedNumber.Length);
            editTextContactPhoneValue.AfterTextChanged += HandleContactPhoneChanges;
        }

        /// <summary>
        /// Same pattern as the phone and mobile handlers, but the fax field is formatted by
        /// MaskFax.
        /// </summary>
        void HandleContactFaxChanges(object sender, AfterTextChangedEventArgs e)
        {
            string maskedNumber = Core.ViewModels.Global.ZALLENEXToolBox.MaskFax(e.Editable.ToString(), true);
            editTextContactFaxValue.AfterTextChanged -= HandleContactFaxChanges;
            editTextContactFaxValue.Text = maskedNumber;
            editTextContactFaxValue.SetSelection(maskedNumber.Length);
            editTextContactFaxValue.AfterTextChanged += HandleContactFaxChanges;
        }

        /// <summary>
        /// Wires every text field and recipient checkbox to HandleNextOrDoneButtons. Phone, mobile
        /// and fax then carry two AfterTextChanged handlers, the masking one and this one.
        /// </summary>
        void AddHandlersAfterTextChanged()
        {
            editTextContactFirstNameValue.AfterTextChanged += HandleChangesInContactInfo;
            editTextContactMiddleNameValue.AfterTextChanged += HandleChangesInContactInfo;
            editTextContactLastNameValue.AfterTextChanged += HandleChangesInContactInfo;
            editTextContactCompanyTitleValue.AfterTextChanged += HandleChangesInContactInfo;            
            editTextContactEmailValue.AfterTextChanged += HandleChangesInContactInfo;            
            editTextContactPhoneValue.AfterTextChanged += HandleChangesInContactInfo;
            editTextContactFaxValue.AfterTextChanged += HandleChangesInContactInfo;
            editTextContactMobileValue.AfterTextChanged += HandleChangesInContactInfo;

            checkBoxProjectRecipient.CheckedChange += HandleChangesInContactInfoCheckBox;
            checkBoxPrequalRecipient.CheckedChange += HandleChangesInContactInfoCheckBox;
            checkBoxGeneralOrUpdateRecipient.CheckedChange += HandleChangesInContactInfoCheckBox;            
        }

        /// <summary>
        /// Both change handlers ignore their arguments; any text or checkbox change simply triggers
        /// a full recompare of the form.
        /// </summary>
        void HandleChangesInContactInfo(object sender, AfterTextChangedEventArgs e)
        {
            HandleNextOrDoneButtons();
        }

        void HandleChangesInContactInfoCheckBox(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            HandleNextOrDoneButtons();
        }

        /// <summary>
        /// Takes the clicked position from the handler, writes that role's name back as the
        /// displayed value, then recomputes whether the form differs from the original.
        /// </summary>
        void EventItemClickCompanyRole()
        {
            // este evento es para que al momento de darle click a un item del dropdwon de companyrole,
            // se refleje el valor en la posicion 0 del dropdown
            Role selectedRole = companyRoleList[spinnerCompanyRoleHandler.GetSpinnerPosition()];
            spinnerCompanyRoleHandler.SetSpinnerValueAndUpdatePosition(spinnerCompanyRoleHandler.GetSpinnerPosition(), selectedRole.name);
            HandleNextOrDoneButtons();
        }

        /// <summary>
        /// Also stores the clicked time zone in timeZoneSelected before updating the displayed name
        /// with its fullName and recomputing the toolbar buttons.
        /// </summary>
        void EventItemClickTimeZone()
        {
            // este evento es para que al momento de darle click a un item del dropdwon de timezones,
            // se refleje el valor en la posicion 0 del dropdown
            timeZoneSelected = timeZoneList[spinnerTimeZoneHandler.GetSpinnerPosition()];
            spinnerTimeZoneHandler.SetSpinnerValueAndUpdatePosition(spinnerTimeZoneHandler.GetSpinnerPosition(), timeZoneSelected.fullName);
            HandleNextOrDoneButtons();
        }

        /// <summary>
        /// Recomputes the confirm button from scratch on every change. Example: the user types a
        /// letter and deletes it, so both JSON forms match again and the button disappears.
        /// </summary>
        void HandleNextOrDoneButtons()
        {
            // Cargar el nuevo contacto
            LoadNewContact();

            // IsEqualTo_ByJSON compares the two contacts by their JSON form, so any field
            // LoadNewContact sets, including role and time zone, counts as a change.
            if (myContactInfo.IsEqualTo_ByJSON(newContactInfo))
            {
                contactInfoEditContext.ClearLeftAndRightButtons(false, true);
            }
            else
            {
                // The button is cleared before adding, so repeated changes never stack more than
                // one confirm button.
                contactInfoEditContext.ClearLeftAndRightButtons(false, true);

                // Add actions confirm through HandleConfirmAddContact; every other action,
                // including the two edit actions, confirms through HandleConfirmEditContact.
                if (contactEditAction == ContactEditActions.csAdd.ToString() || contactEditAction == ContactEditActions.csNewInLocationChild.ToString())
                {
                    contactInfoEditContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), HandleConfirmAddContact, contactInfoEditContext));

                } else
                {
                    contactInfoEditContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), HandleConfirmEditContact, contactInfoEditContext));
                }
            }         
        }                
        /// <summary>
        /// Fills both spinners, from the lists already held in fields if available, otherwise by
        /// fetching them. It then either shows the add-confirm button at once or attaches the
        /// change handlers.
        /// </summary>
        void PopulateRoleAndTimezoneSpinners()
        {
            //Cargar el spinner de CompanyRole  y el de timeZones
            if (timeZoneNamesList != null && companyRoleList != null)
            {
                // Reused lists skip the network: only the spinners are reloaded and the stored
                // selection is re-applied.
                SetTimeZoneSpinner();
                SetRoleSpinner();

                // This condition holds exactly in the state ShowAndSetADDView creates for csAdd
                // with a location name, when it sets the button text to the change-location label.
                // In that case the confirm button is shown and no change handlers are attached.
                if (contactEditAction == ContactEditActions.csAdd.ToString() && buttonChooseLocation.Text == Core.ContactInfoString.LabelChangeLocation)
                {
                    contactInfoEditContext.ClearLeftAndRightButtons(false, true);
                    contactInfoEditContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), HandleConfirmAddContact, contactInfoEditContext));
                } else
                {
                    AddHandlersAfterTextChanged();
                }

                return;
            }
            
            // When CheckForNetwork returns false, the lists stay null, the spinners stay empty,
            // and LoadNewContact leaves role and time zone as cloned.
            if (UtilitiesHelper.CheckForNetwork(contactInfoEditContext))
            {
                progressDialog = CustomDialog.ShowProgressDialog(contactInfoEditContext, GeneralString.LabelPleaseWait);
                // Both lookups run one after the other on the same worker thread, so the UI
                // callback sees both responses.
                new Thread(new ThreadStart(delegate
                {
                    contactRolesResponse = ContactDA.GetContactRoles();
                    timeZoneResponse = TimeZoneDA.GetTimeZones();
                    
                    contactInfoEditContext.RunOnUiThread(() => {

                        // Roles are handled before time zones, and both handlers run even when the
                        // first one reports an error.
                        HandleContactRolesResponse();
                        HandleTimeZoneResponse();

                        if (contactEditAction == ContactEditActions.csAdd.ToString() && buttonChooseLocation.Text == Core.ContactInfoString.LabelChangeLocation)
                        {
                            contactInfoEditContext.ClearLeftAndRightButtons(false, true);
                            contactInfoEditContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), HandleConfirmAddContact, contactInfoEditContext));
                        } else
                        {
                            AddHandlersAfterTextChanged();
                        }

                        progressDialog.Hide();
                    });

                })).Start();
            }
        }

        /// <summary>
        /// On success it prepares the role list and spinner. NotFound hides the spinner and
        /// replaces the title text; the other statuses only toast, apart from a passport key error,
        /// which also goes to login.
        /// </summary>
        void HandleContactRolesResponse()
        {
            switch (contactRolesResponse.Status)
            {
                case StatusCode.Successful:
                    companyRoleList = contactRolesResponse.ResponseObject;
                    //Agregar al final de la lista un rol de defecto
                    Role firstRole = new Role();
                    firstRole.roleKey = "0";
                    firstRole.name = Core.ContactInfoString.LabelSelectRole;
                    // The placeholder role with key "0" is appended last. Example: three roles
                    // from the server give a count of 4, with the placeholder at index 3;
                    // SetRoleSpinner selects it for contacts with no role.
                    companyRoleList.Add(firstRole);                    

                    companyRoleNamesList = new List<string>();
                    foreach (Role r in companyRoleList)
                    {
                        companyRoleNamesList.Add(r.name);
                    }

                    SetRoleSpinner();

                    break;
                // After NotFound, companyRoleList stays null, so LoadNewContact skips setting a
                // role.
                case StatusCode.NotFound:
                    spinnerCompanyRoleHandler.SetSpinnerVisibility(ViewStates.Gone);
                    textViewCompanyRoleTitle.Text = Core.ContactInfoString.LabelThereAreNoCompanyRoles;
                    break;
                case StatusCode.SerializationError:
                    Toast.MakeText(contactInfoEditContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                    break;
                case StatusCode.PassportKeyError:
                    Toast.MakeText(contactInfoEditContext, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                    LoginActivity.GoToLogin(contactInfoEditContext);
                    break;
                // Unlike the time-zone handler, AuthorizationError and ClientError have no case
                // here and land in this default branch.
                default:
                    if (contactRolesResponse.ErrorResponseObject != null) {
                        Toast.MakeText(contactInfoEditContext, contactRolesResponse.ErrorResponseObject.message, ToastLength.Short).Show();
                    }else{
                        Toast.MakeText(contactInfoEditContext, contactRolesResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Short).Show();
                    }
                    break;
            }
        }

        /// <summary>
        /// Loads the names into the spinner and selects the contact's role, writing the matching
        /// list entry back into myContactInfo so the baseline holds the same role object the
        /// spinner reports.
        /// </summary>
        void SetRoleSpinner()
        {
            spinnerCompanyRoleHandler.LoadSpinner(contactInfoEditContext, companyRoleNamesList);
            // myContactInfo.role is dereferenced without a null check, so the contact must carry a
            // role object, even an empty one.
            if (String.IsNullOrEmpty(myContactInfo.role.roleKey))
            {
                // A contact with no role key gets the placeholder at index Count - 1, which is
                // where HandleContactRolesResponse appended it.
                myContactInfo.SetCompanyRole(companyRoleList[companyRoleList.Count - 1]);
                spinnerCompanyRoleHandler.SetSpinnerValueAndUpdatePosition(companyRoleList.Count- 1, null);
            }
            else
            {
                // The loop does not break, so with duplicate keys the last match wins. With no
                // match, the spinner keeps whatever LoadSpinner selected and myContactInfo keeps
                // its own role.
                for (int i = 0; i < companyRoleList.Count; i++)
                {
                    if (companyRoleList[i].roleKey == myContactInfo.role.roleKey)
                    {
                        myContactInfo.SetCompanyRole(companyRoleList[i]);
                        spinnerCompanyRoleHandler.SetSpinnerValueAndUpdatePosition(i, null);
                    }
                }
            }
        }

        void HandleTimeZoneResponse()
        {
            switch (timeZoneResponse.Status)
            {
                case StatusCode.Successful:
                    // timeZoneNamesList is built from timeZoneList in the same order, so a spinner
                    // position indexes both lists.
                    timeZoneList = timeZoneResponse.ResponseObject;

                    timeZoneNamesList = new List<string>();
                    foreach (ZALLENEXTimeZone timeZone in timeZoneList)
                    {
                        timeZoneNamesList.Add(timeZone.fullName);
                    }

                    SetTimeZoneSpinner();

                    break;
                // After NotFound, timeZoneList stays null, so LoadNewContact skips setting a time
                // zone.
                case StatusCode.NotFound:
                    spinnerTimeZoneHandler.SetSpinnerVisibility(ViewStates.Gone);
                    textViewTimeZoneTitle.Text = Core.ContactInfoString.LabelThereAreNoTimeZones;
                    break;
                case StatusCode.SerializationError:
                    Toast.MakeText(contactInfoEditContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                    break;
                case StatusCode.PassportKeyError:
                            Toast.MakeText(contactInfoEditContext, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                            LoginActivity.GoToLogin(contactInfoEditContext);
                            break;
                case StatusCode.AuthorizationError:
                            Toast.MakeText(contactInfoEditContext, GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                            break;
                case StatusCode.ClientError:
                    Toast.MakeText(contactInfoEditContext, GeneralString.LabelClientError, ToastLength.Short).Show();
                    break;
                default:
                    if (timeZoneResponse.ErrorResponseObject != null) {
                        Toast.MakeText(contactInfoEditContext, timeZoneResponse.ErrorResponseObject.message, ToastLength.Short).Show();
                    }else{
                        Toast.MakeText(contactInfoEditContext, timeZoneResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Short).Show();
                    }
                    break;
            }
        }
        /// <summary>
        /// Loads the names and selects the contact's time zone. With no key it falls back first to
        /// the entry keyed "1", then to index 1, and it writes the selection into both
        /// timeZoneSelected and myContactInfo.
        /// </summary>
        void SetTimeZoneSpinner()
        {
            spinnerTimeZoneHandler.LoadSpinner(contactInfoEditContext, timeZoneNamesList);
            // The null-conditional handles a contact whose timeZone object is null as well as one
            // with a blank key.
            if (String.IsNullOrWhiteSpace(myContactInfo.timeZone?.timeZoneKey))
            {
                foreach (ZALLENEXTimeZone timeZone in timeZoneList)
                {
                    // Every entry keyed "1" is selected in turn, so the last one wins. FindIndex
                    // returns the first index with that key.
                    if (timeZone.timeZoneKey == "1")
                    {
                        timeZoneSelected = timeZone;
                        myContactInfo.SetTimeZone(timeZone);
                        spinnerTimeZoneHandler.SetSpinnerValueAndUpdatePosition(timeZoneList.FindIndex(t => t.timeZoneKey == timeZone.timeZoneKey), null);
                    }
                }

                // Runs only when no entry keyed "1" exists. It takes index 1, so it needs at least
                // two entries or the indexer throws.
                if (String.IsNullOrEmpty(myContactInfo.timeZone?.timeZoneKey))
                {
                    timeZoneSelected = timeZoneList[1];
                    myContactInfo.SetTimeZone(timeZoneSelected);
                    spinnerTimeZoneHandler.SetSpinnerValueAndUpdatePosition(1, null);
                }
            }
            else
            {
                // Same no-break matching as the role loop: the last entry with the contact's key
                // is selected, and with no match the spinner and contact stay as loaded.
                for (int i = 0; i < timeZoneList.Count; i++)
                {
                    if (timeZoneList[i].timeZoneKey == myContactInfo.timeZone.timeZoneKey)
                    {
                        timeZoneSelected = timeZoneList[i];
                        spinnerTimeZoneHandler.SetSpinnerValueAndUpdatePosition(i, null);
                        myContactInfo.SetTimeZone(timeZoneList[i]);
                    }
                }
            }
        }
    }
}
