/*
 * Shows one invitation note so it can be created, read or edited, and sends create, update, delete
 * and mark-completed requests for it. OnCreateView reads an action string and an optional JSON
 * note from the arguments. It keeps the parsed note as invitationNote and a JSON clone as
 * newInvitationNote, then fills the user spinner, follow-up date, contact spinner and note text.
 * LoadNewInvitationNote copies the widgets into newInvitationNote. In read mode every widget
 * change compares the two notes by JSON to swap the toolbar buttons. Each server call runs on a
 * new thread and handles its status on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;
using TalriTix.Droid.Utilities.Toolbars;

namespace TalriTix.Droid
{
    /// <summary>
    /// Expects to be hosted by an InvitationNotesActivity and to receive its action, and for
    /// existing notes the note JSON, through Arguments before OnCreateView runs.
    /// </summary>
    public class NoteInfoFragment : Android.Support.V4.App.Fragment
    {
        //Instance
        bool connectionON;
        /// <summary>
        /// Shared by the delete, create, update and mark-completed requests; each one replaces it
        /// with a new dialog and hides it when its response arrives.
        /// </summary>
        Android.App.ProgressDialog progressDialog;

        //Fragment for edit or create
        public NoteInfoFragment self;

        //Parent
        public InvitationNotesActivity invitationNotesContext;

        //Widgets
        LayoutInflater myInflater;
        /// <summary>
        /// Public so other code can reach the inflated layout; the alert handlers also use its
        /// window token to hide the soft keyboard.
        /// </summary>
        public View rootView;
        Button buttonSetAsCompleted;

        TextView textViewUser;
        TextView textViewFollowUp;
        TextView textViewContact;
        TextView textViewCompletedTitle;
        TextView textViewNote;
        TextView textViewCompletedValue;
        EditText editTextNote;

        /// <summary>
        /// A plain TextView that opens a date picker when clicked; its text, in MM-dd-yyyy form, is
        /// the only place the chosen follow-up date is kept until LoadNewInvitationNote parses it
        /// back.
        /// </summary>
        TextView textViewSimulateSpinnerFollowUp;

        TextView textViewUserItemSelected;
        TextView textViewContactItemSelected;

        LinearLayout linearLayoutCompletedDetail;

        //Data
        public static readonly string KEY_INVITATION_NOTE = "keyInvitationNote";
        /// <summary>
        /// Argument key whose value is one of the three ACTION_ strings below and decides the
        /// title, toolbar buttons and whether change tracking is attached.
        /// </summary>
        public static readonly string KEY_INVITATION_NOTE_ACTION = "keyInvitationNoteAction";
        public static readonly string ACTION_UPDATE_NOTE = "actionEditNote";
        public static readonly string ACTION_READ_NOTE = "actionReadNote";
        public static readonly string ACTION_CREATE_NOTE = "actionCreateNote";

        string noteInfoJson;

        string noteInfoFragmentAction;

        /// <summary>
        /// The note as it was loaded, used as the baseline in HandleToolbarActions and as the
        /// payload for delete and mark-completed.
        /// </summary>
        public ProjectNote invitationNote;
        /// <summary>
        /// Working copy that LoadNewInvitationNote fills from the widgets; it is what create and
        /// update send to the server.
        /// </summary>
        public ProjectNote newInvitationNote;

        Response deleteInvitationNoteResponse;

        Response<List<ProjectNote>> patchInvitationNoteResponse;
        Response<List<ProjectNote>> postInvitationNoteResponse;
        Response<List<ProjectNote>> setAsCompletedResponse;

        /// <summary>
        /// These adapters are declared but the spinners are loaded through the SpinnerHandler
        /// instances instead.
        /// </summary>
        ArrayAdapter<string> invitationNoteUserAdapter;
        ArrayAdapter<string> invitationNoteContactAdapter;

        SpinnerHandler spinnerSelectUserHandler;
        SpinnerHandler spinnerContactHandler;

        /// <summary>
        /// Index 0 is always the placeholder "select contact" entry inserted by
        /// InitializeContactSpinner, so spinner positions map directly to this list.
        /// </summary>
        List<Contact> invitationContacts;
        Contact contactSelected;
        /// <summary>
        /// Filled only after the users request succeeds; stays null until then, which
        /// LoadNewInvitationNote checks before indexing it.
        /// </summary>
        List<User> userProjectManagers;
        User userSelected;

        /// <summary>
        /// Set by LoadNewInvitationNote when an existing note's follow-up day differs from the
        /// loaded one, and cleared by HandleToolbarActions when the notes match again.
        /// UpdateEditNote reads it to decide whether to send a date.
        /// </summary>
        bool newFollowUpDate;

        List<string> contactsFullName;
        List<string> usersFullName;

        /// <summary>
        /// Kept separate from progressDialog so the users request can finish while another
        /// request's dialog is showing.
        /// </summary>
        Android.App.ProgressDialog progressDialogUserProjectManagers;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The cast throws if the fragment is attached to any other activity type; later steps
            // depend on that activity's toolbar, caches and selected invitation.
            invitationNotesContext = (InvitationNotesActivity)Activity;

            noteInfoFragmentAction = Arguments.GetString(KEY_INVITATION_NOTE_ACTION);
            noteInfoJson = Arguments.GetString(KEY_INVITATION_NOTE);
            // A missing note argument is normal for create mode, so a blank note is used.
            if (noteInfoJson is { })
            {
                invitationNote = (ProjectNote)JsonConvert.DeserializeObject(noteInfoJson, typeof(ProjectNote));
            }
            else
            {
                invitationNote = new ProjectNote();
            }

            //Layout
            myInflater = inflater;
            // The last argument is false because a fragment's view is attached to the container by
            // the fragment manager, not by the inflater.
            rootView = inflater.Inflate(Resource.Layout.note_info_fragment, container, false);

            //Widgets
            linearLayoutCompletedDetail = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutCompletedDetail);
            editTextNote = rootView.FindViewById<EditText>(Resource.Id.editTextNote);

            textViewUser = rootView.FindViewById<TextView>(Resource.Id.textViewUser);
            textViewFollowUp = rootView.FindViewById<TextView>(Resource.Id.textViewFollowUp);
            textViewContact = rootView.FindViewById<TextView>(Resource.Id.textViewContact);

            textViewCompletedTitle = rootView.FindViewById<TextView>(Resource.Id.textViewCompletedTitle);
            textViewCompletedValue = rootView.FindViewById<TextView>(Resource.Id.textViewCompletedValue);
            textViewNote = rootView.FindViewById<TextView>(Resource.Id.textViewNote);

            buttonSetAsCompleted = rootView.FindViewById<Button>(Resource.Id.buttonSetAsCompleted);
            // The orange style is applied before Set01_Button below, so any overlapping properties
            // end up with the later call's values.
            StylesManager.Instance.SetOrangeButton(buttonSetAsCompleted);

            //Select User
            spinnerSelectUserHandler = new SpinnerHandler(Activity, rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutUserSpinner), rootView.FindViewById<TextView>(Resource.Id.textViewUserSpinner), EventItemClickSelectUser, null);
            // Both handlers receive the item-click callbacks defined further down, which update
            // the selection and, in read mode, the toolbar.
            spinnerContactHandler = new SpinnerHandler(Activity, rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutSpinnerContact), rootView.FindViewById<TextView>(Resource.Id.textViewContactSpinner), EventItemClickContact, null);

            //Define here the visibility of the main plus button
            invitationNotesContext.fabInMaster.Visibility = ViewStates.Gone;

            StylesManager.Instance.Set02_Body1(textViewUser);
            StylesManager.Instance.Set02_Body1(textViewFollowUp);
            StylesManager.Instance.Set02_Body1(textViewContact);
            StylesManager.Instance.Set02_Body1(textViewCompletedTitle);
            StylesManager.Instance.Set02_Body1(textViewNote);

            StylesManager.Instance.Set01_Subheadline(textViewCompletedValue);
            StylesManager.Instance.Set01_Subheadline(editTextNote);
            StylesManager.Instance.Set01_Button(buttonSetAsCompleted);

            textViewSimulateSpinnerFollowUp = rootView.FindViewById<TextView>(Resource.Id.textViewSimulateSpinnerFollowUp);
            StylesManager.Instance.Set01_Subheadline(textViewSimulateSpinnerFollowUp);

            textViewUser.Text = GeneralString.LabelUser;
            textViewFollowUp.Text = InvitationString.LabelFollowUp;
            textViewContact.Text = InvitationString.LabelNoteContact;
            textViewCompletedTitle.Text = InvitationString.LabelNoteCompleted;
            buttonSetAsCompleted.Text = InvitationString.LabelSetAsCompleted;
            textViewNote.Text = InvitationString.LabelNote;

            buttonSetAsCompleted.Click += ShowSetAsCompletedAlert;

            // The clone is taken before the spinners and the follow-up default run. Those later
            // steps assign the same User and Contact objects to both notes, so the two start out
            // JSON-equal.
            newInvitationNote = ZALLENEXToolBox.CloneByJson(invitationNote);

            // Create mode hides the completed section entirely and gives the toolbar a button that
            // runs CreateInvitationNote.
            if (noteInfoFragmentAction == ACTION_CREATE_NOTE)
            {
                invitationNotesContext.ZALLENEXTitle = InvitationString.LabelCreateNote;
                invitationNotesContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), CreateInvitationNote, invitationNotesContext));
                linearLayoutCompletedDetail.Visibility = ViewStates.Gone;
                buttonSetAsCompleted.Visibility = ViewStates.Gone;
            }
            else
            {
                // A note that already has a completed date shows that date and hides the button,
                // so it cannot be marked completed twice from this screen.
                if (invitationNote.CompletedDate is { })
                {
                    linearLayoutCompletedDetail.Visibility = ViewStates.Visible;
                    buttonSetAsCompleted.Visibility = ViewStates.Gone;
                    // MM-dd-yyyy gives a two-digit month, two-digit day and four-digit year
                    // separated by dashes, the same format the rest of this class writes and
                    // parses.
                    textViewCompletedValue.Text = invitationNote.CompletedDate.Value.ToString("MM-dd-yyyy");
                }
                else
                {
                    linearLayoutCompletedDetail.Visibility = ViewStates.Gone;
                    buttonSetAsCompleted.Visibility = ViewStates.Visible;
                }

                // Read mode adds no save button here; HandleToolbarActions sets the toolbar later,
                // once the user changes something.
                if (noteInfoFragmentAction == ACTION_UPDATE_NOTE)
                {
                    invitationNotesContext.ZALLENEXTitle = InvitationString.LabelEditNote;
                    invitationNotesContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), UpdateEditNote, invitationNotesContext));
                }
            }

            //Users
            InitializeUserSpinner();

            //Follow Up Date
            invitationNote.FollowUpDate = invitationNote.FollowUpDate is { } ? invitationNote.FollowUpDate.Value : DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
            textViewSimulateSpinnerFollowUp.Text = invitationNote.FollowUpDate.Value.ToString("MM-dd-yyyy");
            // The picker writes the chosen date into this text view. In read mode that text change
            // raises AfterTextChanged and re-evaluates the toolbar.
            textViewSimulateSpinnerFollowUp.Click += (sender, e) => { CustomDialog.ShowDatePickerDialog(invitationNotesContext, textViewSimulateSpinnerFollowUp, true); };

            //Contacts
            InitializeContactSpinner();

            //Note
            if (string.IsNullOrEmpty(invitationNote.Note))
            {
                editTextNote.Hint = InvitationString.LabelSetTextHere;
            }
            else
            {
                editTextNote.Text = invitationNote.Note;
            }

            // The handlers are attached after the note text and date have been written. That way
            // filling the form does not itself trigger HandleToolbarActions.
            if (noteInfoFragmentAction == ACTION_READ_NOTE)
            {
                AddHandlersAfterTextChanged();
            }

            return rootView;
        }

        /// <summary>
        /// Wired to the delete toolbar button that HandleToolbarActions shows when the note is
        /// unchanged; cancel only disposes the builder.
        /// </summary>
        public void ShowDeleteAlert(object sender, EventArgs e)
        {
            AlertDialog.Builder alertDialog = new AlertDialog.Builder(invitationNotesContext);

            alertDialog.SetTitle(InvitationString.LabelDeleteNoteConfirmation);

            alertDialog.SetNegativeButton(GeneralString.LabelCancel, delegate {
                alertDialog.Dispose();
            });

            alertDialog.SetPositiveButton(GeneralString.LabelConfirm, DeleteInvitationNote);

            alertDialog.Show();
        }

        /// <summary>
        /// Sends the loaded invitationNote rather than the edited copy, keyed by the activity's
        /// selected invitation. Without a network connection nothing happens and no message is
        /// shown.
        /// </summary>
        public void DeleteInvitationNote(object sender, EventArgs e)
        {
            connectionON = UtilitiesHelper.CheckForNetwork(invitationNotesContext);
            if (connectionON)
            {
                progressDialog = CustomDialog.ShowProgressDialog(invitationNotesContext, GeneralString.LabelPleaseWait);

                ThreadStart ts = new ThreadStart(() => {
                    // Runs on the worker thread; the response is stored in a field so the
                    // UI-thread callback can read it.
                    deleteInvitationNoteResponse = InvitationDA.DeleteProjectInvitationNote(invitationNotesContext.invitationSelected.invitationKey, invitationNote);
                    invitationNotesContext.RunOnUiThread(() => {
                        switch (deleteInvitationNoteResponse.Status)
                        {
                            case StatusCode.Successful:
                                //To refresh the list with the updated note
                                invitationNotesContext.notesListFragment.projectInvitationNotesResponse = null;
                                //We need to go back one fragment
                                invitationNotesContext.OnBackPressed();
                                Toast.MakeText(invitationNotesContext, InvitationString.LabelNoteDeleted, ToastLength.Long).Show();
                                break;
                            // An invalid session key sends the user back to the login screen after
                            // the message.
                            case StatusCode.PassportKeyError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                LoginActivity.GoToLogin(invitationNotesContext);
                                break;
                            case StatusCode.AuthorizationError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                break;
                            case StatusCode.ClientError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                                break;
                            // Unlisted statuses show the server's error message when one was
                            // parsed, otherwise the status name followed by a generic error label.
                            default:
                                if (deleteInvitationNoteResponse.ErrorResponseObject is { })
                                {
                                    Toast.MakeText(invitationNotesContext, deleteInvitationNoteResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                                }
                                else
                                {
                                    Toast.MakeText(invitationNotesContext, deleteInvitationNoteResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                }
                                break;
                        }
                        // Runs after every status branch, including the one that already navigated
                        // back.
                        progressDialog.Hide();

                    });
                });

                Thread threadGetItemList = new Thread(ts);
                threadGetItemList.Start();
            }
        }

        /// <summary>
        /// Fills newInvitationNote from the widgets first, so the empty-note check sees what the
        /// user typed. A blank note stops here before any network call.
        /// </summary>
        void CreateInvitationNote(object sender, EventArgs e)
        {
            LoadNewInvitationNote();

            if (string.IsNullOrEmpty(newInvitationNote.Note))
            {
                Toast.MakeText(invitationNotesContext, InvitationString.LabelNoteRequired, ToastLength.Long).Show();
                return;
            }

            connectionON = UtilitiesHelper.CheckForNetwork(invitationNotesContext);
            if (connectionON)
            {
                progressDialog = CustomDialog.ShowProgressDialog(invitationNotesContext, GeneralString.LabelPleaseWait);

                ThreadStart ts = new ThreadStart(() => {
                    // The posted note carries the spinner selections and the follow-up date parsed
                    // from the text view.
                    postInvitationNoteResponse = InvitationDA.PostProjectInvitationNote(invitationNotesContext.invitationSelected.invitationKey, newInvitationNote);
                    invitationNotesContext.RunOnUiThread(() => {
                        switch (postInvitationNoteResponse.Status)
                        {
                            case StatusCode.Successful:
                                //To refresh the list with the updated note
                                invitationNotesContext.notesListFragment.projectInvitationNotesResponse = null;
                                //We need to go back one fragment
                                invitationNotesContext.OnBackPressed();
                                Toast.MakeText(invitationNotesContext, InvitationString.LabelNoteCreatedSuccessfully, ToastLength.Long).Show();
                                break;
                            case StatusCode.PassportKeyError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                LoginActivity.GoToLogin(invitationNotesContext);
                                break;
                            case StatusCode.AuthorizationError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                break;
                            case StatusCode.ClientError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                                break;
                            default:
                                if (postInvitationNoteResponse.ErrorResponseObject is { })
                                {
                                    Toast.MakeText(invitationNotesContext, postInvitationNoteResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                                }
                                else
                                {
                                    Toast.MakeText(invitationNotesContext, postInvitationNoteResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                }
                                break;
                        }
                        progressDialog.Hide();

                    });
                });

                Thread threadGetItemList = new Thread(ts);
                threadGetItemList.Start();
            }
        }

        /// <summary>
        /// Used both by the save button in update mode and by the save button HandleToolbarActions
        /// shows in read mode once something has changed.
        /// </summary>
        void UpdateEditNote(object sender, EventArgs e)
        {
            LoadNewInvitationNote();

            if (string.IsNullOrEmpty(newInvitationNote.Note))
            {
                Toast.MakeText(invitationNotesContext, InvitationString.LabelNoteRequired, ToastLength.Long).Show();
                return;
            }

            // Overrides the date LoadNewInvitationNote just parsed. The date is sent only when the
            // day differs from the loaded one, otherwise FollowUpDate goes out as null.
            if (newFollowUpDate)
            {
                newInvitationNote.FollowUpDate = DateTime.ParseExact(textViewSimulateSpinnerFollowUp.Text, "MM-dd-yyyy", CultureInfo.InvariantCulture);
            }
            else
            {
                newInvitationNote.FollowUpDate = null;
            }

            connectionON = UtilitiesHelper.CheckForNetwork(invitationNotesContext);
            if (connectionON)
            {
                progressDialog = CustomDialog.ShowProgressDialog(invitationNotesContext, GeneralString.LabelPleaseWait);

                ThreadStart ts = new ThreadStart(() => {
                    patchInvitationNoteResponse = InvitationDA.PatchProjectInvitationNote(invitationNotesContext.invitationSelected.invitationKey, newInvitationNote);
                    invitationNotesContext.RunOnUiThread(() => {
                        switch (patchInvitationNoteResponse.Status)
                        {
                            case StatusCode.Successful:
                                //To refresh the list with the updated note
                                invitationNotesContext.notesListFragment.projectInvitationNotesResponse = null;
                                //We need to go back one fragment
                                invitationNotesContext.OnBackPressed();
                                Toast.MakeText(invitationNotesContext, InvitationString.LabelNoteUpdatedSuccessfully, ToastLength.Long).Show();
                                break;
                            case StatusCode.PassportKeyError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                LoginActivity.GoToLogin(invitationNotesContext);
                                break;
                            case StatusCode.AuthorizationError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                break;
                            case StatusCode.ClientError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                                break;
                            default:
                                if (patchInvitationNoteResponse.ErrorResponseObject is { })
                                {
                                    Toast.MakeText(invitationNotesContext, patchInvitationNoteResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                                }
                                else
                                {
                                    Toast.MakeText(invitationNotesContext, patchInvitationNoteResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                }
                                break;
                        }
                        progressDialog.Hide();

                    });
                });

                Thread threadGetItemList = new Thread(ts);
                threadGetItemList.Start();
            }
        }

        /// <summary>
        /// Without a network connection the spinner is left empty and userProjectManagers stays
        /// null.
        /// </summary>
        void InitializeUserSpinner()
        {
            connectionON = UtilitiesHelper.CheckForNetwork(Activity);
            if (connectionON)
            {
                progressDialogUserProjectManagers = CustomDialog.ShowProgressDialog(Activity, GeneralString.LabelPleaseWait);

                ThreadStart ts = new ThreadStart(() => {

                    //Get all the users
                    if (invitationNotesContext.projectUserManagerResponse is null)
                    {
                        invitationNotesContext.projectUserManagerResponse = UserDA.GetUsers();
                    }
                    // Spinner and selection changes must run on the UI thread, so the whole status
                    // switch is marshalled there.
                    Activity.RunOnUiThread(() => {
                        switch (invitationNotesContext.projectUserManagerResponse.Status)
                        {
                            case StatusCode.Successful:
                                //Spinner
                                userProjectManagers = invitationNotesContext.projectUserManagerResponse.ResponseObject.ToList();

                                usersFullName = new List<string>();
                                foreach (var user in userProjectManagers)
                                {
                                    usersFullName.Add(user.FullName);
                                }

                                spinnerSelectUserHandler.LoadSpinner(invitationNotesContext, usersFullName);
                                // A note with no user defaults to the signed-in app user when that
                                // user is in the list. Otherwise nothing is selected and the
                                // spinner position stays as loaded.
                                if (newInvitationNote.User is null)
                                {
                                    for (int i = 0; i < userProjectManagers.Count; i++)
                                    {
                                        if (userProjectManagers[i].userKey == User.Instance.userKey)
                                        {
                                            //Select the user handling current app user
                                            invitationNote.User = userProjectManagers[i];
                                            newInvitationNote.User = userProjectManagers[i];
                                            // Both notes receive the same user object here, so the
                                            // default selection does not count as a change in
                                            // HandleToolbarActions.
                                            spinnerSelectUserHandler.SetSpinnerValueAndUpdatePosition(i, userProjectManagers[i].FullName);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // When the note's user is not in the list FindIndex returns
                                    // -1. The spinner then shows the note's own user name with
                                    // position -1, so LoadNewInvitationNote keeps that user
                                    // instead of indexing the list.
                                    int userPosition = userProjectManagers.FindIndex(u => u.userKey == invitationNote.User.userKey);
                                    string userName = userPosition < 0 ? invitationNote.User.FullName : userProjectManagers[userPosition].FullName;
                                    spinnerSelectUserHandler.SetSpinnerValueAndUpdatePosition(userPosition, userName);
                                    // Falls back to the note's own user object when no listed user
                                    // has the same key.
                                    userSelected = userProjectManagers.Find(u => u.userKey == invitationNote.User.userKey) ?? invitationNote.User;
                                    invitationNote.User = userSelected;
                                    newInvitationNote.User = userSelected;
                                }
                                break;
                            case StatusCode.PassportKeyError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                LoginActivity.GoToLogin(invitationNotesContext);
                                break;
                            case StatusCode.AuthorizationError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                // Apart from a bad session key, any failure closes the hosting
                                // activity after the message.
                                Activity.Finish();
                                break;
                            case StatusCode.ClientError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                                Activity.Finish();
                                break;
                            default:
                                Toast.MakeText(invitationNotesContext, invitationNotesContext.projectUserManagerResponse.Message, ToastLength.Long).Show();
                                Activity.Finish();
                                break;
                        }
                        progressDialogUserProjectManagers.Hide();

                    });
                });

                Thread threadGetItemList = new Thread(ts);
                threadGetItemList.Start();
            }
        }

        /// <summary>
        /// Runs synchronously from the activity's selected invitation, reading only the contacts of
        /// its first invitationDetails entry.
        /// </summary>
        void InitializeContactSpinner()
        {
            invitationContacts = invitationNotesContext.invitationSelected.invitationDetails[0].invitedContacts.ToList();
            // A placeholder contact with update key "0" and the select-contact label is put at
            // index 0. Position 0 then means "no contact" in LoadNewInvitationNote.
            Contact contact = new Contact();
            contact.SetUpdateKey("0");
            contact.SetFirstName(InvitationString.LabelSelectContact);
            invitationContacts.Insert(0, contact);

            contactsFullName = new List<string>();

            foreach (var c in invitationContacts)
            {
                contactsFullName.Add(c.GetFullName());
            }

            spinnerContactHandler.LoadSpinner(invitationNotesContext, contactsFullName);

            // Both notes are set to null and the placeholder is shown, keeping them equal for the
            // change comparison.
            if (newInvitationNote.Contact is null)
            {
                newInvitationNote.Contact = null;
                invitationNote.Contact = null;
                spinnerContactHandler.SetSpinnerValueAndUpdatePosition(0, contactsFullName[0]);
            }
            else
            {
                // A contact on the note that is not among the invitation's contacts is dropped
                // from both notes and the placeholder is shown.
                contactSelected = invitationContacts.Find(c => c.contactKey == invitationNote.Contact.contactKey);
                if (contactSelected is null)
                {
                    newInvitationNote.Contact = null;
                    invitationNote.Contact = null;
                    spinnerContactHandler.SetSpinnerValueAndUpdatePosition(0, contactsFullName[0]);
                }
                else
                {
                    // Found by the same key as contactSelected above, so the index is at least 1
                    // and never the placeholder.
                    int contactPosition = invitationContacts.FindIndex(c => c.contactKey == invitationNote.Contact.contactKey);
                    string contactName = invitationContacts[contactPosition].GetFullName();
                    spinnerContactHandler.SetSpinnerValueAndUpdatePosition(contactPosition, contactName);
                    newInvitationNote.Contact = contactSelected;
                    invitationNote.Contact = contactSelected;
                }
            }
        }

        /// <summary>
        /// Copies the current widget state into newInvitationNote. Every save path and every change
        /// check in read mode calls it first.
        /// </summary>
        void LoadNewInvitationNote()
        {
            //User
            if (!(userProjectManagers is null) && spinnerSelectUserHandler.GetSpinnerPosition() >= 0)
            {
                newInvitationNote.User = userProjectManagers[spinnerSelectUserHandler.GetSpinnerPosition()];
            }

            //Follow Up Date
            newInvitationNote.FollowUpDate = DateTime.ParseExact(textViewSimulateSpinnerFollowUp.Text, "MM-dd-yyyy", CultureInfo.InvariantCulture);
            // Only existing notes track a changed date. Once set true the flag is not cleared
            // here, only in HandleToolbarActions when the notes become equal again.
            if (IsEdition() && textViewSimulateSpinnerFollowUp.Text is { })
            {
                if (invitationNote.FollowUpDate is { })
                {
                    // Comparing formatted day strings ignores any time of day on the two dates, so
                    // only a change of calendar day sets the flag.
                    if (!newInvitationNote.FollowUpDate.Value.Date.ToString("MM-dd-yyyy").Equals(invitationNote.FollowUpDate.Value.Date.ToString("MM-dd-yyyy")))
                    {
                        newFollowUpDate = true;
                    }
                }
            }

            //Contact
            if (!(invitationContacts is null) && spinnerContactHandler.GetSpinnerPosition() >= 0)
            {
                // Position 0 is the placeholder and becomes a null contact; any other position
                // indexes invitationContacts, which shares its order with the spinner list.
                newInvitationNote.Contact = (spinnerContactHandler.GetSpinnerPosition() == 0) ? null : invitationContacts[spinnerContactHandler.GetSpinnerPosition()];
            }

            //Note
            newInvitationNote.Note = editTextNote.Text;
        }

        /// <summary>
        /// Only read mode attaches these handlers, so only there do edits to the date or note text
        /// swap the toolbar buttons.
        /// </summary>
        void AddHandlersAfterTextChanged()
        {
            textViewSimulateSpinnerFollowUp.AfterTextChanged += HandleInvitationNoteChanges;
            editTextNote.AfterTextChanged += HandleInvitationNoteChanges;
        }

        void HandleInvitationNoteChanges(object sender, AfterTextChangedEventArgs e)
        {
            HandleToolbarActions();
        }

        /// <summary>
        /// Assumes the users list has loaded, since the spinner only has items after the users
        /// request succeeded.
        /// </summary>
        void EventItemClickSelectUser()
        {
            // The spinner position is the index into userProjectManagers because LoadSpinner was
            // given names built in the same order.
            userSelected = userProjectManagers[spinnerSelectUserHandler.GetSpinnerPosition()];
            spinnerSelectUserHandler.SetSpinnerValueAndUpdatePosition(spinnerSelectUserHandler.GetSpinnerPosition(), userSelected.FullName);
            if (noteInfoFragmentAction == ACTION_READ_NOTE)
            {
                HandleToolbarActions();
            }
        }

        void EventItemClickContact()
        {
            // Picking position 0 selects the placeholder contact; LoadNewInvitationNote turns that
            // into a null contact.
            contactSelected = invitationContacts[spinnerContactHandler.GetSpinnerPosition()];
            spinnerContactHandler.SetSpinnerValueAndUpdatePosition(spinnerContactHandler.GetSpinnerPosition(), contactSelected.GetFullName());
            if (noteInfoFragmentAction == ACTION_READ_NOTE)
            {
                HandleToolbarActions();
            }
        }

        /// <summary>
        /// Rebuilds both toolbar sides on every change, so the buttons always reflect whether the
        /// edited note still matches the loaded one.
        /// </summary>
        void HandleToolbarActions()
        {
            LoadNewInvitationNote();

            invitationNotesContext.ClearLeftAndRightButtons(true, true);
            // Equality is decided on the JSON of both notes. Any field that differs, including the
            // parsed follow-up date, counts as a change.
            if (ZALLENEXToolBox.IsEqualTo_ByJSON(invitationNote, newInvitationNote))
            {
                // Resetting the flag here covers the case where the user changes the date and then
                // picks the original day again.
                newFollowUpDate = false;
                invitationNotesContext.ZALLENEXTitle = InvitationString.LabelInvitationNote;
                invitationNotesContext.LeftButtons.Add(new NavigationBarButton(NavigationBarButtonType.BACK, invitationNotesContext));
                invitationNotesContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE036"), this.ShowDeleteAlert, invitationNotesContext));
            }
            else
            {
                //When there are changes we should implement the save and go back button
                invitationNotesContext.ZALLENEXTitle = InvitationString.LabelEditNote;
                //Left button
                invitationNotesContext.LeftButtons.Add(new NavigationBarButton(Convert.ToChar("I"), this.ShowGoBackAlert, invitationNotesContext));
                //Right button
                invitationNotesContext.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE044"), UpdateEditNote, invitationNotesContext));
            }
        }

        /// <summary>
        /// True for read and update actions, false for create, where a changed follow-up date is
        /// not tracked.
        /// </summary>
        bool IsEdition()
        {
            if (noteInfoFragmentAction.Equals(ACTION_READ_NOTE) || noteInfoFragmentAction.Equals(ACTION_UPDATE_NOTE))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Confirming hides the soft keyboard before navigating back, so it does not stay open over
        /// the previous screen; cancel only disposes the builder.
        /// </summary>
        void ShowGoBackAlert(object sender, EventArgs e)
        {
            AlertDialog.Builder alertDialog = new AlertDialog.Builder(invitationNotesContext);

            alertDialog.SetTitle(InvitationString.LabelGoBackAndDiscard);

            alertDialog.SetNegativeButton(GeneralString.LabelCancel, delegate {
                alertDialog.Dispose();
            });

            alertDialog.SetPositiveButton(GeneralString.LabelConfirm, delegate {
                ((InputMethodManager)invitationNotesContext.GetSystemService(invitationNotesContext.inputMethodService)).HideSoftInputFromWindow(rootView.WindowToken, HideSoftInputFlags.None);
                invitationNotesContext.OnBackPressed();
            });

            alertDialog.Show();
        }

        /// <summary>
        /// Closes any open popup of the user and contact spinners.
        /// </summary>
        public void Dismiss()
        {
            spinnerSelectUserHandler.DismissSpinner();
            spinnerContactHandler.DismissSpinner();
        }

        /// <summary>
        /// Confirming hides the keyboard and then starts the mark-completed request; the request
        /// itself re-checks the network.
        /// </summary>
        void ShowSetAsCompletedAlert(object sender, EventArgs e)
        {
            AlertDialog.Builder alertDialog = new AlertDialog.Builder(invitationNotesContext);

            alertDialog.SetTitle(InvitationString.LabelSetAsCompleted);
            alertDialog.SetMessage(InvitationString.LabelMarkNoteAsCompleted);

            alertDialog.SetNegativeButton(GeneralString.LabelCancel, delegate {
                alertDialog.Dispose();
            });

            alertDialog.SetPositiveButton(GeneralString.LabelConfirm, delegate {
                var inputManager = (InputMethodManager)invitationNotesContext.GetSystemService(invitationNotesContext.inputMethodService);
                inputManager.HideSoftInputFromWindow(rootView.WindowToken, HideSoftInputFlags.None);
                SetInvitationNoteAsCompleted();
            });

            alertDialog.Show();
        }

        /// <summary>
        /// Sends the loaded invitationNote, not the edited copy, so unsaved edits are not part of
        /// this request.
        /// </summary>
        void SetInvitationNoteAsCompleted()
        {
            connectionON = UtilitiesHelper.CheckForNetwork(invitationNotesContext);
            if (connectionON)
            {
                progressDialog = CustomDialog.ShowProgressDialog(invitationNotesContext, GeneralString.LabelPleaseWait);

                ThreadStart ts = new ThreadStart(() => {
                    setAsCompletedResponse = InvitationDA.PatchProjectInvitationNoteSetAsCompleted(invitationNotesContext.invitationSelected.invitationKey, invitationNote);
                    invitationNotesContext.RunOnUiThread(() => {
                        switch (setAsCompletedResponse.Status)
                        {
                            case StatusCode.Successful:
                                //Hide button and add title to set as completed in layout
                                linearLayoutCompletedDetail.Visibility = ViewStates.Visible;
                                buttonSetAsCompleted.Visibility = ViewStates.Gone;

                                // The response holds a list of notes; the current one is found by
                                // its ProjectNoteKey to read the completed date the server
                                // assigned.
                                ProjectNote note = setAsCompletedResponse.ResponseObject.Find(n => n.ProjectNoteKey == invitationNote.ProjectNoteKey);
                                //Update the values and show them in the note
                                textViewCompletedValue.Text = note.CompletedDate is null ? string.Empty : note.CompletedDate.Value.ToString("MM-dd-yyyy");

                                break;
                            case StatusCode.PassportKeyError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                                LoginActivity.GoToLogin(invitationNotesContext);
                                break;
                            case StatusCode.AuthorizationError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                                break;
                            case StatusCode.ClientError:
                                Toast.MakeText(invitationNotesContext, GeneralString.LabelClientError, ToastLength.Long).Show();
                                break;
                            default:
                                if (setAsCompletedResponse.ErrorResponseObject is { })
                                {
                                    Toast.MakeText(invitationNotesContext, setAsCompletedResponse.ErrorResponseObject.message, ToastLength.Long).Show();
                                }
                                else
                                {
                                    Toast.MakeText(invitationNotesContext, setAsCompletedResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
                                }
                                break;
                        }
                        progressDialog.Hide();

                    });
                });

                Thread threadGetItemList = new Thread(ts);
                threadGetItemList.Start();
            }
        }
    }
}
