/*
 * Edits or creates one contact inside a single fragment container. Both SetAndStartActivity
 * overloads serialize the Contact to JSON, pack location details into intent extras and start this
 * activity for a result. When the caller is the main menu, they also finish the caller's task.
 * OnCreate reads the extras back, sets a back button and a "new" or "edit" title, then pushes a
 * ContactInfoEditFragment with the same keys. ContactLocationEditFragment can be pushed over it.
 * OnBackPressed pops the fragment stack until one entry remains, then leaves.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Newtonsoft.Json;
using XamSvg;
using static Android.Support.V4.Widget.DrawerLayout;
using TalriTix.Core;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Widget;

namespace TalriTix.Droid
{
    /// <summary>
    /// Declaring orientation and screen-size changes means rotation does not recreate the activity,
    /// so OnCreate does not push a second fragment.
    /// </summary>
    [Activity(Label = "ContactInfoEditActivity", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ContactInfoEditActivity : MasterActivity
    {
        private ActionBarDrawerToggle mDrawerToggle;

        /// <summary>
        /// Refers to this activity; the fragment methods reach the fragment manager through it.
        /// </summary>
        public ContactInfoEditActivity self;

        public string myLocationId;
        public string myCompanyLocationName;

        public string contactInfoExtra;
        public string contactEditActions;
        public bool comeFromMainMenu;
        public ContactInfoEditFragment contactInfoEditFragment;
        public ContactLocationEditFragment contactLocationEditFragment;
        public bool comeFromContactInfo;
        /// <summary>
        /// Shared key, so the sending overload and OnCreate agree on the come-from-contact-info
        /// flag.
        /// </summary>
        public const string KEY_COME_FROM_CONTACT_INFO = "keyComeFromContactInfo";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            self = this;

            //Get Extras
            contactInfoExtra = Intent.GetStringExtra("keyContactObject");
            myLocationId = Intent.GetStringExtra("keyCompanyLocationId");
            myCompanyLocationName = Intent.GetStringExtra("keyCompanyLocationName");
            comeFromMainMenu = Intent.GetBooleanExtra("keyComeFromMainMenu", false);
            contactEditActions = Intent.GetStringExtra("keyContactEditActions");
            comeFromContactInfo = Intent.GetBooleanExtra(KEY_COME_FROM_CONTACT_INFO, false);

            //Set Toolbar Title
            TitleIcon = "}";
            // Back button in the toolbar; the title icon above is a glyph string.
            LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this));
            // The action arrives as the enum's name because the starters store
            // ContactEditActions.ToString(). csAdd and csNewInLocationChild get the "new" title;
            // every other action gets the "edit" title.
            if (contactEditActions == ContactEditActions.csAdd.ToString() || contactEditActions == ContactEditActions.csNewInLocationChild.ToString())
            {
                ZALLENEXTitle = ContactInfoString.LabelNewContact;
            }
            else
            {
                ZALLENEXTitle = ContactInfoString.LabelEditContact;
            }                       

            // The fragment receives the raw JSON string, not a deserialized Contact.
            SetAndStartContactInfoEditFragment(contactInfoExtra, myLocationId, myCompanyLocationName, contactEditActions, comeFromMainMenu);
        }
                
        public override void OnBackPressed()
        {
            if (!MainMenu.Instance.menuOpen)
            {
                // The first fragment is itself on the back stack, so popping at a count of one
                // would leave an empty container; only deeper fragments are popped.
                if (SupportFragmentManager.BackStackEntryCount > 1)
                {
                    base.OnBackPressed();
                }
                else
                {
                    // As the task root there is nothing to return to, so it reports Canceled and
                    // opens the dashboard instead of closing the app.
                    if (IsTaskRoot)
                    {
                        SetResult(Result.Canceled);

                        //GoToDashboardActivity
                        DashboardActivity.SetAndStartActivity(this);
                    }
                    else
                    {
                        Finish();
                    }
                }
            }
            //only if menu open
            else
            {
                // With the drawer open, Back only closes it.
                sceneView.CloseDrawer(GravityCompat.Start);
            }
        }

        public static void SetAndStartActivity(Activity myActivity, Contact contact, 
            string locationId, string companyLocationName, ContactEditActions contactEditActions, bool comeFromMainMenu)
        {
            //Clear menuOpen
            MainMenu.Instance.menuOpen = false;

            Bundle bundle = new Bundle();
            var contactSerialized = JsonConvert.SerializeObject(contact);
            bundle.PutString("keyContactObject", contactSerialized);
            bundle.PutString("keyCompanyLocationId", locationId);
            bundle.PutString("keyCompanyLocationName", companyLocationName);
            bundle.PutBoolean("keyComeFromMainMenu", comeFromMainMenu);
            bundle.PutString("keyContactEditActions", contactEditActions.ToString());
            bool comeFromContactInfo = false;
            // Exact type check; a subclass of ContactInfoActivity would not set the flag.
            if (myActivity.GetType() == typeof(ContactInfoActivity))
            {
                comeFromContactInfo = true;
            }
            bundle.PutBoolean(KEY_COME_FROM_CONTACT_INFO, comeFromContactInfo);
            //Go to ContactInfoEditActivity
            Intent intent = new Intent(myActivity, typeof(ContactInfoEditActivity));
            intent.PutExtras(bundle);
            // Request code ContactUpdated when opened from ContactInfoActivity, otherwise ADD;
            // ContactsListActivity only reacts to ADD. Convert.ToInt32 gives the enum's underlying
            // value.
            myActivity.StartActivityForResult(intent, Convert.ToInt32(comeFromContactInfo ? CompanyEditActions.ContactUpdated : CompanyEditActions.ADD));

            // Finishing the caller's task after starting leaves this activity as the task root,
            // which OnBackPressed then handles by opening the dashboard.
            if (comeFromMainMenu)
            {
                myActivity.FinishAffinity();
            }
        }

        /// <summary>
        /// This overload never stores the come-from-contact-info flag, so OnCreate reads false and
        /// the request code is always ADD.
        /// </summary>
        public static void SetAndStartActivity(Activity myActivity, Contact contact, 
            LocationInfo locationInfo, string companyLocationName, ContactEditActions contactEditActions, bool comeFromMainMenu)
        {
            //Clear menuOpen
            MainMenu.Instance.menuOpen = false;

            Bundle bundle = new Bundle();
            var contactSerialized = JsonConvert.SerializeObject(contact);
            bundle.PutString("keyContactObject", contactSerialized);
            bundle.PutString("keyCompanyLocationName", companyLocationName);
            bundle.PutString("keyCompanyLocationId", locationInfo.locationKey);
            bundle.PutString("keyCompanyLocationPhone", locationInfo.phone);
            bundle.PutString("keyCompanyLocationFax", locationInfo.fax);
            bundle.PutBoolean("keyComeFromMainMenu", comeFromMainMenu);
            bundle.PutString("keyContactEditActions", contactEditActions.ToString());
            //Go to ContactInfoEditActivity
            Intent intent = new Intent(myActivity, typeof(ContactInfoEditActivity));
            intent.PutExtras(bundle);
            myActivity.StartActivityForResult(intent, Convert.ToInt32(CompanyEditActions.ADD));

            if (comeFromMainMenu)
            {
                myActivity.FinishAffinity();
            }
        }

        /// <summary>
        /// Uses the same keys as the intent extras, so the fragment reads the same values the
        /// activity received.
        /// </summary>
        public void SetAndStartContactInfoEditFragment(string contactInfoExtra, string myLocationId, string myCompanyLocationName, string contactEditAction, bool comeFromMainMenu)
        {
            Bundle bundle = new Bundle();
            bundle.PutString("keyContactObject", contactInfoExtra);
            bundle.PutString("keyCompanyLocationId", myLocationId);
            bundle.PutString("keyCompanyLocationName", myCompanyLocationName);
            bundle.PutBoolean("keyComeFromMainMenu", comeFromMainMenu);
            bundle.PutString("keyContactEditActions", contactEditAction);

            contactInfoEditFragment = new ContactInfoEditFragment();
            contactInfoEditFragment.Arguments = bundle;

            // Replace with AddToBackStack puts this fragment on the back stack, which is why
            // OnBackPressed compares the count against one.
            self.SupportFragmentManager.BeginTransaction().
                Replace(Resource.Id.fragmentContainer, contactInfoEditFragment).
                AddToBackStack("ContactInfoEditFragment").Commit();
        }

        /// <summary>
        /// Has no arguments; the back stack entry lets Back return to the contact edit fragment.
        /// </summary>
        public void SetAndStartContactLocationEditFragment()
        {
            contactLocationEditFragment = new ContactLocationEditFragment();

            self.SupportFragmentManager.BeginTransaction().
                Replace(Resource.Id.fragmentContainer, contactLocationEditFragment).
                AddToBackStack(null).Commit();
        }
    }
}
