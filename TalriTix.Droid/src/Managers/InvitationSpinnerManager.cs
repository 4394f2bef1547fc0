/*
 * Colours an invitation's status button and lets the user change that status.
 * SetBackgroundInvitationStatus picks a colour from the status's place in allStatus.
 * DropDownSpinner lists the statuses whose keys are in invitationStatusEnable, and a pick goes to
 * ChangeStatus. ChangeStatus patches the invitation on a worker thread and handles the result back
 * on the UI thread. invitationStatusEnable is the state the methods share: a successful change
 * replaces it with the picked status's own list, so the next drop-down offers only what that
 * status allows.
 */
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;
using TalriTix.Core;

namespace TalriTix.Droid.Managers
{
    /// <summary>
    /// The status button of an invitation detail: coloured by its status, it drops down the statuses the current one
    /// may become; the one picked is stored on the server and shown on the button.
    /// </summary>
    public class InvitationSpinnerManager
    {
        /// <summary>
        /// Chosen by the status's index in allStatus and cycled, so the seventh status (index 6)
        /// takes the first colour again.
        /// </summary>
        static readonly int[] statusColors = { Resource.Color.AppBlue, Resource.Color.appPrimaryColor, Resource.Color.xlsTinguers, Resource.Color.pdfTinguers, Resource.Color.gifTinguers, Resource.Color.docTinguers };
        readonly Android.Support.V7.App.AppCompatActivity myContext;
        readonly string invitationDetailKey;
        readonly List<InvitationStatus> allStatus;
        List<string> invitationStatusEnable;
        AlertDialog dropDown;

        public InvitationSpinnerManager(Android.Support.V7.App.AppCompatActivity context, string invitationDetailKey, List<string> invitationStatusEnable, List<InvitationStatus> allStatus, string projectId, string codeId)
        {
            myContext = context;
            this.invitationDetailKey = invitationDetailKey;
            // Null lists become empty so FindIndex, FindAll and Contains never meet null; an empty
            // enable list makes the drop-down show only a toast.
            this.invitationStatusEnable = invitationStatusEnable ?? new List<string>();
            this.allStatus = allStatus ?? new List<InvitationStatus>();
        }

        public void SetBackgroundInvitationStatus(LinearLayout container, Button button, string invitationStatusKey)
        {
            int index = allStatus.FindIndex(status => status.invitationStatusKey == invitationStatusKey);
            // A key not in allStatus gives index -1 and the default colour; otherwise, for
            // example, index 7 gives 7 % 6 = 1, the second colour.
            var color = myContext.Resources.GetColor(index < 0 ? Resource.Color.defTinguers : statusColors[index % statusColors.Length]);
            container.SetBackgroundColor(color);
            button.SetBackgroundColor(color);
        }

        public void DropDownSpinner(Button anchor)
        {
            // Keeps the order of allStatus, not the order of the enable list.
            List<InvitationStatus> statuses = allStatus.FindAll(status => invitationStatusEnable.Contains(status.invitationStatusKey));
            if (statuses.Count == 0)
            {
                Toast.MakeText(myContext, BidProjectDetailString.LabelThereAreNoStatusToShow, ToastLength.Long).Show();
                return;
            }
            View list = myContext.LayoutInflater.Inflate(Resource.Layout.Common_OptionsBottomSheet, null);
            list.FindViewById<TextView>(Resource.Id.textViewTitle).Text = BidProjectDetailString.LabelStatus;
            var listView = list.FindViewById<ListView>(Resource.Id.listView);
            // Rows are the status names in the same order as statuses, so a row position indexes
            // straight back into that list.
            listView.Adapter = new ArrayAdapter<string>(myContext, Resource.Layout.item_SimpleText, statuses.ConvertAll(status => status.name));
            listView.ItemClick += (sender, e) =>
            {
                // The handler reads dropDown only when a row is tapped, after the dialog below has
                // been shown and stored, so the field is set by then.
                dropDown.Dismiss();
                ChangeStatus(anchor, statuses[e.Position]);
            };
            dropDown = new AlertDialog.Builder(myContext).SetView(list).Show();
        }

        void ChangeStatus(Button anchor, InvitationStatus status)
        {
            // With no network the method returns before any dialog or request.
            if (!UtilitiesHelper.CheckForNetwork(myContext))
            {
                return;
            }
            ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);
            new Thread(new ThreadStart(() =>
            {
                // A blocking call, so it runs on a new thread; views are touched only inside
                // RunOnUiThread.
                Response<Invitation> response = InvitationDA.PatchInvitationDetailStatus(invitationDetailKey, status.invitationStatusKey);
                myContext.RunOnUiThread(() =>
                {
                    switch (response.Status)
                    {
                        case StatusCode.Successful:
                            // From now on the drop-down lists the statuses the new status allows.
                            invitationStatusEnable = status.InvitationStatusEnable ?? new List<string>();
                            if (myContext is InvitationDetailActivity invitationDetailActivity)
                            {
                                invitationDetailActivity.UpdateStatus(status.invitationStatusKey, response.ResponseObject);
                            }
                            else
                            {
                                anchor.Text = status.name;
                                // The cast requires the anchor to sit directly in a LinearLayout,
                                // or it throws InvalidCastException. The list fragment is
                                // repopulated only when the context is a BidProjectDetailActivity
                                // whose fragmentCodes is an InvitationListFragment; otherwise the
                                // null-conditional chain does nothing.
                                SetBackgroundInvitationStatus((LinearLayout)anchor.Parent, anchor, status.invitationStatusKey);
                                ((myContext as BidProjectDetailActivity)?.myBidProject_PagerAdapter.fragmentCodes as InvitationListFragment)?.Populate();
                            }
                            Toast.MakeText(myContext, GeneralString.ResponseMessageSuccess, ToastLength.Short).Show();
                            break;
                        case StatusCode.PassportKeyError:
                            Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
                            // A passport key error also sends the user to the login screen.
                            LoginActivity.GoToLogin(myContext);
                            break;
                        case StatusCode.AuthorizationError:
                            Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
                            break;
                        default:
                            // Shows the server's error message when one came back, else the status
                            // code followed by the error label.
                            Toast.MakeText(myContext, response.ErrorResponseObject != null ? response.ErrorResponseObject.message : response.Status + " " + GeneralString.LabelError, ToastLength.Long).Show();
                            break;
                    }
                    // Reached after every branch, so the wait dialog closes whatever the outcome.
                    progressDialog.Dismiss();
                });
            })).Start();
        }
    }
}
