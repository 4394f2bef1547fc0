/*
 * Shows one company and one of its locations inside a LocationDetailActivity, and lets the user
 * edit, add or delete them. All data is read from the host activity's myCompanyAndLocationDetail.
 * OnCreateView inflates the layout, looks up every view, sets labels and styles, and hides buttons
 * for public companies or missing permissions. It then calls Populate to fill in the values.
 * Choosing a location in the spinner asks the activity to load that location, which can lead to
 * Populate running again. Each delete asks for confirmation, runs the server call on a worker
 * thread, and handles the result back on the UI thread. On success it sets an Ok result for the
 * locations list and leaves the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Extensions.FractionLayout;
using Extensions.SlidingUpPanel;
using TalriTix.Core;
using TalriTix.Core.DataAccess;
using TalriTix.Core.ViewModels;
using TalriTix.Core.ViewModels.Common;
using TalriTix.Droid.Utilities.Toolbars;
using Rune = Java.Lang.Character;

namespace TalriTix.Droid
{
    /// <summary>
    /// Fragment whose host must be a LocationDetailActivity, because OnCreateView casts Activity to
    /// that type and reads all displayed data from it.
    /// </summary>
    public class LocationInfoFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Host activity, set on every OnCreateView. It supplies the company and location data, the
        /// selected location key, and the context used for dialogs, toasts and started activities.
        /// </summary>
        LocationDetailActivity locationDetailContext;
        /// <summary>
        /// Inflated layout returned to the fragment manager; every view lookup in OnCreateView
        /// searches inside it.
        /// </summary>
        View rootView;

        private TextView textViewHeaderCompanyInfo;
        private TextView textViewHeaderLocation;

        private TextView textViewCompanyNameTitle;
        private TextView textViewCompanyNameValue;

        private TextView textViewHeaderpublicCompany;

        private TextView textViewHeadquartersTitle;
        private TextView textViewHeadquartersValue;

        private TextView textViewLocationTitle;

        private TextView textViewOrganizationTitle;
        private TextView textViewOrganizationValue;

        private TextView textViewWebSiteTitle;
        private TextView textViewWebSiteValue;

        private TextView textViewQualificationsTitle;
        private TextView textViewQualificationsValue;

        private TextView textViewFEINTitle;
        private TextView textViewFEINValue;

        private TextView textViewExpirationDateTitle;
        private TextView textViewExpirationDateValue;

        private TextView textViewContractLimitTitle;
        private TextView textViewContractLimitValue;

        /// <summary>
        /// From here down the fields are static, so they are shared by all instances of this
        /// fragment. Each OnCreateView overwrites them with the views of the newest inflated
        /// layout.
        /// </summary>
        private static TextView textViewLocationNameTitle;
        private static TextView textViewLocationNameValue;

        private static TextView textViewPhoneTitle;
        private static TextView textViewPhoneValue;

        private static TextView textViewFaxTitle;
        private static TextView textViewFaxValue;

        private static TextView textViewManagedByTitle;
        private static TextView textViewManagedByValue;

        private static TextView textViewInternalOfficeTitle;
        private static TextView textViewInternalOfficeValue;

        private static TextView textViewSharedOfficesTitle;
        private static TextView textViewSharedOfficesValue;

        private static TextView textViewDUNSTitle;
        private static TextView textViewDUNSValue;

        private static TextView textViewPhysicalAddressTitle;
        private static TextView textViewFullAddressValue;

        private static Button buttonEditCompanyInfo;
        private static Button buttonAddLocation;
        private static Button buttonEditLocation;

        private static Button buttonDeleteCompanyInfo;
        private static Button buttonDeleteLocation;

        /// <summary>
        /// Result of the most recent network check. Both delete handlers set it before deciding
        /// whether to show the confirmation dialog.
        /// </summary>
        private static bool connectionON;

        /// <summary>
        /// Written on the worker thread by the delete calls and read afterwards inside the
        /// RunOnUiThread callback, which runs after the assignment in the same delegate.
        /// </summary>
        private static Response responseDeleteCompany;
        private static Response responseDeleteLocation;

        /// <summary>
        /// Wraps the location selector. LoadCompany fills it with location names, and
        /// EventItemClickLocation maps its position back to an entry in
        /// companyInformation.locations.
        /// </summary>
        private static SpinnerHandler spinnerLocationsHandler;

        /// <summary>
        /// Assigned in each OnCreateView, so it refers to the most recently created instance of
        /// this fragment.
        /// </summary>
        public static Android.Support.V4.App.Fragment self;

        /// <summary>
        /// Builds the view in four stages: it looks up the views, sets static labels and styles,
        /// hides controls the user may not use, and fills in data through Populate. Populate runs
        /// last so that the value fields already have their styles when text is assigned.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // An explicit cast, so it throws InvalidCastException if the fragment is hosted by any
            // other activity type.
            locationDetailContext = (LocationDetailActivity)Activity;
            self = this;

            // Read before inflation because it decides which buttons are hidden and whether the
            // public-company message header is shown.
            var isPublicCompany = locationDetailContext.myCompanyAndLocationDetail.locationInformation.isPublic;

            // attachToRoot is false because the fragment manager attaches the returned view to the
            // container itself.
            rootView = inflater.Inflate(Resource.Layout.LocationInfoFragment, container, false);

            //************************************************************************************
            //UI control variable initialization

            textViewHeaderCompanyInfo = rootView.FindViewById<TextView>(Resource.Id.textViewHeaderCompanyInfo);
            textViewHeaderLocation = rootView.FindViewById<TextView>(Resource.Id.textViewHeaderLocation);

            textViewHeaderpublicCompany = rootView.FindViewById<TextView>(Resource.Id.textViewHeaderpublicCompany);
            textViewCompanyNameTitle = rootView.FindViewById<TextView>(Resource.Id.textViewCompanyNameTitle);
            textViewCompanyNameValue = rootView.FindViewById<TextView>(Resource.Id.textViewCompanyNameValue);
            textViewHeadquartersTitle = rootView.FindViewById<TextView>(Resource.Id.textViewHeadquartersTitle);
            textViewHeadquartersValue = rootView.FindViewById<TextView>(Resource.Id.textViewHeadquartersValue);

            textViewLocationTitle = rootView.FindViewById<TextView>(Resource.Id.textViewLocationTitle);
            // The spinner handler is built from the container layout, a TextView found under the
            // ImageViewSpinnerLocation id, and EventItemClickLocation as its selection callback.
            var linearLayoutSpinnerLocation = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutSpinnerLocation);
            var ImageViewSpinnerLocation = rootView.FindViewById<TextView>(Resource.Id.ImageViewSpinnerLocation);
            spinnerLocationsHandler = new SpinnerHandler(Activity, linearLayoutSpinnerLocation, ImageViewSpinnerLocation, EventItemClickLocation);
            buttonAddLocation = rootView.FindViewById<Button>(Resource.Id.buttonAddLocation);

            textViewOrganizationTitle = rootView.FindViewById<TextView>(Resource.Id.textViewOrganizationTitle);
            textViewOrganizationValue = rootView.FindViewById<TextView>(Resource.Id.textViewOrganizationValue);

            textViewWebSiteTitle = rootView.FindViewById<TextView>(Resource.Id.textViewWebSiteTitle);
            textViewWebSiteValue = rootView.FindViewById<TextView>(Resource.Id.textViewWebSiteValue);

            textViewFEINTitle = rootView.FindViewById<TextView>(Resource.Id.textViewFEINTitle);
            textViewFEINValue = rootView.FindViewById<TextView>(Resource.Id.textViewFEINValue);

            textViewQualificationsTitle = rootView.FindViewById<TextView>(Resource.Id.textViewQualificationsTitle);
            textViewQualificationsValue = rootView.FindViewById<TextView>(Resource.Id.textViewQualificationsValue);

            textViewExpirationDateTitle = rootView.FindViewById<TextView>(Resource.Id.textViewExpirationDateTitle);
            textViewExpirationDateValue = rootView.FindViewById<TextView>(Resource.Id.textViewExpirationDateValue);

            textViewContractLimitTitle = rootView.FindViewById<TextView>(Resource.Id.textViewContractLimitTitle);
            textViewContractLimitValue = rootView.FindViewById<TextView>(Resource.Id.textViewContractLimitValue);

            textViewLocationNameTitle = rootView.FindViewById<TextView>(Resource.Id.textViewLocationNameTitle);
            textViewLocationNameValue = rootView.FindViewById<TextView>(Resource.Id.textViewLocationNameValue);

            textViewPhoneTitle = rootView.FindViewById<TextView>(Resource.Id.textViewPhoneTitle);
            textViewPhoneValue = rootView.FindViewById<TextView>(Resource.Id.textViewPhoneValue);

            textViewFaxTitle = rootView.FindViewById<TextView>(Resource.Id.textViewFaxTitle);
            textViewFaxValue = rootView.FindViewById<TextView>(Resource.Id.textViewFaxValue);

            textViewManagedByTitle = rootView.FindViewById<TextView>(Resource.Id.textViewManagedByTitle);
            textViewManagedByValue = rootView.FindViewById<TextView>(Resource.Id.textViewManagedByValue);

            textViewInternalOfficeTitle = rootView.FindViewById<TextView>(Resource.Id.textViewInternalOfficeTitle);
            textViewInternalOfficeValue = rootView.FindViewById<TextView>(Resource.Id.textViewInternalOfficeValue);

            textViewSharedOfficesTitle = rootView.FindViewById<TextView>(Resource.Id.textViewSharedOfficesTitle);
            textViewSharedOfficesValue = rootView.FindViewById<TextView>(Resource.Id.textViewSharedOfficesValue);

            textViewDUNSTitle = rootView.FindViewById<TextView>(Resource.Id.textViewDUNSTitle);
            textViewDUNSValue = rootView.FindViewById<TextView>(Resource.Id.textViewDUNSValue);

            textViewPhysicalAddressTitle = rootView.FindViewById<TextView>(Resource.Id.textViewPhysicalAddressTitle);
            textViewFullAddressValue = rootView.FindViewById<TextView>(Resource.Id.textViewFullAddressValue);

            buttonEditCompanyInfo = rootView.FindViewById<Button>(Resource.Id.buttonEditCompanyInfo);
            buttonDeleteCompanyInfo = rootView.FindViewById<Button>(Resource.Id.buttonDeleteCompanyInfo);
            buttonEditLocation = rootView.FindViewById<Button>(Resource.Id.buttonEditLocation);
            buttonDeleteLocation = rootView.FindViewById<Button>(Resource.Id.buttonDeleteLocation);

            // A public company loses all four edit and delete buttons and shows a message header
            // instead. The permission checks below only ever set Gone, never Visible, so these
            // buttons stay hidden whatever the user's rights.
            if (isPublicCompany)
            {
                buttonEditCompanyInfo.Visibility = ViewStates.Gone;
                buttonDeleteCompanyInfo.Visibility = ViewStates.Gone;
                buttonEditLocation.Visibility = ViewStates.Gone;
                buttonDeleteLocation.Visibility = ViewStates.Gone;
                textViewHeaderpublicCompany.Visibility = ViewStates.Visible;
                textViewHeaderpublicCompany.Text = CompanyDetailString.MessagePublicCompany;
                StylesManager.Instance.Set01_Body2Menu(textViewHeaderpublicCompany);
            }

            //************************************************************************************
            //UI set values

            textViewHeaderCompanyInfo.Text = CompanyDetailString.LabelHeaderInfo;
            StylesManager.Instance.Set01_Body2Menu(textViewHeaderCompanyInfo);
            // The edit and delete buttons get one-character texts. The same two values are used
            // for the company pair and the location pair, so both pairs look alike.
            buttonEditCompanyInfo.Text = "\uE03A";
            StylesManager.Instance.SetAppOrangeIcon_Headline(buttonEditCompanyInfo);
            buttonDeleteCompanyInfo.Text = "\uE036";
            StylesManager.Instance.SetAppOrangeIcon_Headline(buttonDeleteCompanyInfo);
            textViewHeaderLocation.Text = CompanyDetailString.LabelHeaderLocation;
            StylesManager.Instance.Set01_Body2Menu(textViewHeaderLocation);
            buttonEditLocation.Text = "\uE03A";
            StylesManager.Instance.SetAppOrangeIcon_Headline(buttonEditLocation);
            buttonDeleteLocation.Text = "\uE036";
            StylesManager.Instance.SetAppOrangeIcon_Headline(buttonDeleteLocation);

            textViewCompanyNameTitle.Text = CompanyDetailString.LabelCompanyName;
            StylesManager.Instance.Set02_Body1(textViewCompanyNameTitle);
            StylesManager.Instance.Set01_Subheadline(textViewCompanyNameValue);

            textViewHeadquartersTitle.Text = CompanyDetailString.LabelHeadquarters;
            StylesManager.Instance.Set02_Body1(textViewHeadquartersTitle);
            StylesManager.Instance.Set01_Subheadline(textViewHeadquartersValue);

            textViewLocationTitle.Text = CompanyDetailString.LabelLocation;
            StylesManager.Instance.Set02_Body1(textViewLocationTitle);
            buttonAddLocation.Text = "\uE067";
            StylesManager.Instance.SetAppOrangeIcon_Headline(buttonAddLocation);

            textViewOrganizationTitle.Text = CompanyDetailString.LabelOrganization;
            StylesManager.Instance.Set02_Body1(textViewOrganizationTitle);
            StylesManager.Instance.Set01_Subheadline(textViewOrganizationValue);

            textViewExpirationDateTitle.Text = CompanyDetailString.LabelExpirationDate;
            StylesManager.Instance.Set02_Body1(textViewExpirationDateTitle);
            StylesManager.Instance.Set01_Subheadline(textViewExpirationDateValue);

            textViewWebSiteTitle.Text = CompanyDetailString.LabelWebSite;
            StylesManager.Instance.Set02_Body1(textViewWebSiteTitle);
            StylesManager.Instance.Set01_Subheadline(textViewWebSiteValue);

            textViewQualificationsTitle.Text = CompanyDetailString.LabelQualification;
            StylesManager.Instance.Set02_Body1(textViewQualificationsTitle);
            StylesManager.Instance.Set01_Subheadline(textViewQualificationsValue);

            textViewContractLimitTitle.Text = CompanyDetailString.LabelContractLimit;
            StylesManager.Instance.Set02_Body1(textViewContractLimitTitle);
            StylesManager.Instance.Set01_Subheadline(textViewContractLimitValue);

            textViewFEINTitle.Text = CompanyDetailString.LabelFEIN;
            StylesManager.Instance.Set02_Body1(textViewFEINTitle);
            StylesManager.Instance.Set01_Subheadline(textViewFEINValue);

            textViewLocationNameTitle.Text = CompanyDetailString.LabelLocationName;
            StylesManager.Instance.Set02_Body1(textViewLocationNameTitle);
            StylesManager.Instance.Set01_Subheadline(textViewLocationNameValue);

            textViewPhoneTitle.Text = CompanyDetailString.LabelPhone;
            StylesManager.Instance.Set02_Body1(textViewPhoneTitle);
            StylesManager.Instance.Set01_Subheadline(textViewPhoneValue);

            textViewFaxTitle.Text = CompanyDetailString.LabelFax;
            StylesManager.Instance.Set02_Body1(textViewFaxTitle);
            StylesManager.Instance.Set01_Subheadline(textViewFaxValue);

            textViewManagedByTitle.Text = CompanyDetailString.LabelManagedby;
            StylesManager.Instance.Set02_Body1(textViewManagedByTitle);
            StylesManager.Instance.Set01_Subheadline(textViewManagedByValue);

            textViewInternalOfficeTitle.Text = CompanyDetailString.LabelInternalOffice;
            StylesManager.Instance.Set02_Body1(textViewInternalOfficeTitle);
            StylesManager.Instance.Set01_Subheadline(textViewInternalOfficeValue);

            textViewSharedOfficesTitle.Text = CompanyDetailString.LabelSharedOffice;
            StylesManager.Instance.Set02_Body1(textViewSharedOfficesTitle);
            StylesManager.Instance.Set01_Subheadline(textViewSharedOfficesValue);

            textViewDUNSTitle.Text = CompanyDetailString.LabelDUNS;
            StylesManager.Instance.Set02_Body1(textViewDUNSTitle);
            StylesManager.Instance.Set01_Subheadline(textViewDUNSValue);

            textViewPhysicalAddressTitle.Text = CompanyDetailString.LabelHeaderPhysicalAddress;
            StylesManager.Instance.Set02_Body1(textViewPhysicalAddressTitle);
            StylesManager.Instance.Set01_Subheadline(textViewFullAddressValue);

            //*************************************************************************************
            //UI permissions
            if (!User.Instance.CanManageCompanyLocation(locationDetailContext.locationSelectedId))
            {
                buttonEditCompanyInfo.Visibility = ViewStates.Gone;
            }

            if (!User.Instance.CanDeleteCompany(locationDetailContext.locationSelectedId))
            {
                buttonDeleteCompanyInfo.Visibility = ViewStates.Gone;
            }

            if (!User.Instance.CanManageCompanyLocation(locationDetailContext.locationSelectedId))
            {
                buttonEditLocation.Visibility = ViewStates.Gone;
            }

            if (!User.Instance.CanDeleteCompany(locationDetailContext.locationSelectedId))
            {
                buttonDeleteLocation.Visibility = ViewStates.Gone;
            }

            // The add-location button needs both the add permission and a non-public company;
            // either failing condition hides it.
            if (!User.Instance.CanAddLocation() || isPublicCompany)
            {
                buttonAddLocation.Visibility = ViewStates.Gone;
            }

            // The null-conditional gives a null key when the location has no manager, and that
            // null is passed on to the qualification permission check. Only the qualifications
            // title is hidden here; the value field keeps its visibility.
            var selectedUserKey = locationDetailContext.myCompanyAndLocationDetail.locationInformation.UserLocationManager?.UserKey;
            if (!User.Instance.CanManageCompanyQualifications(selectedUserKey))
            {
                textViewQualificationsTitle.Visibility = ViewStates.Gone;
            }

            Populate();

            return rootView;
        }
		
        /// <summary>
        /// Public so the data can be redrawn after the activity reloads its detail object. The
        /// company part runs before the location part. Each part first removes and then re-adds its
        /// button click handlers, which keeps each button at a single subscription however often
        /// this runs.
        /// </summary>
        public void Populate()
        {
            LoadCompany();
            LoadLocationInfo();
        }


        /// <summary>
        /// Fills the company section and the location spinner from companyInformation, and finds
        /// the spinner position that matches the selected location.
        /// </summary>
        private void LoadCompany()
        {
            var companyDetail = locationDetailContext.myCompanyAndLocationDetail.companyInformation;

            // Removing the handler before adding it means repeated calls leave exactly one
            // subscription; removing a handler that is not attached has no effect.
            buttonEditCompanyInfo.Click -= HandleButtonEditCompanyInfoClick;
            buttonEditCompanyInfo.Click += HandleButtonEditCompanyInfoClick;
            buttonDeleteCompanyInfo.Click -= HandleButtonDeleteCompanyInfoClick;
            buttonDeleteCompanyInfo.Click += HandleButtonDeleteCompanyInfoClick;

            textViewCompanyNameValue.Text = companyDetail.name;
            textViewHeadquartersValue.Text = companyDetail.headquarters.name;

            // Collects the location names in list order so that a spinner position equals an index
            // into companyInformation.locations. EventItemClickLocation relies on this.
            List<string> locationsName = new List<string>();

            // The index of the location whose key equals locationSelectedId, defaulting to 0. For
            // keys 10, 20 and 30 with 20 selected, the loop sets it to 1. With no match it stays
            // 0, and with duplicate keys the last match wins.
            int locationIndex = 0;
            for (int index = 0; index < companyDetail.locations.Count; index++)
            {
                locationsName.Add(companyDetail.locations[index].name);
                if (companyDetail.locations[index].locationKey == locationDetailContext.locationSelectedId)
                {
                    locationIndex = index;
                }
            }

            // With no locations the spinner is neither loaded nor repositioned, so it keeps
            // whatever it showed before.
            if (locationsName.Count > 0)
            {
                spinnerLocationsHandler.LoadSpinner(locationDetailContext, locationsName);
                // Moves the spinner to the matching location; null is passed as the value
                // argument.
                spinnerLocationsHandler.SetSpinnerValueAndUpdatePosition(locationIndex, null);
            }

            buttonAddLocation.Click -= HandleButtonAddLocationClick;
            buttonAddLocation.Click += HandleButtonAddLocationClick;


            textViewOrganizationValue.Text = companyDetail.organization;
            // A null expiration date gives an empty field. Otherwise the date is shown as a
            // two-digit month, two-digit day and four-digit year, joined by hyphens.
            textViewExpirationDateValue.Text = companyDetail.ExpirationDate.HasValue ? companyDetail.ExpirationDate.Value.ToString("MM-dd-yyyy") : string.Empty;
            textViewWebSiteValue.Text = companyDetail.website;

            // A non-empty website gets the linked style and a click that opens it through
            // UtilitiesHelper.OpenWeb. The lambda reads the TextView's text when clicked, not when
            // attached.
            if (textViewWebSiteValue.Text != string.Empty)
            {
                StylesManager.Instance.Set07_Subheadline(textViewWebSiteValue);
                textViewWebSiteValue.Click += (sender, e) => { UtilitiesHelper.OpenWeb(locationDetailContext, textViewWebSiteValue.Text); };
            }

            // When qualification is null the field is not assigned, so it keeps its previous text.
            if (companyDetail.qualification != null)
            {
                textViewQualificationsValue.Text = companyDetail.qualification.name;
            }

            // A null or empty contract limit leaves the field unassigned. Otherwise the number is
            // formatted by UtilitiesHelper.SetNumberFormat and prefixed with a dollar sign.
            if (!string.IsNullOrEmpty(companyDetail.contractLimit))
            {
                textViewContractLimitValue.Text = "$" +  UtilitiesHelper.SetNumberFormat(companyDetail.contractLimit);
            }

            textViewFEINValue.Text = companyDetail.fein;
        }
        /// <summary>
        /// Spinner selection callback. It takes the current spinner position as an index into
        /// companyInformation.locations, which works because LoadCompany filled the spinner in that
        /// same order. If the chosen key equals the loaded location's key, nothing happens.
        /// Otherwise it records the new key, asks the activity to fetch and load that location, and
        /// updates the spinner to show the chosen name at that position.
        /// </summary>
        void EventItemClickLocation()
        {
            var locationSelectedInfo = locationDetailContext.myCompanyAndLocationDetail.companyInformation.locations[spinnerLocationsHandler.GetSpinnerPosition()];

            if (locationDetailContext.myCompanyAndLocationDetail.locationInformation.locationKey != locationSelectedInfo.locationKey)
            {
                locationDetailContext.locationSelectedId = locationSelectedInfo.locationKey;
                locationDetailContext.GetAndLoadCompanyLocationDetail(locationSelectedInfo.locationKey);
                spinnerLocationsHandler.SetSpinnerValueAndUpdatePosition(spinnerLocationsHandler.GetSpinnerPosition(), locationSelectedInfo.name);
            }
        }

        /// <summary>
        /// Fills the location section from locationInformation and re-binds the edit and delete
        /// location buttons in the same remove-then-add way as LoadCompany.
        /// </summary>
        private void LoadLocationInfo()
        {
            var locationInfo = locationDetailContext.myCompanyAndLocationDetail.locationInformation;

            buttonEditLocation.Click -= HandleButtonEditLocationClick;
            buttonEditLocation.Click += HandleButtonEditLocationClick;
            buttonDeleteLocation.Click -= HandleButtonDeleteLocationClick;
            buttonDeleteLocation.Click += HandleButtonDeleteLocationClick;

            textViewLocationNameValue.Text = locationInfo.name;
            textViewFaxValue.Text = locationInfo.fax;

            // Without a manager, or without an internal office below, the matching field is left
            // unassigned.
            if (locationInfo.UserLocationManager != null)
            {
                textViewManagedByValue.Text = locationInfo.UserLocationManager.GetFullName();
            }

            if (locationInfo.internalOffice != null)
            {
                textViewInternalOfficeValue.Text = locationInfo.internalOffice.name;
            }

            // Names of shared offices are joined with a comma and a space, so offices North and
            // South show as "North, South". An empty list leaves the field unassigned.
            if (locationInfo.sharedOffices.Count > 0)
            {
                var sharedofficesname = new List<string>(from s in locationInfo.sharedOffices select s.name);
                textViewSharedOfficesValue.Text = string.Join(", ", sharedofficesname);
            }

            // DUNS values are joined with a bare comma and no space, so values A and B show as
            // "A,B".
            textViewDUNSValue.Text = string.Join(",", locationInfo.duns);

            // Only address1 of the physical address is displayed.
            textViewFullAddressValue.Text = locationInfo.PhysicalAddress.address1;
            textViewPhoneValue.Text = locationInfo.phone;

            // A non-empty phone gets the linked style and a click that dials it. The number is
            // split on 'x' and only the first part is passed to UtilitiesHelper.MakeACall, so
            // 1234x56 dials 1234.
            if (textViewPhoneValue.Text != string.Empty)
            {
                string[] phoneArray = locationInfo.phone.Split('x');
                if (phoneArray != null)
                {
                    textViewPhoneValue.Click += (sender, e) => { UtilitiesHelper.MakeACall(locationDetailContext, phoneArray[0]); };
                    StylesManager.Instance.Set07_Subheadline(textViewPhoneValue);
                }
            }
        }

        /// <summary>
        /// Opens the edit screen in EDIT mode and hands it the whole company-and-location detail
        /// object.
        /// </summary>
        private void HandleButtonEditCompanyInfoClick(object s, EventArgs e)
        {
            CompanyLocationEditActivity.SetAndStartActivity(locationDetailContext, CompanyEditActions.EDIT, locationDetailContext.myCompanyAndLocationDetail);
        }

        /// <summary>
        /// Deletes the company after a network check and user confirmation. With no network the
        /// method simply returns, with no dialog or message.
        /// </summary>
        private void HandleButtonDeleteCompanyInfoClick(object sender, EventArgs e)
        {
            connectionON = UtilitiesHelper.CheckForNetwork(locationDetailContext);

            if (connectionON == true)
            {
                // The confirmation dialog uses the delete-company label together with the
                // company's name.
                Android.App.AlertDialog.Builder alertDialog = CustomDialog.ShowAlertDialog(locationDetailContext,
                    CompanyDetailString.LabelAlertDeleteCompany,
                    locationDetailContext.myCompanyAndLocationDetail.companyInformation.name);

                alertDialog.SetPositiveButton(GeneralString.LabelOk, (senderAlert, args) =>
                {
                    // The progress dialog is shown on the UI thread before the worker starts, and
                    // it is hidden at the end of the UI-thread callback after every status branch.
                    ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(locationDetailContext, GeneralString.LabelPleaseWait);

                    // The delete call runs on a new thread so the UI thread is not blocked. All
                    // view and toast work is then posted back through RunOnUiThread, because
                    // Android views may only be touched from the UI thread.
                    new System.Threading.Thread(new ThreadStart(delegate
                    {
                        responseDeleteCompany = CompanyDA.DeleteCompany(locationDetailContext.myCompanyAndLocationDetail.companyInformation.companyKey);
                        locationDetailContext.RunOnUiThread(() =>
                        {
                            switch (responseDeleteCompany.Status)
                            {
                                // On success a toast is shown, the Ok result is set, and then the
                                // activity's back action runs. The result must be set first so the
                                // caller receives it.
                                case StatusCode.Successful:
                                    Toast.MakeText(locationDetailContext, ContactListString.LabelActionSuccessful, ToastLength.Short).Show();
                                    UpdateLocationsListActivity();
                                    locationDetailContext.OnBackPressed();
                                    break;
                                case StatusCode.SerializationError:
                                    Toast.MakeText(locationDetailContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                                    break;
                                case StatusCode.NetworkError:
                                    Toast.MakeText(locationDetailContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Short).Show();
                                    break;
                                // A passport key error shows its message and then sends the user
                                // to the login screen through LoginActivity.GoToLogin.
                                case StatusCode.PassportKeyError:
                                    Toast.MakeText(locationDetailContext, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                                    LoginActivity.GoToLogin(locationDetailContext);
                                    break;
                                case StatusCode.AuthorizationError:
                                    Toast.MakeText(locationDetailContext, GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                                    break;
                                case StatusCode.ClientError:
                                    Toast.MakeText(locationDetailContext, GeneralString.LabelClientError, ToastLength.Short).Show();
                                    break;
                                // Any status not listed above shows the message carried in the
                                // response's ErrorResponseObject.
                                default:
                                    if (responseDeleteCompany != null)
                                    {
                                        Toast.MakeText(locationDetailContext, responseDeleteCompany.ErrorResponseObject.message, ToastLength.Short).Show();
                                    }
                                    break;
                            }
                            progressDialog.Hide();
                        });
                    })).Start();
                });

                // Cancel disposes the builder and runs no delete.
                alertDialog.SetNegativeButton(GeneralString.LabelCancel, (senderAlert, args) => { alertDialog.Dispose(); });

                alertDialog.Show();
            }
        }


        /// <summary>
        /// Opens the edit screen in ADD_LOCATION_TO_COMPANY mode with the current detail object,
        /// which gives the company context for the new location.
        /// </summary>
        private void HandleButtonAddLocationClick(object s, EventArgs e)
        {
            CompanyLocationEditActivity.SetAndStartActivity(locationDetailContext, CompanyEditActions.ADD_LOCATION_TO_COMPANY, locationDetailContext.myCompanyAndLocationDetail);
        }
        /// <summary>
        /// Opens the edit screen in EDIT_LOCATION mode for the location currently loaded in the
        /// detail object.
        /// </summary>
        private void HandleButtonEditLocationClick(object s, EventArgs e)
        {
            CompanyLocationEditActivity.SetAndStartActivity(locationDetailContext, CompanyEditActions.EDIT_LOCATION, locationDetailContext.myCompanyAndLocationDetail);
        }

        /// <summary>
        /// Follows the same steps as the company delete, but confirms with the location's name and
        /// deletes by the loaded location's key through LocationDA.
        /// </summary>
        private void HandleButtonDeleteLocationClick(object sender, EventArgs e)
        {
            connectionON = UtilitiesHelper.CheckForNetwork(locationDetailContext);

            if (connectionON == true)
            {
                Android.App.AlertDialog.Builder alertDialog = CustomDialog.ShowAlertDialog(locationDetailContext,
                    CompanyDetailString.LabelAlertDeleteLocation,
                    locationDetailContext.myCompanyAndLocationDetail.locationInformation.name);

                alertDialog.SetPositiveButton(GeneralString.LabelOk, (senderAlert, args) =>
                {
                    var progressDialog = CustomDialog.ShowProgressDialog(locationDetailContext, GeneralString.LabelPleaseWait);
                    new System.Threading.Thread(new ThreadStart(delegate
                    {
                        // The key is read on the worker thread at call time, so it is the key of
                        // the location loaded when OK was pressed.
                        responseDeleteLocation = LocationDA.DeleteCompanyLocation(locationDetailContext.myCompanyAndLocationDetail.locationInformation.locationKey);
                        locationDetailContext.RunOnUiThread(() =>
                        {
                            switch (responseDeleteLocation.Status)
                            {
                                case StatusCode.Successful:
                                    Toast.MakeText(locationDetailContext, ContactListString.LabelActionSuccessful, ToastLength.Short).Show();
                                    UpdateLocationsListActivity();
                                    locationDetailContext.OnBackPressed();
                                    break;
                                case StatusCode.SerializationError:
                                    Toast.MakeText(locationDetailContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                                    break;
                                case StatusCode.NetworkError:
                                    Toast.MakeText(locationDetailContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Short).Show();
                                    break;
                                case StatusCode.PassportKeyError:
                                    Toast.MakeText(locationDetailContext, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                                    LoginActivity.GoToLogin(locationDetailContext);
                                    break;
                                case StatusCode.AuthorizationError:
                                    Toast.MakeText(locationDetailContext, GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                                    break;
                                case StatusCode.ClientError:
                                    Toast.MakeText(locationDetailContext, GeneralString.LabelClientError, ToastLength.Short).Show();
                                    break;
                                default:
                                    if (responseDeleteLocation != null)
                                    {
                                        Toast.MakeText(locationDetailContext, responseDeleteLocation.ErrorResponseObject.message, ToastLength.Short).Show();
                                    }
                                    break;
                            }
                            progressDialog.Hide();
                        });
                    })).Start();
                });

                alertDialog.SetNegativeButton(GeneralString.LabelCancel, (senderAlert, args) => { alertDialog.Dispose(); });

                alertDialog.Show();
            }
        }
        /// <summary>
        /// Sets the host activity's result to Ok with an intent naming LocationsListActivity. Both
        /// delete paths call this before the back action, so whichever activity started the detail
        /// screen for a result receives Ok when the screen closes.
        /// </summary>
        private void UpdateLocationsListActivity()
        {
            var intent = new Intent(locationDetailContext, typeof(LocationsListActivity));
            locationDetailContext.SetResult(Result.Ok, intent);
        }
    }
}
