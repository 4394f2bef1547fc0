/*
 * Shows the details of one contact, fetched by the key passed in the launching Intent, and lets
 * the user call, email, save it to the device address book, edit it or delete it. OnCreate binds
 * and styles the views, hides the content and calls LoadAndSetContactInfo. That method fetches the
 * contact and its location on a background thread, then fills the views on the UI thread.
 * Extra-large screens show role, title, fax and time zone together, while other screens page
 * through three groups with arrow views. The save button depends on contacts permission, which is
 * rechecked in OnResume, and edits or deletes report back to the caller through activity results.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using TalriTix.Core;
using System;
using Android.Content.PM;
using Android;
using Android.Support.V4.Content;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Provider;
using Android.Telephony;
using Newtonsoft.Json;
using Android.Support.V4.View;
using Android.Graphics;
using Android.Util;
using Android.Content.Res;
using Android.Runtime;

namespace TalriTix.Droid
{
    /// <summary>
    /// Because orientation and screen size changes are declared as handled, rotating the device
    /// does not recreate the activity, so loaded data, the current phone page and the handler flags
    /// survive a rotation.
    /// </summary>
    [Activity(Label = "ContactInfoActivity", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ContactInfoActivity : MasterActivity
    {
        /// <summary>
        /// Both permissions are requested together. RequestReadAndWriteContactsPermission checks
        /// only ReadContacts to decide whether access is already granted, and
        /// OnRequestPermissionsResult reads the first result, which belongs to ReadContacts because
        /// it is listed first here.
        /// </summary>
        private readonly string[] PermissionsContacts = {Manifest.Permission.ReadContacts, Manifest.Permission.WriteContacts};
        private TextView textViewContactNameHeader;
        private TextView textViewCompanyLocationHeader;
        private TextView textViewArrowLeft;
        private TextView textViewArrowRight;
        private TextView textViewContactInfoRight1_Value;
        private TextView textViewContactInfoLeft1_Title;
        private TextView textViewContactInfoRight2_Value;
        private TextView textViewContactInfoLeft2_TItle;
        private TextView textViewMobileTitle;
        private TextView textViewMobileValue;
        private TextView textViewMobileIcon;
        private TextView textViewPhoneTitle;
        private TextView textViewPhoneValue;
        private TextView textViewPhoneIcon;
        private TextView textViewEmailTitle;
        private TextView textViewEmailValue;
        private TextView textViewEmailIcon;
        private TextView textViewCompanyRoleTitle;
        private TextView textViewCompanyRoleValue;
        private TextView textViewCompanyTitle;
        private TextView textViewCompanyNameValue;
        private TextView textViewFaxTitle;
        private TextView textViewFaxValue;
        private TextView textViewTimeZoneTitle;
        private TextView textViewTimeZoneValue;
        private TextView textViewProjectRecipientIcon;
        private TextView textViewProjectRecipientValue;
        private TextView textViewPrequalRecipientIcon;
        private TextView textViewPrequalRecipientValue;
        private TextView textViewGeneralOrUpdateIcon;
        private TextView textViewGeneralOrUpdateValue;
        private Button buttonSaveContact;
        private Android.Support.V7.App.ActionBarDrawerToggle mDrawerToggle;
        private LinearLayout linearLayoutContactInfoMainContainer;
        private LinearLayout linearLayoutContactInfo;
        private LinearLayout linearLayoutGeneralOrUpdate;

        /// <summary>
        /// Result of the most recent network check. When it is false, neither the load nor the
        /// delete makes a request, and no message is shown.
        /// </summary>
        private bool connectionON;
        /// <summary>
        /// Read from the launching Intent. The same key is used for fetching the contact, fetching
        /// its location and deleting it.
        /// </summary>
        private string contactKey;
        private bool comeFromGlobalSearch;
        /// <summary>
        /// These responses are fields because the background thread writes them and the UI-thread
        /// callback reads them. ConfigureButtonSaveContact treats a null contactByKeyResponse as
        /// "not loaded yet" and does nothing.
        /// </summary>
        private Response<Contact> contactByKeyResponse;
        private Response<LocationForList> contactLocationResponse;
        private Response deleteContactResponse;
        /// <summary>
        /// Set only when a load succeeds. The body setters and all of the call, email, save, edit
        /// and delete handlers read it, so they rely on a successful load having happened first.
        /// </summary>
        private Contact contactDetail;
        private LocationForList companyLocation;
        /// <summary>
        /// Current page on non-tablet screens: 0 shows role and title, 1 shows fax and time zone,
        /// and 2 shows the recipient flags. The arrow handlers move it by one in either direction.
        /// </summary>
        private int contactInfoBodyPosition;
        /// <summary>
        /// Keep the arrow Click lambdas from being attached again when LoadAndSetContactInfo reruns
        /// after an edit. Anonymous lambdas cannot be detached with -= the way the named handlers
        /// elsewhere are, so flags guard them instead.
        /// </summary>
        private bool arrowLeftHandlerExist;
        private bool arrowRightHandlerExist;
        /// <summary>
        /// Set after a successful load and by the permission callback. OnResume reads it to decide
        /// whether the save button is shown.
        /// </summary>
        private bool haveContactPermissions;
        /// <summary>
        /// Request code passed to RequestPermissions. OnRequestPermissionsResult ignores results
        /// that carry any other code.
        /// </summary>
        private const int REQUEST_CONTACTS_PERMISSION = 0;
        private ProgressDialog progressDialog;
        private IMenuItem closeItem;
        private View contactInfo;
        /// <summary>
        /// Set to this activity in OnCreate and cleared in OnBackPressed. The background-thread
        /// callbacks and the helper calls reach the activity through this field.
        /// </summary>
        public ContactInfoActivity self;

        //Constants
        public const string updatedContact = "updatedContact";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            self = this;

            // The layout is inflated into the base class's contentFrame before any FindViewById
            // call, so the lookups below can find its views.
            contactInfo = LayoutInflater.Inflate(Resource.Layout.ContactInfo, null);
            contentFrame.AddView(contactInfo);

            // These extras are written by SetAndStartActivity under the same ContactDA key names.
            // The flag defaults to false when the extra is absent.
            contactKey = Intent.GetStringExtra(ContactDA.keyCompanyContactsPersonId);
            comeFromGlobalSearch = Intent.GetBooleanExtra(ContactDA.keyComeFromMainMenu, false);
            arrowLeftHandlerExist = false;
            arrowRightHandlerExist = false;

            // Title, title icon and back button are set on base-class navigation properties rather
            // than on views in this layout.
            ZALLENEXTitle = ContactInfoString.LabelTitleContactInfo;
            TitleIcon = "}";
            LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this));

            linearLayoutContactInfoMainContainer = FindViewById<LinearLayout>(Resource.Id.linearLayoutContactInfoScrollView);
            textViewContactNameHeader = FindViewById<TextView>(Resource.Id.textViewContactNameHeader);
            textViewCompanyLocationHeader = FindViewById<TextView>(Resource.Id.textViewCompanyLocationHeader);
            textViewArrowLeft = FindViewById<TextView>(Resource.Id.textViewArrowLeft);
            textViewArrowRight = FindViewById<TextView>(Resource.Id.textViewArrowRight);
            linearLayoutContactInfo = FindViewById<LinearLayout>(Resource.Id.linearLayoutContactInfo);
            textViewContactInfoRight1_Value = FindViewById<TextView>(Resource.Id.textViewContactInfoRight1_Value);
            textViewContactInfoLeft1_Title = FindViewById<TextView>(Resource.Id.textViewContactInfoLeft1_Title);
            textViewContactInfoRight2_Value = FindViewById<TextView>(Resource.Id.textViewContactInfoRight2_Value);
            textViewContactInfoLeft2_TItle = FindViewById<TextView>(Resource.Id.textViewContactInfoLeft2_TItle);
            linearLayoutGeneralOrUpdate = FindViewById<LinearLayout>(Resource.Id.linearLayoutGeneralOrUpdate);
            textViewProjectRecipientIcon = FindViewById<TextView>(Resource.Id.textViewProjectRecipientIcon);
            textViewProjectRecipientValue = FindViewById<TextView>(Resource.Id.textViewProjectRecipientValue);
            textViewPrequalRecipientIcon = FindViewById<TextView>(Resource.Id.textViewPrequalRecipientIcon);
            textViewPrequalRecipientValue = FindViewById<TextView>(Resource.Id.textViewPrequalRecipientValue);
            textViewGeneralOrUpdateIcon = FindViewById<TextView>(Resource.Id.textViewGeneralOrUpdateIcon);
            textViewGeneralOrUpdateValue = FindViewById<TextView>(Resource.Id.textViewGeneralOrUpdateValue);
            textViewCompanyRoleTitle = FindViewById<TextView>(Resource.Id.textViewCompanyRoleTitle);
            textViewCompanyRoleValue = FindViewById<TextView>(Resource.Id.textViewCompanyRoleValue);
            textViewCompanyTitle = FindViewById<TextView>(Resource.Id.textViewCompanyTitle);
            textViewCompanyNameValue = FindViewById<TextView>(Resource.Id.textViewCompanyNameValue);
            textViewFaxTitle = FindViewById<TextView>(Resource.Id.textViewFaxTitle);
            textViewFaxValue = FindViewById<TextView>(Resource.Id.textViewFaxValue);
            textViewTimeZoneTitle = FindViewById<TextView>(Resource.Id.textViewTimeZoneTitle);
            textViewTimeZoneValue = FindViewById<TextView>(Resource.Id.textViewTimeZoneValue);
            textViewMobileTitle = FindViewById<TextView>(Resource.Id.textViewMobileTitle);
            textViewMobileValue = FindViewById<TextView>(Resource.Id.textViewMobileValue);
            textViewMobileIcon = FindViewById<TextView>(Resource.Id.textViewMobileIcon);
            textViewPhoneTitle = FindViewById<TextView>(Resource.Id.textViewPhoneTitle);
            textViewPhoneValue = FindViewById<TextView>(Resource.Id.textViewPhoneValue);
            textViewPhoneIcon = FindViewById<TextView>(Resource.Id.textViewPhoneIcon);
            textViewEmailTitle = FindViewById<TextView>(Resource.Id.textViewEmailTitle);
            textViewEmailValue = FindViewById<TextView>(Resource.Id.textViewEmailValue);
            textViewEmailIcon = FindViewById<TextView>(Resource.Id.textViewEmailIcon);
            buttonSaveContact = FindViewById<Button>(Resource.Id.buttonSaveContact);

            StylesManager.Instance.SetOrangeButton(buttonSaveContact);
            StylesManager.Instance.Set04_Title(textViewContactNameHeader);
            StylesManager.Instance.Set04_Body2Menu(textViewCompanyLocationHeader);
            StylesManager.Instance.Set02_Subheadline(textViewContactInfoLeft1_Title);
            StylesManager.Instance.Set01_Subheadline(textViewContactInfoRight1_Value);
            StylesManager.Instance.Set02_Subheadline(textViewContactInfoLeft2_TItle);
            StylesManager.Instance.Set01_Subheadline(textViewContactInfoRight2_Value);
            StylesManager.Instance.Set02_Body1(textViewMobileTitle);
            StylesManager.Instance.Set07_Subheadline(textViewMobileValue);
            StylesManager.Instance.Set02_Body1(textViewPhoneTitle);
            StylesManager.Instance.Set07_Subheadline(textViewPhoneValue);
            StylesManager.Instance.Set02_Body1(textViewEmailTitle);
            StylesManager.Instance.Set07_Subheadline(textViewEmailValue);

            // The icon views display glyph text. Whether each icon is drawn orange or gray is
            // decided later, depending on whether the matching value is present.
            textViewMobileIcon.Text = "\uE069";
            textViewPhoneIcon.Text = "\uE06D";
            textViewEmailIcon.Text = "w";
            // The content stays hidden until a successful load makes it visible, so empty labels
            // are never shown while loading, after a failure, or when there is no network.
            linearLayoutContactInfoMainContainer.Visibility = ViewStates.Gone;

            // This call returns as soon as the background thread starts, so the styling below runs
            // before the data arrives.
            LoadAndSetContactInfo();

            StylesManager.Instance.Set01_Subheadline(textViewProjectRecipientValue);
            StylesManager.Instance.Set01_Subheadline(textViewPrequalRecipientValue);
            StylesManager.Instance.Set01_Subheadline(textViewGeneralOrUpdateValue);
            StylesManager.Instance.SetAppGrayIcon_Subheadline(textViewProjectRecipientIcon);
            StylesManager.Instance.SetAppGrayIcon_Subheadline(textViewPrequalRecipientIcon);
            StylesManager.Instance.SetAppGrayIcon_Subheadline(textViewGeneralOrUpdateIcon);
        }

        /// <summary>
        /// Re-evaluates the save button each time the activity comes back to the foreground, for
        /// example after the permission dialog closes. A grant recorded by
        /// OnRequestPermissionsResult then shows the button, and ConfigureButtonSaveContact
        /// re-checks whether the contact already exists on the device.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (haveContactPermissions)
            {
                buttonSaveContact.Visibility = ViewStates.Visible;
                ConfigureButtonSaveContact();
            }
            else
            {
                buttonSaveContact.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Only an Ok result for the ContactUpdated request code, as sent by the edit screen,
        /// triggers a reload. The Ok result is then passed on to this activity's own caller, so
        /// that screen can refresh as well. All other codes are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if ((requestCode == Convert.ToInt32(CompanyEditActions.ContactUpdated)) && (resultCode == Result.Ok))
            { 
                LoadAndSetContactInfo();
                Intent returnIntent = new Intent();
                SetResult(Result.Ok, returnIntent);
            }
        }

        /// <summary>
        /// If the main menu drawer is open, Back only closes it. Otherwise the activity leaves:
        /// through the fragment back stack when it has more than one entry, by starting the
        /// dashboard when this activity is the task root, or else by finishing.
        /// </summary>
        public override void OnBackPressed()
        {
            if (!MainMenu.Instance.menuOpen)
            {
                // Cleared before leaving, so any later code that goes through self finds it null.
                self = null;
                if (SupportFragmentManager.BackStackEntryCount > 1)
                {
                    base.OnBackPressed();
                }
                else
                {
                    if (IsTaskRoot)
                    {
                        SetResult(Result.Canceled);
                        DashboardActivity.SetAndStartActivity(this);
                    }
                    else
                    {
                        Finish();
                    }
                }
            }
            else
            {
                sceneView.CloseDrawer(GravityCompat.Start);
            }
        }

		#region Search Methods
		/// <summary>
		/// Keeps closeItem hidden while the search action view is expanded and shows it again on
		/// collapse. Returning true lets the expand or collapse go ahead.
		/// </summary>
		private class ContactInfoSearchItemListener : Java.Lang.Object, MenuItemCompat.IOnActionExpandListener
        {
            private ContactInfoActivity contactInfoContext;

            public ContactInfoSearchItemListener(ContactInfoActivity contactInfoContext)
            {
                this.contactInfoContext = contactInfoContext;
            }

            public bool OnMenuItemActionCollapse(IMenuItem item)
            {
                contactInfoContext.closeItem.SetVisible(true);
                return true;
            }

            public bool OnMenuItemActionExpand(IMenuItem item)
            {
                contactInfoContext.closeItem.SetVisible(false);
                return true;
            }

        }
		#endregion

		/// <summary>
		/// Starts this screen for the given contact key. The key and the flag travel as extras that
		/// OnCreate reads back.
		/// </summary>
		public static void SetAndStartActivity(Activity context, string contactKey, bool comeFromMainMenu = false)
        {
            MainMenu.Instance.menuOpen = false;
            Bundle extras = new Bundle();
            extras.PutString(ContactDA.keyCompanyContactsPersonId, contactKey);
            extras.PutBoolean(ContactDA.keyComeFromMainMenu, comeFromMainMenu);
            Intent newActivity = new Intent(context, typeof(ContactInfoActivity));
            newActivity.PutExtras(extras);
            // When launched from the main menu, the caller marks itself Canceled and finishes its
            // affinity before the new activity is started.
            if (comeFromMainMenu)
            {
                context.SetResult(Result.Canceled);
                context.FinishAffinity();
            }
            // Launches from LocationDetailActivity or ContactsListActivity use the ContactUpdated
            // request code, so those screens can tell the Ok result this screen sets after an edit
            // or delete apart from other results. Every other caller uses request code 1.
            if ((context.GetType() == typeof(LocationDetailActivity)) || (context.GetType() == typeof(ContactsListActivity)))
            {
                context.StartActivityForResult(newActivity, Convert.ToInt32(CompanyEditActions.ContactUpdated));
            }
            else
            {
                context.StartActivityForResult(newActivity, 1);
            }
        }

        /// <summary>
        /// Fetches the contact and its location, then fills the whole screen. It runs from OnCreate
        /// and again from OnActivityResult after an edit, which is why handlers below are guarded
        /// against being attached twice.
        /// </summary>
        public void LoadAndSetContactInfo()
        {
            // With no network nothing is fetched, no message appears and the content stays hidden.
            connectionON = UtilitiesHelper.CheckForNetwork(self);
            if (connectionON)
            {
                progressDialog = CustomDialog.ShowProgressDialog(self, GeneralString.LabelPleaseWait);
                // The two blocking calls run one after the other on a plain thread. All view
                // updates are marshalled back through RunOnUiThread, because views may only be
                // touched on the UI thread.
                new System.Threading.Thread(() =>
                {
                    contactByKeyResponse = ContactDA.GetContactByKey(contactKey);
                    contactLocationResponse = ContactDA.GetContactLocation(contactKey);
                    self.RunOnUiThread(() =>
                    {
                        // The two statuses are combined with a bitwise AND. When both carry the
                        // same status, the result equals that status; for example, two Successful
                        // values give Successful. Mixed outcomes reduce to whatever value the AND
                        // produces, and values with no matching case go to default.
                        switch (contactByKeyResponse.Status & contactLocationResponse.Status)
                        {
                            case StatusCode.Successful:
                                contactDetail = contactByKeyResponse.ResponseObject;
                                
                                // Broadcasts the freshly loaded contact as JSON on the
                                // updatedContact action, so any registered receiver can update its
                                // own copy.
                                Intent updateContactBroadCast = new Intent(updatedContact);
                                var contactDetailSerialized = JsonConvert.SerializeObject(contactDetail);
                                updateContactBroadCast.PutExtra(updatedContact, contactDetailSerialized);
                                SendBroadcast(updateContactBroadCast);
                                
                                companyLocation = contactLocationResponse.ResponseObject;
                                // Edit and Delete are added only when the user can manage contacts
                                // at this location and the contact is not public. Both branches
                                // make the same ClearLeftAndRightButtons call first.
                                if (User.Instance.CanManageContact(companyLocation.locationKey) && (contactByKeyResponse.ResponseObject.isPublic == false))
                                {
                                    ClearLeftAndRightButtons(false, true);
                                    RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE03A"), HandleEditContact, self));
                                    RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE036"), HandleDeleteContact, self));
                                }
                                else
                                {
                                    ClearLeftAndRightButtons(false, true);
                                }
                                // Users who cannot manage the prequal setting do not see the
                                // prequal recipient row at all.
                                if (!User.Instance.CanManageContactPrequal())
                                {
                                    textViewPrequalRecipientIcon.Visibility = ViewStates.Gone;
                                    textViewPrequalRecipientValue.Visibility = ViewStates.Gone;
                                }
                                linearLayoutContactInfoMainContainer.Visibility = ViewStates.Visible;
                                textViewContactNameHeader.Text = contactDetail.GetFullName();
                                // When the company and location name is empty, the header line is
                                // hidden instead of being left blank.
                                if (companyLocation.GetCompanyLocationName() != string.Empty)
                                {
                                    textViewCompanyLocationHeader.Text = companyLocation.GetCompanyLocationName();
                                }
                                else
                                {
                                    textViewCompanyLocationHeader.Visibility = ViewStates.Gone;
                                }

                                // SizeMask isolates the screen size bits. Only extra-large screens
                                // get the full tablet body; large and smaller screens get the
                                // paged phone body with arrows.
                                if ((Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask) == ScreenLayout.SizeXlarge)
                                {
                                    StylesManager.Instance.Set02_Subheadline(textViewCompanyRoleTitle);
                                    StylesManager.Instance.Set01_Subheadline(textViewCompanyRoleValue);
                                    StylesManager.Instance.Set02_Subheadline(textViewCompanyTitle);
                                    StylesManager.Instance.Set01_Subheadline(textViewCompanyNameValue);
                                    StylesManager.Instance.Set02_Subheadline(textViewFaxTitle);
                                    StylesManager.Instance.Set01_Subheadline(textViewFaxValue);
                                    StylesManager.Instance.Set02_Subheadline(textViewTimeZoneTitle);
                                    StylesManager.Instance.Set01_Subheadline(textViewTimeZoneValue);
                                    SetContactInfoBodyInTablets();
                                }
                                else
                                {
                                    // The arrow views get glyph text and gray icon styling, and
                                    // their titles and values are styled the same way as in
                                    // OnCreate.
                                    textViewArrowLeft.Text = "I";
                                    textViewArrowRight.Text = "0";
                                    StylesManager.Instance.SetAppGrayIcon_Headline(textViewArrowLeft);
                                    StylesManager.Instance.SetAppGrayIcon_Headline(textViewArrowRight);
                                    StylesManager.Instance.Set02_Subheadline(textViewContactInfoLeft1_Title);
                                    StylesManager.Instance.Set02_Subheadline(textViewContactInfoLeft2_TItle);
                                    StylesManager.Instance.Set01_Subheadline(textViewContactInfoRight1_Value);
                                    StylesManager.Instance.Set01_Subheadline(textViewContactInfoRight2_Value);

                                    // Every reload starts again on page 0, whatever page was
                                    // showing before.
                                    SetContactInfoBodyInPhones(0);
                                    // The arrow handlers read contactInfoBodyPosition when they
                                    // are tapped, not when they are attached, so a single
                                    // attachment keeps working across reloads.
                                    if (!arrowLeftHandlerExist)
                                    {
                                        textViewArrowLeft.Click += (object sender, EventArgs e) =>
                                        {
                                            SetContactInfoBodyInPhones(contactInfoBodyPosition - 1);
                                        };
                                        arrowLeftHandlerExist = true;
                                    }
                                    if (!arrowRightHandlerExist)
                                    {
                                        textViewArrowRight.Click += (object sender, EventArgs e) =>
                                        {
                                            SetContactInfoBodyInPhones(contactInfoBodyPosition + 1);
                                        };
                                        arrowRightHandlerExist = true;
                                    }
                                }
                                // The recipient rows are also filled here, because on tablets
                                // SetContactInfoBodyInPhones never runs. Each flag shows one glyph
                                // when set and another when not.
                                textViewProjectRecipientValue.Text = ContactInfoString.LabelProjectRecipient;
                                if (contactDetail.projectRecipient)
                                {
                                    textViewProjectRecipientIcon.Text = "\uE02E";
                                }
                                else
                                {
                                    textViewProjectRecipientIcon.Text = "m";
                                }
                                textViewPrequalRecipientValue.Text = ContactInfoString.LabelPrequalRecipient;
                                // Any value other than true gets the unset glyph.
                                if (contactDetail.prequalRecipient == true)
                                {
                                    textViewPrequalRecipientIcon.Text = "\uE02E";
                                }
                                else
                                {
                                    textViewPrequalRecipientIcon.Text = "m";
                                }
                                textViewGeneralOrUpdateValue.Text = ContactInfoString.LabelGeneralUpdateRecipient;
                                if (contactDetail.generalOrUpdateRecipient)
                                {
                                    textViewGeneralOrUpdateIcon.Text = "\uE02E";
                                }
                                else
                                {
                                    textViewGeneralOrUpdateIcon.Text = "m";
                                }

                                textViewMobileTitle.Text = ContactInfoString.LabelMobile;
                                textViewMobileValue.Text = contactDetail.mobile;
                                // A non-empty number gets an orange icon and tap-to-call on both
                                // the value and the icon. Removing the handler before adding it
                                // keeps exactly one subscription even after repeated reloads.
                                if (contactDetail.mobile != string.Empty)
                                {
                                    StylesManager.Instance.SetAppOrangeIcon_Headline(textViewMobileIcon);
                                    textViewMobileValue.Click -= HandleCallMobile;
                                    textViewMobileValue.Click += HandleCallMobile;
                                    textViewMobileIcon.Click -= HandleCallMobile;
                                    textViewMobileIcon.Click += HandleCallMobile;
                                }
                                else
                                {
                                    StylesManager.Instance.SetAppGrayIcon_Headline(textViewMobileIcon);
                                }

                                textViewPhoneTitle.Text = ContactInfoString.LabelPhone;
                                textViewPhoneValue.Text = contactDetail.phone;
                                // Same pattern as the mobile row: an orange icon and call handlers
                                // only when the phone value is not empty.
                                if (contactDetail.phone != string.Empty)
                                {
                                    StylesManager.Instance.SetAppOrangeIcon_Headline(textViewPhoneIcon);
                                    textViewPhoneValue.Click -= HandleCallPhone;
                                    textViewPhoneValue.Click += HandleCallPhone;
                                    textViewPhoneIcon.Click -= HandleCallPhone;
                                    textViewPhoneIcon.Click += HandleCallPhone;
                                }
                                else
                                {
                                    StylesManager.Instance.SetAppGrayIcon_Headline(textViewPhoneIcon);
                                }

                                textViewEmailTitle.Text = ContactInfoString.LabelEmail;
                                textViewEmailValue.Text = contactDetail.email;
                                // Same pattern again, but the handler opens an email to the
                                // contact's address.
                                if (contactDetail.email != string.Empty)
                                {
                                    StylesManager.Instance.SetAppOrangeIcon_Headline(textViewEmailIcon);
                                    textViewEmailValue.Click -= HandleSendEmail;
                                    textViewEmailValue.Click += HandleSendEmail;
                                    textViewEmailIcon.Click -= HandleSendEmail;
                                    textViewEmailIcon.Click += HandleSendEmail;
                                }
                                else
                                {
                                    StylesManager.Instance.SetAppGrayIcon_Headline(textViewEmailIcon);
                                }

                                // The permission is checked only after a successful load. While a
                                // request or rationale snackbar is pending, the method returns
                                // false and the button stays hidden until OnResume sees the grant.
                                haveContactPermissions = self.RequestReadAndWriteContactsPermission();
                                if (haveContactPermissions)
                                {
                                    buttonSaveContact.Visibility = ViewStates.Visible;
                                    ConfigureButtonSaveContact();
                                }
                                else
                                {
                                    buttonSaveContact.Visibility = ViewStates.Gone;
                                }
                                break;
                            case StatusCode.ClientError:
                                Toast.MakeText(self, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                break;
                            case StatusCode.NetworkError:
                                Toast.MakeText(self, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                break;
                            // A passport key error shows a message and sends the user back to the
                            // login screen.
                            case StatusCode.PassportKeyError:
                                Toast.MakeText(self, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                LoginActivity.GoToLogin(self);
                                break;
                            case StatusCode.AuthorizationError:
                                Toast.MakeText(self, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                break;
                            case StatusCode.ServerError:
                                Toast.MakeText(self, GeneralString.LabelClientError, ToastLength.Long).Show();
                                break;
                            // An unrecognised or mixed status shows the network error and leaves
                            // the screen.
                            default:
                                Toast.MakeText(self, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
                                self.OnBackPressed();
                                break;
                        }
                        // Hidden after every branch, success or failure.
                        progressDialog.Hide();
                    });

                }).Start();
            }

        }

        /// <summary>
        /// Fills the single two-row body for one page and shows only the arrows that lead
        /// somewhere. Example: at position 0 the left arrow is hidden; tapping right gives 1, where
        /// both arrows are shown; tapping right again gives 2, where the right arrow is hidden. The
        /// arrows therefore keep the position within 0 to 2, and any other value only updates the
        /// stored position.
        /// </summary>
        private void SetContactInfoBodyInPhones(int position)
        {
            contactInfoBodyPosition = position;
            switch (position)
            {
                case 0: 
                    linearLayoutGeneralOrUpdate.Visibility = ViewStates.Gone;
                    linearLayoutContactInfo.Visibility = ViewStates.Visible;
                    textViewArrowLeft.Visibility = ViewStates.Gone;
                    textViewArrowRight.Visibility = ViewStates.Visible;
                    textViewContactInfoLeft1_Title.Text = ContactInfoString.LabelCompanyRole + ":";
                    // Cleared before the optional role is written, so an earlier value does not
                    // linger when role is null.
                    textViewContactInfoRight1_Value.Text = string.Empty;
                    if (contactDetail.role != null)
                    {
                        textViewContactInfoRight1_Value.Text = contactDetail.role.name;
                    }
                    textViewContactInfoLeft2_TItle.Text = ContactInfoString.LabelCompanyTitle + ":";
                    textViewContactInfoRight2_Value.Text = contactDetail.title;
                    break;
                case 1:
                    linearLayoutGeneralOrUpdate.Visibility = ViewStates.Gone;
                    linearLayoutContactInfo.Visibility = ViewStates.Visible;
                    textViewArrowLeft.Visibility = ViewStates.Visible;
                    textViewArrowRight.Visibility = ViewStates.Visible;
                    textViewContactInfoLeft1_Title.Text = ContactInfoString.LabelFax + ":";
                    textViewContactInfoLeft2_TItle.Text = ContactInfoString.LabelTimeZone + ":";
                    textViewContactInfoRight1_Value.Text = contactDetail.fax;
                    // Cleared before the optional time zone is written, for the same reason as the
                    // role.
                    textViewContactInfoRight2_Value.Text = string.Empty;
                    if (contactDetail.timeZone != null)
                    {
                        textViewContactInfoRight2_Value.Text = contactDetail.timeZone.fullName;
                    }
                    break;
                case 2:
                    // Page 2 swaps the two-row body out for the recipient block and repeats the
                    // same glyph choices made during the load.
                    linearLayoutGeneralOrUpdate.Visibility = ViewStates.Visible;
                    linearLayoutContactInfo.Visibility = ViewStates.Gone;
                    textViewArrowLeft.Visibility = ViewStates.Visible;
                    textViewArrowRight.Visibility = ViewStates.Gone;
                    textViewProjectRecipientValue.Text = ContactInfoString.LabelProjectRecipient;
                    if (contactDetail.projectRecipient)
                    {
                        textViewProjectRecipientIcon.Text = "\uE02E";
                    }
                    else
                    {
                        textViewProjectRecipientIcon.Text = "m";
                    }
                    textViewPrequalRecipientValue.Text = ContactInfoString.LabelPrequalRecipient;
                    if (contactDetail.prequalRecipient == true)
                    {
                        textViewPrequalRecipientIcon.Text = "\uE02E";
                    }
                    else
                    {
                        textViewPrequalRecipientIcon.Text = "m";
                    }
                    textViewGeneralOrUpdateValue.Text = ContactInfoString.LabelGeneralUpdateRecipient;
                    if (contactDetail.generalOrUpdateRecipient)
                    {
                        textViewGeneralOrUpdateIcon.Text = "\uE02E";
                    }
                    else
                    {
                        textViewGeneralOrUpdateIcon.Text = "m";
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes role, title, fax and time zone into their own rows on extra-large screens. The
        /// role is cleared before the optional role name is written.
        /// </summary>
        private void SetContactInfoBodyInTablets()
        {

            textViewCompanyRoleTitle.Text = ContactInfoString.LabelCompanyRole + ":";
            textViewCompanyRoleValue.Text = string.Empty;
            if (contactDetail.role != null)
                textViewCompanyRoleValue.Text = contactDetail.role.name;
            textViewCompanyTitle.Text = ContactInfoString.LabelCompanyTitle + ":";
            textViewCompanyNameValue.Text = contactDetail.title;
            textViewFaxTitle.Text = ContactInfoString.LabelFax + ":";
            textViewFaxValue.Text = contactDetail.fax;
            textViewTimeZoneTitle.Text = ContactInfoString.LabelTimeZone + ":";
            if (contactDetail.timeZone != null)
                textViewTimeZoneValue.Text = contactDetail.timeZone.fullName;
        }

        /// <summary>
        /// Passes the name, title, email, mobile, phone and fax to the helper that adds the contact
        /// to the device.
        /// </summary>
        private void HandleSaveContact(object sender, EventArgs e)
        {
            UtilitiesHelper.AddContact(self, contactDetail.GetFullName(), contactDetail.title, contactDetail.email, contactDetail.mobile, contactDetail.phone, contactDetail.fax);        
        }

        /// <summary>
        /// Calls the number that is on screen. It is attached only when the mobile value is not
        /// empty.
        /// </summary>
        private void HandleCallMobile(object sender, EventArgs e)
        {
            UtilitiesHelper.MakeACall(self, contactDetail.mobile);
        }

        private void HandleCallPhone(object sender, EventArgs e)
        {
            UtilitiesHelper.MakeACall(self, contactDetail.phone);
        }

        /// <summary>
        /// Opens an email to the contact's address through the helper.
        /// </summary>
        private void HandleSendEmail(object sender, EventArgs e)
        {
            UtilitiesHelper.SendEmail(self, contactDetail.email);
        }

        /// <summary>
        /// Returns true only when contacts access is already available. Otherwise it starts a
        /// request, either directly or through a snackbar whose OK action makes the request, and
        /// returns false; the outcome arrives in OnRequestPermissionsResult.
        /// </summary>
        private bool RequestReadAndWriteContactsPermission()
        {
            // Runtime permissions exist only from API 23 (M) onward. Before that, permissions are
            // granted at install, so true is returned.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (self.CheckSelfPermission(Manifest.Permission.ReadContacts) == Permission.Granted)
                {
                    return true;
                }
                else if (self.ShouldShowRequestPermissionRationale(Manifest.Permission.ReadContacts))
                {
                    var alert = UtilitiesHelper.SetSnackBar(myActivity, fabInMaster, ContactInfoString.LabelFeedbackContactPermission);
                    alert.SetAction(GeneralString.LabelOk, v => self.RequestPermissions(PermissionsContacts, ContactInfoActivity.REQUEST_CONTACTS_PERMISSION));
                    alert.Show();
                    return false;
                }
                else
                {
                    self.RequestPermissions(PermissionsContacts, ContactInfoActivity.REQUEST_CONTACTS_PERMISSION);
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Records the outcome for the contacts request and shows a matching snackbar. It does not
        /// show the save button itself; OnResume does that when the activity returns to the
        /// foreground.
        /// </summary>
        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
			if (requestCode == REQUEST_CONTACTS_PERMISSION)
            {
                if (grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    UtilitiesHelper.SetSnackBar(myActivity, fabInMaster, ContactInfoString.LabelFeedbackContactPermissionAvailable).Show();
                    haveContactPermissions = true;
                }
                else
                {
                    UtilitiesHelper.SetSnackBar(myActivity, fabInMaster, ContactInfoString.LabelFeedbackContactPermissionDenied).Show();
                    haveContactPermissions = false;
                }
            }
        }

        /// <summary>
        /// Disables the save button and removes its handler when a contact with the same mobile
        /// number and full name already exists on the device. Otherwise it enables the button with
        /// its normal label and attaches exactly one save handler. It does nothing before the first
        /// successful load.
        /// </summary>
        private void ConfigureButtonSaveContact()
        {
            if (contactByKeyResponse != null)
            {
                if (UtilitiesHelper.ContactExist(self, contactDetail.mobile, contactDetail.GetFullName()))
                {
                    buttonSaveContact.Enabled = false;
                    buttonSaveContact.Text = ContactInfoString.LabelFeedbackContactAlreadyExist;
                    buttonSaveContact.Click -= HandleSaveContact;
                }
                else
                {
                    buttonSaveContact.Enabled = true;
                    buttonSaveContact.Text = ContactInfoString.LabelButtonSaveContact;
                    buttonSaveContact.Click -= HandleSaveContact;
                    buttonSaveContact.Click += HandleSaveContact;
                }
            }
        }
        /// <summary>
        /// Opens the edit screen in edit mode with the loaded contact and its location key and
        /// name. An Ok result for ContactUpdated makes OnActivityResult reload this screen.
        /// </summary>
        private void HandleEditContact(object sender, EventArgs e)
        {
            ContactInfoEditActivity.SetAndStartActivity(self, contactDetail, companyLocation.locationKey, companyLocation.locationName, ContactEditActions.csEdit, false);
        }

        /// <summary>
        /// Asks for confirmation showing the contact's name, then deletes it on a background
        /// thread. Nothing happens without a network.
        /// </summary>
        private void HandleDeleteContact(object sender, EventArgs e)
        {
            connectionON = UtilitiesHelper.CheckForNetwork(self);
            if (connectionON)
            {
                Android.App.AlertDialog.Builder alertDialog = CustomDialog.ShowAlertDialog(self, ContactInfoString.LabelAlertDeleteContact, contactDetail.GetFullName());
                alertDialog.SetPositiveButton(GeneralString.LabelOk, (senderAlert, args) =>
                {
                    progressDialog = CustomDialog.ShowProgressDialog(self, GeneralString.LabelPleaseWait);
                    new System.Threading.Thread(() =>
                    {
                        deleteContactResponse = ContactDA.DeleteContact(contactKey);
                        self.RunOnUiThread(() =>
                        {
                            // The Ok result is set before leaving, so a caller that used the
                            // ContactUpdated request code learns that the contact is gone.
                            if (deleteContactResponse.Status == StatusCode.Successful)
                            {
                                Toast.MakeText(self, ContactListString.LabelActionSuccessful, ToastLength.Long).Show();
                                Intent returnIntent = new Intent();
                                SetResult(Result.Ok, returnIntent);
                                self.OnBackPressed();
                            }
                            else
                            {
                                Toast.MakeText(self, deleteContactResponse.Message, ToastLength.Long).Show();
                                progressDialog.Hide();
                            }
                            // After a successful delete the progress dialog is still showing, so
                            // it is hidden here; the failure branch has already hidden it.
                            if (progressDialog.IsShowing)
                            {
                                progressDialog.Hide();
                            }
                        });
                    }).Start();
                });
                // Cancel only disposes the builder; nothing is sent to the server.
                alertDialog.SetNegativeButton(GeneralString.LabelCancel, (senderAlert, args) => {
                    alertDialog.Dispose();
                });
                alertDialog.Show();
            }
        }
    }
}
