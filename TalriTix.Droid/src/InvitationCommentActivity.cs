/*
 * Shows a single invitation's comment in an editable field and saves a changed comment back to the
 * server. SetAndStartActivity serializes the invitation to JSON in the launch intent, and OnCreate
 * reads it back. Each text edit rebuilds the toolbar, so the save button only appears while the
 * text differs from the stored comment. Saving validates the text, checks the network and sends
 * the patch on a worker thread. The result is then handled on the UI thread, which leaves the
 * screen on success or shows a toast otherwise.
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
	using Android.Support.V4.Content;
	using Android.Support.V7.App;
	using System.Net.Http;
	using Newtonsoft.Json;
	using TalriTix.Core;
	using System.Threading;
    using Android.Text;
	using Android.Content.PM;

	[Activity(Label = "@string/app_name", Icon = "@drawable/ic_launcher", Theme = "@style/CustomAppTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class InvitationCommentActivity : MasterActivity
	{

		/// <summary>
		/// Alias of this activity that is passed as the context to toolbar buttons, toasts and
		/// dialogs.
		/// </summary>
		InvitationCommentActivity self;
		View invitationComment;
		EditText editTextInvitationComment;
		Response<Invitation> patchInvitationCommentResponse;
		Invitation invitation;
		bool connectionON;
		ProgressDialog progressDialog;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			self = this;
			// The key must match the one written by SetAndStartActivity; the value is the
			// invitation as JSON.
			string invitationInfoObject = this.Intent.GetStringExtra("keyInvitatioInfoObject");
			invitation = (Invitation)JsonConvert.DeserializeObject(invitationInfoObject, typeof(Invitation));

			invitationComment = LayoutInflater.From(this).Inflate(Resource.Layout.InvitationComment, null);

			var lp = new Android.Widget.RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			contentFrame.AddView(invitationComment, lp);

			TitleIcon = TalriTix.Core.GeneralString.IconBack;
			LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, self));
			ZALLENEXTitle = InvitationString.LabelInvitationComment;

			editTextInvitationComment = FindViewById<EditText>(Resource.Id.invitationComment_EditText);

			// A missing comment shows a hint instead of text, so the field starts empty and the
			// toolbar comparison sees no change.
			if (string.IsNullOrEmpty(invitation.comment))
			{
				editTextInvitationComment.Hint = InvitationString.LabelWriteComment;
			}
			else
			{
				editTextInvitationComment.Text = invitation.comment;
			}
			// Subscribed after the initial text is set, so loading an existing comment does not
			// trigger a toolbar rebuild.
			editTextInvitationComment.AfterTextChanged += HandleCommentChanges;
			StylesManager.Instance.Set01_Subheadline(editTextInvitationComment);
		}

		private void HandleCommentChanges(object sender, AfterTextChangedEventArgs e)
		{
			HandleToolbarActions();
		}

		/// <summary>
		/// Clears both button sides and rebuilds them from scratch. A null stored comment counts as
		/// empty, so typing "a" and deleting it again makes the texts equal and removes the save
		/// button.
		/// </summary>
		private void HandleToolbarActions()
		{
			self.ClearLeftAndRightButtons(true, true);
			if ((invitation.comment ?? string.Empty).Equals(editTextInvitationComment.Text))
			{
				LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, self));
			}
			else
			{
				LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, self));
				RightButtons.Add(new NavigationBarButton(Convert.ToChar(GeneralString.IconSave), new System.EventHandler((sender, e) =>
				{
					PatchComment();
				}), self));
			}
		}
		/// <summary>
		/// An empty comment is rejected with a toast, so this screen cannot clear an existing
		/// comment.
		/// </summary>
		private bool Validate()
		{
			if (string.IsNullOrEmpty(editTextInvitationComment.Text))
			{
				Toast.MakeText(self, InvitationString.LabelCommentRequired, ToastLength.Long).Show();
				return false;
			}
			return true;
		}

		void PatchComment()
		{
			if (Validate())
			{
				connectionON = UtilitiesHelper.CheckForNetwork(self);
				if (connectionON)
				{
					// The text is read here on the UI thread and captured, so the worker thread
					// never touches the EditText.
					string comment = editTextInvitationComment.Text;
					progressDialog = CustomDialog.ShowProgressDialog(self, GeneralString.LabelPleaseWait);
					new System.Threading.Thread(new ThreadStart(() =>
					{
						patchInvitationCommentResponse = InvitationDA.PatchInvitationComment(invitation.invitationKey, comment);
						this.RunOnUiThread(() =>
						{
							switch (patchInvitationCommentResponse.Status)
							{
								case StatusCode.Successful:
									// Success closes the screen first and then shows the
									// confirmation toast from this context.
									OnBackPressed();
									Toast.MakeText(self, InvitationString.LabelCommentCreated, ToastLength.Long).Show();
									break;
								case StatusCode.PassportKeyError:
									Toast.MakeText(self, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
									LoginActivity.GoToLogin(self);
									break;
								case StatusCode.AuthorizationError:
									Toast.MakeText(self, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
									break;
								case StatusCode.ClientError:
									Toast.MakeText(self, GeneralString.LabelClientError, ToastLength.Long).Show();
									break;
								default:
									if (patchInvitationCommentResponse.ErrorResponseObject != null)
									{
										Toast.MakeText(self, patchInvitationCommentResponse.ErrorResponseObject.message, ToastLength.Long).Show();
									}
									else
									{
										Toast.MakeText(self, patchInvitationCommentResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
									}
									break;
							}
							// Runs after every status branch, so the progress dialog is hidden
							// whatever the outcome.
							progressDialog.Hide();
						});
					})).Start();
				}
			}
		}

		/// <summary>
		/// Resets the shared menu flag, then launches this activity with the invitation serialized
		/// under the key OnCreate reads.
		/// </summary>
		public static void SetAndStartActivity(Activity context, Invitation invitation)
		{
			MainMenu.Instance.menuOpen = false;
			string invitationInfoObject = JsonConvert.SerializeObject(invitation);
			Bundle invitationBundle = new Bundle();
			invitationBundle.PutString("keyInvitatioInfoObject", invitationInfoObject);
			Intent myIntent = new Intent(context, typeof(InvitationCommentActivity));
			myIntent.PutExtras(invitationBundle);
			context.StartActivity(myIntent);
		}
	}
}
