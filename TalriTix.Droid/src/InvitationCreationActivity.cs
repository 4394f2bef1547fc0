/*
 * Runs a two-step invitation flow for one project: a company locations list first, then an
 * invitation form for the chosen location, both placed in fragmentPicker and on the back stack.
 * SetAndStartActivity passes the project key and the project manager serialized as JSON, and
 * OnCreate deserializes the manager and opens the list. SetAndStartInvitationSendFragment forwards
 * the key, the manager JSON and the chosen location to the second fragment. Back-stack depth tells
 * the search box and the back button which step is showing: depth 1 is the list, anything deeper
 * is the form.
 */
namespace TalriTix.Droid
{
	using System.Collections.Generic;

	using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.OS;
	using Android.Support.V7.Widget;
	using Android.Support.V4.App;
	using Android.Support.V4.View;
	using Android.Views;

	using Java.Interop;

	using TalriTix.Core;

	using Newtonsoft.Json;
	using TalriTix.Core.ViewModels.Global;
	using TalriTix.Core.ViewModels.Common;
	using Android.Support.V7.App;

	[Activity(Label = "CompanyLocationInvited", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class InvitationCreationActivity : MasterActivity
	{
		private CompanyLocationsListFragment companyLocationsListFragment;
		public InvitationSendFragment invitationSendFragment;

		private string projectKey;
		private string userProjectManagersJSON;
		public UserProjectManager_Extended userProjectManager;

		public IMenuItem searchItem;

		public InvitationCreationActivity self;

		/// <summary>
		/// A fresh empty template is created in OnCreate and released in OnDestroy.
		/// </summary>
		public CommunicationTemplateDetail communicationTemplateDetailSelected;
		public Dictionary<string, List<LocationForList>> companyLocationsDictionary = new Dictionary<string, List<LocationForList>>();
		public List<LocationForList> companyLocationList = new List<LocationForList>();

		public Android.Support.V4.App.FragmentManager mySupportFragmentManager;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			this.mySupportFragmentManager = this.SupportFragmentManager;
			self = this;

			this.TitleIcon = "\uE062";
			this.ZALLENEXTitle = TalriTix.Core.BidProjectDetailString.LabelTitleSendInvitation;
			this.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, this));

			// The extra's key is the current value of ZALLENEXGlobal.ProjectId, the same
			// expression SetAndStartActivity uses. Reading it back works only while that global
			// has not changed in between.
			this.projectKey = this.Intent.GetStringExtra(ZALLENEXGlobal.ProjectId);
			this.userProjectManagersJSON = this.Intent.GetStringExtra("keyUserProjectManagers");

			this.userProjectManager = JsonConvert.DeserializeObject<UserProjectManager_Extended>(this.userProjectManagersJSON);

			communicationTemplateDetailSelected = new CommunicationTemplateDetail();

			Bundle args = new Bundle();
			args.PutString("keyCompanyAction", "keyCompanyLocationFromSendCommunication");
			args.PutString(ZALLENEXGlobal.ProjectId, projectKey);

			companyLocationsListFragment = new CompanyLocationsListFragment();
			companyLocationsListFragment.Arguments = args;

			// The list fragment is the first back-stack entry, so a count of 1 means the list is
			// showing.
			this.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragmentPicker, companyLocationsListFragment).AddToBackStack(null).Commit();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			MenuItemCompat.SetOnActionExpandListener(searchItem, null);

