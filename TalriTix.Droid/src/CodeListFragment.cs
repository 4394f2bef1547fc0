/*
 * Shows a list of codes grouped in a dictionary, loaded in one of two modes chosen by the
 * "keyCodeAction" argument. In "keyCodeByAlpha" mode every code is fetched on a worker thread and
 * the result is handled on the UI thread. In "keyCodeById" mode the codes of one project are
 * fetched the same way, but the response is kept on the hosting BidProjectDetailActivity so later
 * calls reuse it until a swipe-to-refresh clears it. Each successful load, and DoFilter, builds a
 * new CodesAdapter and attaches OnItemClick, which passes the chosen code on to the host. Populate
 * reads codeAction and projectKey, which OnCreateView sets, so it relies on OnCreateView having
 * run first.
 */
using Android.OS;
using Android.Views;
using Android.App;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;
using System;
using System.Threading;
using Android.Graphics;
using XamSvg;

namespace TalriTix.Droid
{
    /// <summary>
    /// The views and state used here without a declaration (floatingButton, recyclerView,
    /// emptyView, swipeToRefreshLayout, progressDialog, myContext, connectionON, rootView,
    /// linearLayoutSearch) come from the base class.
    /// </summary>
    public class CodeListFragment : MasterFragment_ListAndSearchWithFab
    {
        //Data Classes
        private List<Code> codeList = new List<Code>();

        //Responses
        private Response<List<Code>, Code> codesByAlphaResponse;

        //CodeList
        private Dictionary<string, List<Code>> codeDictionary;

        //Code Parameters
        private string codeAction;
        /// <summary>
        /// Project key, used only in "keyCodeById" mode, both for the request and for
        /// ZALLENEXGlobal.ProjectId.
        /// </summary>
        private string projectKey;

        //Recycler
        private CodesAdapter codesAdapter;


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Runs before any view access below. This method reads linearLayoutSearch,
            // floatingButton and rootView but never creates them.
            base.OnCreateView(inflater, container, savedInstanceState);
            linearLayoutSearch.Visibility = ViewStates.Gone;

            // Both keys are read from Arguments on every creation, so the fragment must be given a
            // Bundle.
            codeAction = Arguments.GetString("keyCodeAction");
            projectKey = Arguments.GetString("keyProjectDetailId");


