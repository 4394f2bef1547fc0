/*
 * Lets the user pick a communication template for an invitation inside InvitationCreationActivity
 * and previews it. OnCreateView reads the template list, their names and the last template detail
 * as JSON from Arguments, fills a spinner with the names, selects the entry that matches the
 * activity's current selection, and loads that entry's detail. Loading runs on a worker thread:
 * spinner position 0 reuses lastCommunicationTemplateDetail, and any other position calls
 * CommunicationTemplateDA. A UI-thread handler then shows the body in a WebView with an attachment
 * count. The toolbar check button copies communicationTemplateDetailSelected back to the activity
 * and its invitationSendFragment, then goes back.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Newtonsoft.Json;
using TalriTix.Core;
using TalriTix.Droid.Utilities.Toolbars;

namespace TalriTix.Droid
{

    public class CommunicationTemplateFragment : Android.Support.V4.App.Fragment
    {
        //View and variables
        public Android.Support.V4.App.Fragment self;                                 
        /// <summary>
        /// Host activity, cast in OnCreateView. Hosting this fragment in any other activity makes
        /// that cast throw InvalidCastException.
        /// </summary>
        public InvitationCreationActivity invitationCreation_self;                          
        private Android.Support.V4.App.FragmentManager supportFragmentManager;                             

        //Layout
        private View rootView;
        private LinearLayout linearLayoutCommunicationTemplateContainer;

        /// <summary>
        /// The spinner position indexes both communicationTemplateNames and
        /// communicationTemplateList, so the two lists must have the same order and length.
        /// </summary>
        public SpinnerHandler spinnerCommunicationTemplateHandler;
        private TextView textViewAttachmentsTitle;
        private TextView textViewAttachmentsValue;
        private TextView textViewCommunicationTemplatePreviewTitle;
        private WebView webViewCommunicationTemplate;
        private List<string> communicationTemplateNames = new List<string>();
        /// <summary>
        /// newCommunicationTemplateSelected is set on each spinner click.
        /// communicationTemplateSelected is set when a detail request starts.
        /// </summary>
        public CommunicationTemplate communicationTemplateSelected,newCommunicationTemplateSelected;
        /// <summary>
        /// Detail used for spinner position 0 instead of a web request.
        /// </summary>
        private CommunicationTemplateDetail lastCommunicationTemplateDetail;

        //State
        private bool connectionON;

        //Data Classes
        private Response<CommunicationTemplateDetail> communicationTemplateDetailResponse;                          
        private List<CommunicationTemplate> communicationTemplateList;      
        private string lastCommunicationTemplateDetailJSON;
        /// <summary>
        /// Starts as the activity's selection. It is replaced by each Successful or
        /// EmptyResponseException response, and it is what the check button writes back.
        /// </summary>
        public CommunicationTemplateDetail communicationTemplateDetailSelected;





        //------------------------------------------------------------------------------------//
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {           
            // Both the host and its fragment manager are captured once here.
            invitationCreation_self = (InvitationCreationActivity)this.Activity;
            self = this;
            supportFragmentManager = Activity.SupportFragmentManager;

            string communicationTemplatesJSON = Arguments.GetString("keyCommunicationTemplates");
            string communicationTemplatesNamesJSON = Arguments.GetString("keyCommunicationTemplatesNames");

            // Both lists arrive as JSON strings in Arguments and are turned back into objects with
            // Json.NET.
            communicationTemplateList = (List<CommunicationTemplate>)JsonConvert.DeserializeObject(communicationTemplatesJSON, typeof(List<CommunicationTemplate>));

            communicationTemplateNames = (List<string>)JsonConvert.DeserializeObject(communicationTemplatesNamesJSON, typeof(List<string>));

            // Read from the activity before any view exists. The spinner selection below is
            // matched against its key.
            communicationTemplateDetailSelected = invitationCreation_self.communicationTemplateDetailSelected;

            lastCommunicationTemplateDetailJSON = Arguments.GetString("keyLastCommunicationTemplateDetail");
            // A key of "-1" in this detail later marks the None choice as having no content.
            lastCommunicationTemplateDetail = JsonConvert.DeserializeObject<CommunicationTemplateDetail>(lastCommunicationTemplateDetailJSON);
                       



            // Reuses the search-and-list layout. Its search row becomes the spinner, and its ids
            // are used for the attachments and preview views.
            rootView = inflater.Inflate(Resource.Layout.MasterLayout_SearchAndList, container, false);

            linearLayoutCommunicationTemplateContainer  = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutList);
            spinnerCommunicationTemplateHandler = new SpinnerHandler(Activity, rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutSearch), rootView.FindViewById<TextView>(Resource.Id.textViewContentSearch),EventItemClickCommunicationTemplate);
            textViewAttachmentsTitle = rootView.FindViewById<TextView>(Resource.Id.textViewAddItems);
            textViewAttachmentsValue = rootView.FindViewById<TextView>(Resource.Id.textViewEmptyState);
            webViewCommunicationTemplate = rootView.FindViewById<WebView>(Resource.Id.webViewTermAndCondition);
            textViewCommunicationTemplatePreviewTitle = rootView.FindViewById<TextView>(Resource.Id.textViewContactListTitle);

            textViewCommunicationTemplatePreviewTitle.Text = BidProjectDetailString.LabelPreview;
            textViewAttachmentsTitle.Text = GeneralString.LabelAttachments;

            StylesManager.Instance.Set01_Body2Menu(textViewCommunicationTemplatePreviewTitle);
            StylesManager.Instance.Set02_Body1(textViewAttachmentsTitle);
            StylesManager.Instance.Set01_Subheadline(textViewAttachmentsValue); 



            invitationCreation_self.ClearLeftAndRightButtons(false, true);
            // The handler writes whatever detail is current at tap time, including one taken from
            // an EmptyResponseException response, into
            // invitationSendFragment.communicationDetails.
            invitationCreation_self.RightButtons.Add(new NavigationBarButton(
                Convert.ToChar(0xe044),
                (sender, e) =>
                {
                    // Done (Check), Back To InvitationSendFragment.
                    invitationCreation_self.communicationTemplateDetailSelected = communicationTemplateDetailSelected;
                    invitationCreation_self.invitationSendFragment.communicationDetails.body = communicationTemplateDetailSelected.body;
                    invitationCreation_self.invitationSendFragment.communicationDetails.subject = communicationTemplateDetailSelected.subject;
                    invitationCreation_self.invitationSendFragment.communicationDetails.fileKeys = communicationTemplateDetailSelected.fileKeys;
                    invitationCreation_self.OnBackPressed();
                }, invitationCreation_self));


            //If communicationTemplateList is not null/empty, load the spinner and set all selected items.
            if (communicationTemplateList != null)
            {
                //Load the the spinner
                spinnerCommunicationTemplateHandler.LoadSpinner(invitationCreation_self, communicationTemplateNames);

                //If communication template key inside communicationTemplateDetailSelected is empty ("") we set 'None' as the spinner's value and update the position clicked.
                if (communicationTemplateDetailSelected.communicationTemplateKey == string.Empty)
                {
                    // Position 0 is the None entry, the one whose detail comes from
                    // lastCommunicationTemplateDetail.
                    spinnerCommunicationTemplateHandler.SetSpinnerValueAndUpdatePosition(0);
                }
                //Else we loop inside the communicationTemplateList to find the communication template with the communicationTemplateKey. Then we set it as the spinner's value and update the currentSpinnerPosition.
                else
                {
                    // The loop has no break, so if two templates share a key the last match wins.
                    // If none matches, the spinner keeps its default position.
                    for(int i = 0; i < communicationTemplateList.Count; i++)
                    {
                        if(communicationTemplateList[i].communicationTemplateKey == communicationTemplateDetailSelected.communicationTemplateKey)
                        {
                            // After the loop, GetAndSetCommunicationTemplateDetail reads this
                            // position back to choose which detail to load.
                            spinnerCommunicationTemplateHandler.SetSpinnerValueAndUpdatePosition(i);
                        }
                    }
                }

                //Get the details of the selected CommunicationTemplate.
                GetAndSetCommunicationTemplateDetail();
            }

            return rootView;
        }


        //Memory management
        public override void OnDestroy()
        {
            // Drops the deserialized lists. The spinner callback indexes
            // communicationTemplateList, so it must not fire after destruction.
            base.OnDestroy();
            communicationTemplateList = null;
            communicationTemplateNames = null;
        }
        
        //METHODS
        //------------------------------------------------------------------------------------//

        //Method executed when an item is clicked in the spinner.
        private void EventItemClickCommunicationTemplate()
        {
            // Looks up the template at the spinner's current position and shows its name in the
            // spinner row.
            newCommunicationTemplateSelected = communicationTemplateList[spinnerCommunicationTemplateHandler.GetSpinnerPosition()];
            spinnerCommunicationTemplateHandler.SetSpinnerValueAndUpdatePosition(spinnerCommunicationTemplateHandler.GetSpinnerPosition(), newCommunicationTemplateSelected.name);

            //If the communication is different, we begin the request, else we don't do anything
            if (!newCommunicationTemplateSelected.communicationTemplateKey.Equals(communicationTemplateDetailSelected.communicationTemplateKey))
            {
                // Reselecting the template that is already shown sends no request. The request
                // reads the spinner position again rather than newCommunicationTemplateSelected.
                GetAndSetCommunicationTemplateDetail();
            }
        }

        //This Method get the details of the selected CommunicationTemplate and send it to HandleCommunicationTemplateDetailResponse and set it on the webviewTemplate.
        private void GetAndSetCommunicationTemplateDetail()
        {
            //Get the CommunicationTemplate
            communicationTemplateSelected = communicationTemplateList[spinnerCommunicationTemplateHandler.GetSpinnerPosition()];

            //Check for Network connection.
            connectionON = UtilitiesHelper.CheckForNetwork(invitationCreation_self);
            // Without a network connection nothing is fetched. The spinner then shows the new name
            // while the preview stays unchanged.
            if (connectionON)
            {
                //Show Progress Dialog
                ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(invitationCreation_self, GeneralString.LabelPleaseWait);

                //We start a new thread to do the request
                new System.Threading.Thread(new System.Threading.ThreadStart(delegate {

                    //It's not the selected value that sends None -> Execute the Web Service.
                    if (spinnerCommunicationTemplateHandler.GetSpinnerPosition() != 0)
                    {
                        // Fetches the full detail for the template's key on the worker thread.
                        communicationTemplateDetailResponse = CommunicationTemplateDA.GetCommunicationTemplateDetail(communicationTemplateSelected.communicationTemplateKey);
                    }
                    else // It's the selected value thath sends None -> Get the lastCommunicationTemplateDetail info and create a Response
                    {
                        // Builds the Response locally, so the handler below treats None the same
                        // way as a fetched detail.
                        communicationTemplateDetailResponse = new Response<CommunicationTemplateDetail>();
                        communicationTemplateDetailResponse.ResponseObject = lastCommunicationTemplateDetail;
                        communicationTemplateDetailResponse.Status = lastCommunicationTemplateDetail.communicationTemplateKey == "-1" ? StatusCode.EmptyResponseException : StatusCode.Successful; //if it's -1 we say that there is no content.
                    }

                    //We hand the op back to the UI thread (Main)
                    invitationCreation_self.RunOnUiThread(() => {


                        //Handle the Response
                        HandleCommunicationTemplateDetailResponse();

                        //Dismiss Progress Dialog
                        progressDialog.Dismiss();

                    });
                })).Start();
            }

        }

        //This Method handles the response of the CommunicationTemplateDetail/ZALLENEX/rs/communicationTemplates/{code} of the ZALLENEX REST API.
        private void HandleCommunicationTemplateDetailResponse()
        {
            // Always runs on the UI thread, after the worker has set
            // communicationTemplateDetailResponse.
            switch (communicationTemplateDetailResponse.Status)
            {
                case StatusCode.Successful:
                    // Only successful or empty responses replace the selected detail. On errors
                    // the previous detail is kept for the check button.
                    communicationTemplateDetailSelected = communicationTemplateDetailResponse.ResponseObject;
                    string body = communicationTemplateDetailSelected.body;

                    //We check that the body is not empty, if it is, we send an empty paragraph just to clear the webview
                    if(body == string.Empty)
                    {
                        body = "<p><br></p>";
                    }
                    // The body is loaded as HTML with UTF-8 encoding and an empty base URL.
                    webViewCommunicationTemplate.LoadDataWithBaseURL(string.Empty, body, "text/html", "UTF-8", string.Empty);

                    // Example: three template files give " 3" followed by LabelFiles. When
                    // templateFiles is null, the previous text is kept.
                    if (communicationTemplateDetailSelected.templateFiles != null)
                        textViewAttachmentsValue.Text = " " + communicationTemplateDetailSelected.templateFiles.Count + GeneralString.LabelFiles;
                    break;

                case StatusCode.EmptyResponseException:
                    // The detail is replaced, but the WebView and the attachment text keep showing
                    // the previous template.
                    communicationTemplateDetailSelected = communicationTemplateDetailResponse.ResponseObject;
                    break;

                case StatusCode.PassportKeyError:
                    Toast.MakeText(invitationCreation_self, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                    LoginActivity.GoToLogin(invitationCreation_self);
                    break;

                case StatusCode.AuthorizationError:
                    Toast.MakeText(invitationCreation_self, GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                    break;
                case StatusCode.ClientError:
                    Toast.MakeText(invitationCreation_self, GeneralString.LabelClientError, ToastLength.Short).Show();
                    break;
                // SerializationError and NetworkError also end up here. They show the server's
                // message if there is one, otherwise the status name.
                default:
                    if (communicationTemplateDetailResponse.ErrorResponseObject != null)
                    {
                        Toast.MakeText(invitationCreation_self, communicationTemplateDetailResponse.ErrorResponseObject.message, ToastLength.Short).Show();
                    }
                    else
                    {
                        Toast.MakeText(invitationCreation_self, communicationTemplateDetailResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Short).Show();
                    }
                    break;
            }

        }
    }
}