			communicationTemplateDetailSelected = null;
		}

		public override void OnBackPressed()
		{
			// With the side menu open, Back only closes the drawer.
			if (MainMenu.Instance.menuOpen == false)
			{
				// At the first step Back ends the activity rather than popping to an empty
				// container.
				if (this.SupportFragmentManager.BackStackEntryCount == 1)
					this.Finish();
				else
				{
					// Open template spinners on the form are dismissed before the form is popped.
					if (this.invitationSendFragment != null)
					{
						if (invitationSendFragment.communicationTemplateFragment != null)
							invitationSendFragment.communicationTemplateFragment.spinnerCommunicationTemplateHandler.DismissSpinner();

						if (invitationSendFragment.spinnerInvitationCommunicationTemplateHandler != null)
							invitationSendFragment.spinnerInvitationCommunicationTemplateHandler.DismissSpinner();
					}

					ClearLeftAndRightButtons(false, true);
					searchItem.SetVisible(true);
					base.OnBackPressed();
				}
			}
			else
			{
				sceneView.CloseDrawer(GravityCompat.Start);
			}
		}

		/// <summary>
		/// Closes the caller's menu and search and serializes the project manager, which OnCreate
		/// deserializes back.
		/// </summary>
		public static void SetAndStartActivity(BidProjectDetailActivity context, string projectKey)
		{
			MainMenu.Instance.menuOpen = false;
			context.searchItem.CollapseActionView();

			Bundle args = new Bundle();
			args.PutString(ZALLENEXGlobal.ProjectId, projectKey);

			string userProjectManagerJSON = JsonConvert.SerializeObject(context.projectDetail.ProjectManager);
			args.PutString("keyUserProjectManagers", userProjectManagerJSON);

			Intent sendInvitationActivity = new Intent(context, typeof(InvitationCreationActivity));
			sendInvitationActivity.PutExtras(args);

			context.StartActivity(sendInvitationActivity);
		}

		/// <summary>
		/// Hides the list behind the form for the chosen location. The location travels as JSON,
		/// together with the project key and the manager JSON received at start.
		/// </summary>
		public void SetAndStartInvitationSendFragment(LocationForList location)
		{
			searchItem.CollapseActionView();
			searchItem.SetVisible(true);

			this.self.invitationSendFragment = new InvitationSendFragment();

			Bundle args = new Bundle();
			args.PutString("keyProjectDetailId", this.projectKey);

			string locationInfoJSON = JsonConvert.SerializeObject(location);
			args.PutString("keyCompanyLocationInfoObject", locationInfoJSON);

			args.PutString("keyUserProjectManagers", this.userProjectManagersJSON);

			this.self.invitationSendFragment.Arguments = args;

			this.self.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragmentPicker, this.self.invitationSendFragment).AddToBackStack(null).Commit();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			this.MenuInflater.Inflate(Resource.Menu.SearchOptions, menu);

			searchItem = menu.FindItem(Resource.Id.searchId);
			searchItem.SetVisible(true);

			SearchView searchView = (SearchView)menu.FindItem(Resource.Id.searchId).ActionView;
			searchView.QueryHint = GeneralString.LabelSearch;
			UtilitiesHelper.CustomizeFilterView(searchView);

			return base.OnCreateOptionsMenu(menu);
		}

		/// <summary>
		/// Each time search is selected, a query handler is added. At depth 1 it filters the
		/// location list, otherwise the form. The text is lowercased before it is passed on.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.searchId)
			{
				var v = MenuItemCompat.GetActionView(item).JavaCast<SearchView>();

				if (this.SupportFragmentManager.BackStackEntryCount == 1)
				{
					//coming from CompaniesList
					v.QueryHint = CompaniesListString.LabelSearchHint;

					v.QueryTextChange += delegate (object sender, SearchView.QueryTextChangeEventArgs e)
					{

						string filter = e.NewText.ToLower();

						this.companyLocationsListFragment.DoFilter(filter);
					};
				}
				else
				{
					v.QueryHint = GeneralString.LabelSearchToolbarTitle;

					v.QueryTextChange += delegate (object sender, SearchView.QueryTextChangeEventArgs e)
					{
						string filter = e.NewText.ToLower();

						this.invitationSendFragment.DoFilter(filter);
					};
				}

			}
			return base.OnOptionsItemSelected(item);
		}

	}
}