            // Example: hosted by LocationsListActivity with "keyCodeByAlpha", the button first
            // gets the flags drawable, then the plus bitmap below replaces it.
            if (myContext.GetType() != typeof(BidProjectDetailActivity))
            {
                floatingButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.Mdpi_maps_and_flags));
            }

            // In "keyCodeById" mode the button is left as the base class set it, and no click
            // handler is attached.
            if (codeAction != "keyCodeById")
            {

                //prepare floating button to send to companylocationEditActivity
                floatingButton.Visibility = ViewStates.Visible;

                // The plus icon is rendered from SVG at 30 by 30 using the colour fill mode.
                Bitmap plusIcon = SvgFactory.GetBitmap(Resources, Resource.Drawable.plus_icon,
                                                     30, 30, null, XamSvg.Shared.Cross.SvgFillMode.SpecifiedColor);
                floatingButton.SetImageBitmap(plusIcon);


                floatingButton.Click += delegate {
                    CompanyLocationEditActivity.SetAndStartActivity(myContext, CompanyEditActions.ADD, new CompanyLocationDetails(), false);
                };

            }


            return rootView;
        }



        //Method for getting and loading the data inside the list.
        //------------------------------------------------------------------------------------//
        public override void Populate()
        {
            // When the network check fails the method returns without showing a dialog or changing
            // any view.
            connectionON = UtilitiesHelper.CheckForNetwork(myContext);
            if (connectionON)
            {

                if (codeAction == "keyCodeByAlpha")
                {
                    // Shown on the UI thread before the worker starts. The callback below
                    // dismisses it after the switch, whatever the status.
                    progressDialog = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);

                    // The request runs off the UI thread. All view changes are posted back with
                    // RunOnUiThread, because Android views may only be touched from the UI thread.
                    new Thread(() =>
                    {
                        //Get the list of all codes, without a project id
                        codesByAlphaResponse = CodeDA.GetCodes(null, null, Response.GetSetOptions.Nothing);

                        myContext.RunOnUiThread(() =>
                        {
                            // Only Successful replaces the adapter. Every error status leaves the
                            // previous list on screen and just shows a toast.
                            switch (codesByAlphaResponse.Status)
                            {
                                case StatusCode.Successful:
                                    //If the response was succesful, we hide the empty state textview so if we do swipe to refresh and there is an error, we still see the normal texts instead of the empty message
                                    emptyView.Visibility = ViewStates.Gone;

                                    codeDictionary = codesByAlphaResponse.Dictionary;
                                    codeList = codesByAlphaResponse.ResponseObject;

                                    codesAdapter = new CodesAdapter(myContext, codeDictionary);
                                    recyclerView.SetAdapter(codesAdapter);

                                    // Removing before adding keeps exactly one subscription. On a
                                    // fresh adapter the removal does nothing.
                                    codesAdapter.ItemClick -= OnItemClick;
                                    codesAdapter.ItemClick += OnItemClick;

                                    break;

                                case StatusCode.EmptyResponseException:
                                    //If the response returned empty, we show the empty state textview
                                    emptyView.Visibility = ViewStates.Visible;

                                    break;
                                case StatusCode.SerializationError:
                                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                                    break;

                                case StatusCode.NetworkError:
                                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Short).Show();
                                    break;

                                case StatusCode.AuthorizationError:
                                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                                    break;
                                case StatusCode.ClientError:
                                    Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Short).Show();
                                    break;
                                // Besides the toast, this status sends the user to the login
                                // screen.
                                case StatusCode.PassportKeyError:
                                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                                    LoginActivity.GoToLogin(myContext);
                                    break;
                                // Shows the server's message when one came back. Otherwise it
                                // shows the status name followed by LabelError.
                                default:
                                    if (codesByAlphaResponse.ErrorResponseObject != null)
                                    {
                                        Toast.MakeText(myContext, codesByAlphaResponse.ErrorResponseObject.message, ToastLength.Short).Show();
                                    }
                                    else
                                    {
                                        Toast.MakeText(myContext, codesByAlphaResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Short).Show();
                                    }
                                    break;
                            }

                            //Stop the refreshing animation if we do swipe to refresh
                            swipeToRefreshLayout.Refreshing = false;
                            // Runs after every branch of the switch, so the dialog and the refresh
                            // spinner always stop.
                            progressDialog.Dismiss();
                        });

                    }).Start();
                }
                else if (codeAction == "keyCodeById")
                {
                    //If we do swipetorefresh we set the code response of project info fragment to reload when going to tab
                    if (swipeToRefreshLayout.Refreshing)
                    {
                        ((BidProjectDetailActivity)myContext).codesByProjectIdResponse = null;
                    }

                    //Check if the codeByProjectId response was set
                    if (((BidProjectDetailActivity)myContext).codesByProjectIdResponse != null)
                    {
                        //Check if the response was empty
                        if (((BidProjectDetailActivity)myContext).codesByProjectIdResponse.Status == StatusCode.EmptyResponseException)
                        {
                            // Resetting codeList makes a later DoFilter find nothing, instead of
                            // searching an earlier project's codes.
                            codeList = new List<Code>();
                            emptyView.Visibility = ViewStates.Visible;

                        }
                        else
                        {
                            LoadViewsOfCodesByProject();
                        }

                        // Returning here skips the worker thread below.
                        return;

                    }

                        // This uses Activity rather than myContext for the dialog, unlike the
                        // alpha path.
                        progressDialog = CustomDialog.ShowProgressDialog(Activity, GeneralString.LabelPleaseWait);

                    //First we get the list of codes associated with a project
                    new Thread(() =>
                    {
                        ((BidProjectDetailActivity)myContext).codesByProjectIdResponse = CodeDA.GetCodes(projectKey, null, Response.GetSetOptions.Nothing);

                        myContext.RunOnUiThread(() =>
                        {
                            // Same status mapping as the alpha path, except that Successful goes
                            // through LoadViewsOfCodesByProject and Empty also resets codeList.
                            switch (((BidProjectDetailActivity)myContext).codesByProjectIdResponse.Status)
                            {
                                case StatusCode.Successful:

                                    LoadViewsOfCodesByProject();
                                    break;

                                case StatusCode.EmptyResponseException:
                                    codeList = new List<Code>();
                                    emptyView.Visibility = ViewStates.Visible;

                                    break;
                                case StatusCode.SerializationError:
                                    Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Short).Show();
                                    break;

                                case StatusCode.NetworkError:
                                    Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Short).Show();
                                    break;

                                case StatusCode.PassportKeyError:
                                    Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Short).Show();
                                    LoginActivity.GoToLogin(myContext);
                                    break;
                                case StatusCode.AuthorizationError:
                                    Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Short).Show();
                                    break;
                                case StatusCode.ClientError:
                                    Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Short).Show();
                                    break;
                                default:
                                    if (((BidProjectDetailActivity)myContext).codesByProjectIdResponse.ErrorResponseObject != null)
                                    {
                                        Toast.MakeText(myContext, ((BidProjectDetailActivity)myContext).codesByProjectIdResponse.ErrorResponseObject.message, ToastLength.Short).Show();
                                    }
                                    else
                                    {
                                        Toast.MakeText(myContext, ((BidProjectDetailActivity)myContext).codesByProjectIdResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Short).Show();
                                    }
                                    break;
                            }

                            //Stop the refreshing animation if we do swipe to refresh
                            swipeToRefreshLayout.Refreshing = false;
                            // In this mode the host's search action view is also collapsed after
                            // each fresh load.
                            progressDialog.Dismiss();
                            ((BidProjectDetailActivity)myContext).searchItem.CollapseActionView();
                        } );

                    }).Start();
                }


            }
        }
        //------------------------------------------------------------------------------------//
        //Method executed when the SearchView watchsout for a query. (the user is typing som characters to show the coincidences)
        public void DoFilter(string filter)
        {
            // Case-insensitive substring match on GetCodeName. Example: filter "Elec" matches
            // "ELECTRICAL" and "electric wiring", because both sides are lowercased. An empty
            // filter matches every code, since Contains("") is true.
            List<Code> filterResult = codeList.FindAll((Code locationCode) =>
            {
                string locationName = locationCode.GetCodeName().ToLower();
                filter = filter.ToLower();

                return (locationName.Contains(filter));
            });

            // With no matches only the empty view is shown. The old adapter stays attached.
            if (filterResult.Count == 0)
            {
                emptyView.Visibility = ViewStates.Visible;
            }
            else
            {
                emptyView.Visibility = ViewStates.Gone;
                // Because the filter list is non-empty here, the lambda has run and already
                // reassigned filter to its lowercase form, so the lowercase text is what this call
                // gets.
                codeDictionary = CodeDA.GetCompanyCodesIndexedTable(filterResult, filter);
                codesAdapter = new CodesAdapter(myContext, codeDictionary);
                recyclerView.SetAdapter(codesAdapter);

                codesAdapter.ItemClick -= OnItemClick;
                codesAdapter.ItemClick += OnItemClick;
            }
        }

        private void OnItemClick(object sender, int position)
        {
            // The position is resolved against the current adapter, which may hold a filtered
            // grouping.
            Code code = codesAdapter.GetItem(position);

            if (code != null)
            {
                // The host's exact runtime type is compared, so a subclass of either activity
                // matches neither branch and the click does nothing.
                if (myContext.GetType() == typeof(BidProjectDetailActivity))
                {   
                    ((BidProjectDetailActivity)myContext).searchItem.CollapseActionView();

                    // A new InvitationListFragment is handed to the pager together with the code's
                    // display name and key.
                    InvitationListFragment invitationListFragment = new InvitationListFragment();

                    ((BidProjectDetailActivity)myContext).myBidProject_PagerAdapter.onSwitchToNextFragmentInCodes(invitationListFragment, code.GetCodeName(), code.codeKey);

                }            
                else if (myContext.GetType() == typeof(LocationsListActivity))
                {
                    ((LocationsListActivity)myContext).searchItem.CollapseActionView();

                    ((LocationsListActivity)myContext).StartCompanyLocationListFragment("CompaniesByCodeAction", code.name, code.codeKey);

                }

            }

        }


        //Method that loads the codes, sets the dictionary and adapter and sets the ItemClick event
        private void LoadViewsOfCodesByProject()
        {
            // Requires the host to be BidProjectDetailActivity with a non-null
            // codesByProjectIdResponse. Both the cached path and the fresh path call it.
            emptyView.Visibility = ViewStates.Gone;
            codeDictionary = ((BidProjectDetailActivity)myContext).codesByProjectIdResponse.Dictionary;
            codeList = ((BidProjectDetailActivity)myContext).codesByProjectIdResponse.ResponseObject;

            // Records the project whose codes are shown, in a static global that other code can
            // read.
            ZALLENEXGlobal.ProjectId = projectKey;

            codesAdapter = new CodesAdapter(myContext, codeDictionary);
            recyclerView.SetAdapter(codesAdapter);

            // Same single-subscription pattern as the other adapter rebuilds.
            codesAdapter.ItemClick -= OnItemClick;
            codesAdapter.ItemClick += OnItemClick;
            
        }
    }
}
