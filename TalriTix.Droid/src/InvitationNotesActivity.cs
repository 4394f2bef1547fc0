/*
 * Hosts an invitation's notes screen, swapping the notes list and a note detail fragment in one
 * content frame. The invitation arrives as JSON in the launch intent and is exposed as
 * invitationSelected for the fragments to use. Only when the network is available does OnCreate
 * add the list fragment as the first back-stack entry. The back key closes an open menu drawer,
 * clears an active note selection, pops the detail fragment while hiding the keyboard and
 * restoring the toolbar, or else ends the activity.
 */
namespace TalriTix.Droid
{
	using System;
	using Android.App;
	using Android.Runtime;
	using Android.Views;
	using Android.OS;
	using Android.Content;
	using Android.Widget;
	using Android.Support.V7.Widget;
	using Android.Support.V4.Content;
	using Android.Support.V7.App;
	using System.Net.Http;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using TalriTix.Core;
	using Android.Support.Design.Widget;
	using XamSvg;
	using Android.Graphics;
	using Android.Text.Method;
	using Android.Text;
	using Android.Graphics.Drawables;
	using Android.Views.InputMethods;
	using Android.Views.Animations;
	using Android.Animation;
	using Android.Support.V4.View;
	using Android.Content.PM;
    using Android.Support.V4.Widget;

	[Activity(Label = "@string/app_name", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class InvitationNotesActivity : MasterActivity
	{
		ActionBarDrawerToggle mDrawerToggle;
		Android.Support.V4.App.FragmentManager mySupportFragmentManager;
		/// <summary>
		/// Public alias of the activity, passed as the context to toolbar buttons.
		/// </summary>
		public InvitationNotesActivity self;
		public NotesListFragment notesListFragment;
		public NoteInfoFragment noteInfoFragment;
		bool connectionON;
		/// <summary>
		/// The invitation decoded in OnCreate; NotesListFragment reads its key to load and delete
		/// notes.
		/// </summary>
		public Invitation invitationSelected;
		public Response<List<TalriTix.Core.User>> projectUserManagerResponse;
		/// <summary>
		/// Holds the Context.InputMethodService name used in OnBackPressed to look up the keyboard
		/// manager.
		/// </summary>
		public String inputMethodService;
		public readonly String NOTE_LIST_FRAGMENT = "noteListFragment";

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			this.self = this;
			this.mySupportFragmentManager = this.SupportFragmentManager;
			this.inputMethodService = Context.InputMethodService;
			string invitationInfoObject = this.Intent.GetStringExtra("keyInvitatioInfoObject");
			invitationSelected = (Invitation)JsonConvert.DeserializeObject(invitationInfoObject, typeof(Invitation));
			TitleIcon = TalriTix.Core.GeneralString.IconBack;
			LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, self));
			ZALLENEXTitle = GeneralString.LabelNotes;
			connectionON = UtilitiesHelper.CheckForNetwork(this);
			if (connectionON)
			{
				// The list is added to the back stack, so a back-stack count of one in
				// OnBackPressed means only the list is showing.
				notesListFragment = new NotesListFragment();
				this.SupportFragmentManager
						.BeginTransaction()
						.Replace(Resource.Id.supportFragmentContent, notesListFragment)
						.AddToBackStack("NotesListFragment")
						.Commit();
			}
		}

		public override void OnBackPressed()
		{
			if (!MainMenu.Instance.menuOpen)
			{
				// With only the list on the stack, back first cancels a multi-selection if one
				// exists and otherwise ends the activity instead of popping the list.
				if (mySupportFragmentManager.BackStackEntryCount == 1)
				{
					if (notesListFragment.invitationNotesAdapter != null)
					{
						var invitationNotesSelected = notesListFragment.invitationNotesAdapter.GetSelectedItems();
						if (invitationSelected != null && invitationNotesSelected.Count > 0)
						{
							notesListFragment.DeselectAllNotes();
						}
						else
						{
							this.Finish();
						}
					}
					else
					{
						this.Finish();
					}
				}
				else
				{
					// Here the detail fragment is on top: it is dismissed and the keyboard is
					// hidden using its root view's window token.
					InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(inputMethodService);
					if (noteInfoFragment != null)
					{
						noteInfoFragment.Dismiss();
						inputMethodManager.HideSoftInputFromWindow(noteInfoFragment.rootView.WindowToken, HideSoftInputFlags.None);
					}

					// The detail screen may have changed the toolbar, so the plain back-and-title
					// state of the list is restored before the stack is popped.
					ClearLeftAndRightButtons(true, true);
					LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, self));
					ZALLENEXTitle = GeneralString.LabelNotes;
					base.OnBackPressed();
				}
			}
			else
			{
				// While the menu is open, back only closes the drawer and leaves the fragments
				// untouched.
				sceneView.CloseDrawer(GravityCompat.Start);
			}
		}

		/// <summary>
		/// The JSON key written here must match the one OnCreate reads.
		/// </summary>
		public static void SetAndStartActivity(Activity context, Invitation myInvitationSelected)
		{
			MainMenu.Instance.menuOpen = false;
			string invitationInfoObject = JsonConvert.SerializeObject(myInvitationSelected);
			Bundle invitationBundle = new Bundle();
			invitationBundle.PutString("keyInvitatioInfoObject", invitationInfoObject);
			Intent myIntent = new Intent(context, typeof(InvitationNotesActivity));
			myIntent.PutExtras(invitationBundle);
			context.StartActivity(myIntent);
		}
	}
}
