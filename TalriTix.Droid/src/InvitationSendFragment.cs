/*
 * Lets the user pick codes for one company location and send a project communication to that
 * location using a chosen template. On first creation the view loads two code lists on a worker
 * thread, then the project's last communication, then the template list, each request started from
 * the previous one's UI-thread callback. Results stay in fields, so a view rebuilt after coming
 * back from the template fragment reuses them without fetching again. Code clicks toggle
 * membership in two selection lists, one per code list, and show a send button while either list
 * is non-empty. Sending first posts any codes chosen from the second list to the location, waits
 * for that, and only then posts the communication with all selected codes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Common;
using TalriTix.Droid.Adapters.BidProject.Invitation;
using TalriTix.Droid.Utilities.Toolbars;

namespace TalriTix.Droid;

/// <summary>
/// Hosted by InvitationCreationActivity, whose search item, right-button list, support fragment
/// manager and selected template this fragment reads and changes directly.
/// </summary>
public class InvitationSendFragment : Android.Support.V4.App.Fragment
{
	/// <summary>
	/// Created by HandleButtonChangeTemplateClick; it replaces this fragment in the fragmentPicker
	/// container until Back is pressed.
	/// </summary>
	public CommunicationTemplateFragment communicationTemplateFragment;

	/// <summary>
	/// Deserialized from the arguments in OnCreateView; its locationKey is the location that codes
	/// are fetched for and posted to.
	/// </summary>
	public LocationForList companyLocationInfoObject;

	private string projectKey;

	private string companyLocationInfoObjectJson;

	private string locationKey;

	/// <summary>
	/// Passed to every adapter built here; GetAndSetCodes resets it to false and ShowProjectCodes
	/// sets it to true.
	/// </summary>
	public bool showProjectCodes;

	/// <summary>
	/// The hosting activity, cast in OnCreateView; every worker-thread callback returns to the UI
	/// through its RunOnUiThread.
	/// </summary>
	private InvitationCreationActivity invitationCreation_self;

	/// <summary>
	/// Same object as this; the async handlers read showProjectCodes through it.
	/// </summary>
	private InvitationSendFragment self;

	public UserProjectManager_Extended userProjectManager;

	/// <summary>
	/// Null until the last-communication request returns Successful or ClientError; after that
	/// GetLastProjectCommunicationDetails skips the request, and template choice, the subject box
	/// and sending all write into it.
	/// </summary>
	public CommunicationDetails communicationDetails;

	private View rootView;

	private RecyclerView listViewCodesContainer;

	private LinearLayoutManager linearLayoutManager;

	private CodeInvitationSendAdapter codeInvitationSendAdapter;

	private View emptyView;

	private TextView textViewEmptyMessage;

	private TextView textViewEmptyIcon;

	private TextView textViewCommunicationInfo;

	private TextView textViewChangeTemplateSubjectTitle;

	private EditText editTextCommunicationSubject;

	private ImageView buttonChangeTemplate;

	public SpinnerHandler spinnerInvitationCommunicationTemplateHandler;

	/// <summary>
	/// Both are non-null once GetAndSetCodes has completed, and OnCreateView uses that to choose
	/// between rebuilding from cached state and fetching.
	/// </summary>
	private Response<List<Code>, Code> addCodesForBidResponse;

	private Response<List<Code>, Code> minusCodesForBidResponse;

	/// <summary>
	/// Codes from the Intersection request; the adapter places them at positions 1 to Count, after
	/// a header at position 0.
	/// </summary>
	private List<Code> addCodesForBid = new List<Code>();

	/// <summary>
	/// Codes from the MinusPL request; they follow a second header at position addCodesForBid.Count
	/// + 1.
	/// </summary>
	private List<Code> minusCodesForBid = new List<Code>();

	/// <summary>
	/// Results of DoFilter; they replace the full lists for index mapping while the search view is
	/// expanded and at least one of them is non-empty.
	/// </summary>
	private List<Code> addCodesForBidsToFilter = new List<Code>();

	private List<Code> minusCodesForBidToFilter = new List<Code>();

	/// <summary>
	/// Result of the latest network check; when it is false the request is skipped and no message
	/// is shown.
	/// </summary>
	private bool connectionON;

	private Response<List<Code>> postCodeResponse;

	private Response<List<CommunicationTemplate>> communicationTemplateResponse;

	/// <summary>
	/// Server templates with one extra entry inserted at index 0, so an index here equals a spinner
	/// position; communicationTemplateNames holds the names in the same order.
	/// </summary>
	private List<CommunicationTemplate> communicationTemplateList;

	private List<string> communicationTemplateNames;

	private Response<CommunicationDetails> communicationDetailsResponse;

	private Response<CommunicationDetails> postProjectCommunication;

	/// <summary>
	/// Selected codes from the first list; they are sent as recipients unchanged.
	/// </summary>
	private List<Code> codeSelectedKeys = new List<Code>();

	/// <summary>
	/// Selected codes from the second list; they are posted to the location in one batch before the
	/// communication is sent, and are sent as recipients too.
	/// </summary>
	private List<Code> codesSelectedKeysToAdd = new List<Code>();

	/// <summary>
	/// Created only on the fetch path of OnCreateView and filled in at send time.
	/// </summary>
	private CommunicationRecipients myCommunicationRecipient;

	/// <summary>
	/// The entry shown at spinner position 0: key "0" carrying the last communication's subject,
	/// body and files, or key "-1" as a placeholder when that request returned ClientError.
	/// </summary>
	private CommunicationTemplateDetail lastCommunicationTemplateDetail;

	private string userProjectManagersJSON;

	private Response<CommunicationTemplateDetail> communicationTemplateDetailResponse;

	/// <summary>
	/// Arguments must hold the project key, the location JSON and the project manager JSON; the
	/// location is dereferenced right after deserializing, so a missing or malformed value fails
	/// here.
	/// </summary>
	public override View OnCreateView(Android.Views.LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	{
		invitationCreation_self = (InvitationCreationActivity)base.Activity;
		self = this;
		projectKey = Arguments.GetString("keyProjectDetailId");
		companyLocationInfoObjectJson = Arguments.GetString("keyCompanyLocationInfoObject");
		companyLocationInfoObject = (LocationForList)JsonConvert.DeserializeObject(companyLocationInfoObjectJson, typeof(LocationForList));
		locationKey = companyLocationInfoObject.locationKey;
		userProjectManagersJSON = Arguments.GetString("keyUserProjectManagers");
		userProjectManager = JsonConvert.DeserializeObject<UserProjectManager_Extended>(userProjectManagersJSON);
		// The activity title shows the location's company name while this fragment is active.
		invitationCreation_self.ZALLENEXTitle = companyLocationInfoObject.GetCompanyLocationName();
		rootView = inflater.Inflate(Resource.Layout.CodeInvitationSend_Fragment_Main_Layout, container, false);
		textViewCommunicationInfo = rootView.FindViewById<TextView>(Resource.Id.textView_invitationSend_communicationInfo);
		spinnerInvitationCommunicationTemplateHandler = new SpinnerHandler(base.Activity, rootView.FindViewById<LinearLayout>(Resource.Id.linear_layout_container_invitationSendCommunication_spinner), rootView.FindViewById<TextView>(Resource.Id.textView_invitationSendCommunication_spinner), EventItemClickCommunicationTemplateName);
		buttonChangeTemplate = rootView.FindViewById<ImageView>(Resource.Id.imageView_changeTemplateProject);
		textViewChangeTemplateSubjectTitle = rootView.FindViewById<TextView>(Resource.Id.textView_change_communicationTemplate);
		editTextCommunicationSubject = rootView.FindViewById<EditText>(Resource.Id.editText_invitationSend_communicationSubject);
		textViewCommunicationInfo.Text = BidProjectDetailString.LabelInvitationSendSpinnerCommunicationTitle;
		textViewChangeTemplateSubjectTitle.Text = BidProjectDetailString.LabelChangeCommunicationSubject;
		editTextCommunicationSubject.Hint = BidProjectDetailString.LabelChangeSubject;
		//the subject is kept in communicationDetails and shown from it when the fragment comes back
		editTextCommunicationSubject.SaveEnabled = false;
		StylesManager.Instance.Set01_Body2Menu(textViewCommunicationInfo);
		StylesManager.Instance.Set01_Body2Menu(textViewChangeTemplateSubjectTitle);
		StylesManager.Instance.Set01_Body2Menu(editTextCommunicationSubject);
		listViewCodesContainer = rootView.FindViewById<RecyclerView>(Resource.Id.recycler_view_invitation_codes);
		linearLayoutManager = new LinearLayoutManager(Activity);
		listViewCodesContainer.SetLayoutManager(linearLayoutManager);
		RecyclerView.ItemDecoration itemDecoration = new DividerItemDecoration(ContextCompat.GetDrawable(Activity, Resource.Drawable.background_recyclerview_divider_gray));
		listViewCodesContainer.AddItemDecoration(itemDecoration);
		emptyView = rootView.FindViewById<RelativeLayout>(Resource.Id.relativelayout_invitationCodes_emptyview);
		textViewEmptyMessage = rootView.FindViewById<TextView>(Resource.Id.textview_invitationCodes_emptyview_message);
		textViewEmptyIcon = rootView.FindViewById<TextView>(Resource.Id.textview_invitationCodes_emptyview_icon);
		// The floating action button stays hidden here; sending goes through the right toolbar
		// button instead.
		invitationCreation_self.GetFloatingActionButton().Hide();
		textViewEmptyMessage.Text = GeneralString.LabelFeedbackEmptySearch;
		StylesManager.Instance.Set02_Body1(textViewEmptyMessage);
		textViewEmptyIcon.Text = "1";
		StylesManager.Instance.SetAppGrayIcon_Headline(textViewEmptyIcon);
		((InputMethodManager)invitationCreation_self.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(rootView.WindowToken, HideSoftInputFlags.None);
		// Removing before adding keeps this handler subscribed at most once on the button.
		buttonChangeTemplate.Click -= HandleButtonChangeTemplateClick;
		buttonChangeTemplate.Click += HandleButtonChangeTemplateClick;
		// Both responses exist only after a finished fetch, so this branch runs when the view is
		// recreated for the same fragment object, for example on Back from the template fragment;
		// cached lists, selections and subject are reused without a request.
		if (addCodesForBidResponse != null && minusCodesForBidResponse != null)
		{
			// Either list being non-empty is enough to show the list; with both empty the search
			// item is hidden and the empty view shown.
			if (addCodesForBid.Count != 0 || minusCodesForBid.Count != 0)
			{
				listViewCodesContainer.Visibility = ViewStates.Visible;
				emptyView.Visibility = ViewStates.Gone;
				codeInvitationSendAdapter = new CodeInvitationSendAdapter(invitationCreation_self, addCodesForBid, minusCodesForBid, showProjectCodes);
				listViewCodesContainer.SetAdapter(codeInvitationSendAdapter);
				codeInvitationSendAdapter.ItemClick += HandleCodeClick;
				invitationCreation_self.searchItem.SetVisible(show: true);
				// The send button and the row ticks are restored only when something is still
				// selected.
				if (codeSelectedKeys.Count > 0 || codesSelectedKeysToAdd.Count > 0)
				{
					invitationCreation_self.ClearLeftAndRightButtons(left: false, right: true);
					invitationCreation_self.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE042"), HandleSendCommunicationClick, invitationCreation_self));
					SetCodesSelected();
				}
				else
				{
					invitationCreation_self.ClearLeftAndRightButtons(left: false, right: true);
				}
			}
			else
			{
				invitationCreation_self.searchItem.SetVisible(show: false);
				listViewCodesContainer.Visibility = ViewStates.Gone;
				emptyView.Visibility = ViewStates.Visible;
			}
			// This path reads communicationDetails.subject, so it relies on the last-communication
			// request having returned Successful or ClientError earlier.
			SetAndGetCommunicationTemplateSpinner();
			editTextCommunicationSubject.Text = communicationDetails.subject;
		}
		else
		{
			// A fresh recipient object is made for this fragment before the fetch chain starts.
			myCommunicationRecipient = new CommunicationRecipients();
			GetAndSetCodes();
		}
		return rootView;
	}

	/// <summary>
	/// When templates are loaded and the activity holds a selected template key, the spinner is
	/// moved to the row whose key matches it, which covers a template chosen while another screen
	/// was showing.
	/// </summary>
	public override void OnResume()
	{
		base.OnResume();
		if (communicationTemplateList != null && invitationCreation_self.communicationTemplateDetailSelected.communicationTemplateKey != string.Empty)
		{
			int selectedPosition = communicationTemplateList.FindIndex((CommunicationTemplate communicationTemplate) => communicationTemplate.communicationTemplateKey == invitationCreation_self.communicationTemplateDetailSelected.communicationTemplateKey);
			spinnerInvitationCommunicationTemplateHandler.SetSpinnerValueAndUpdatePosition(selectedPosition);
		}
	}

	/// <summary>
	/// Runs both code requests one after the other on a worker thread, then on the UI thread resets
	/// selections, stores successful results, rebuilds the adapter and continues with the last
	/// communication. Without a network connection nothing happens and the progress dialog is never
	/// shown.
	/// </summary>
	public void GetAndSetCodes()
	{
		connectionON = UtilitiesHelper.CheckForNetwork(invitationCreation_self);
		if (connectionON)
		{
			ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(invitationCreation_self, GeneralString.LabelPleaseWait);
			new Thread((ThreadStart)delegate
			{
				addCodesForBidResponse = CodeDA.GetCodes(projectKey, locationKey, Response.GetSetOptions.Intersection);
				minusCodesForBidResponse = CodeDA.GetCodes(projectKey, locationKey, Response.GetSetOptions.MinusPL);
				invitationCreation_self.RunOnUiThread(delegate
				{
					// Every completed fetch starts with no selection and in normal, not
					// project-codes, mode.
					codeSelectedKeys = new List<Code>();
					codesSelectedKeysToAdd = new List<Code>();
					showProjectCodes = false;
					HandleCodeList_ToAdd();
					HandleCodeList_Minus();
					// One successful request is enough to show the list; the other list then keeps
					// its previous contents, which are empty lists on the first fetch.
					if (addCodesForBidResponse.Status == StatusCode.Successful || minusCodesForBidResponse.Status == StatusCode.Successful)
					{
						listViewCodesContainer.Visibility = ViewStates.Visible;
						emptyView.Visibility = ViewStates.Gone;
						codeInvitationSendAdapter = new CodeInvitationSendAdapter(invitationCreation_self, addCodesForBid, minusCodesForBid, showProjectCodes);
						listViewCodesContainer.SetAdapter(codeInvitationSendAdapter);
						codeInvitationSendAdapter.ItemClick += HandleCodeClick;
					}
					else if (addCodesForBidResponse.Status == StatusCode.EmptyResponseException && minusCodesForBidResponse.Status == StatusCode.EmptyResponseException)
					{
						invitationCreation_self.searchItem.SetVisible(show: false);
						listViewCodesContainer.Visibility = ViewStates.Gone;
						emptyView.Visibility = ViewStates.Visible;
						textViewEmptyMessage.Text = CompanyDetailString.LabelThereAreNoCodesToShow;
					}
					// Chained here so the last communication is requested only after both code
					// lists are in; that call shows its own progress dialog before this one is
					// hidden.
					GetLastProjectCommunicationDetails();
					progressDialog.Hide();
				});
			}).Start();
		}
	}

	/// <summary>
	/// Turns the Intersection response status into UI: success replaces addCodesForBid, an expired
	/// passport key sends the user to login, other errors show a toast, and an empty response
	/// changes nothing.
	/// </summary>
	public void HandleCodeList_ToAdd()
	{
		switch (addCodesForBidResponse.Status)
		{
		case StatusCode.Successful:
			emptyView.Visibility = ViewStates.Gone;
			addCodesForBid = addCodesForBidResponse.ResponseObject;
			break;
		case StatusCode.PassportKeyError:
			Toast.MakeText(invitationCreation_self, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
			LoginActivity.GoToLogin(invitationCreation_self);
			break;
		case StatusCode.AuthorizationError:
			Toast.MakeText(invitationCreation_self, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
			break;
		case StatusCode.ClientError:
			Toast.MakeText(invitationCreation_self, GeneralString.LabelClientError, ToastLength.Long).Show();
			break;
		case StatusCode.EmptyResponseException:
			break;
		default:
			// Unlisted statuses show the server's message when one came back, otherwise the status
			// name followed by the generic error label.
			if (addCodesForBidResponse.ErrorResponseObject != null)
			{
				Toast.MakeText(invitationCreation_self, addCodesForBidResponse.ErrorResponseObject.message, ToastLength.Long).Show();
			}
			else
			{
				Toast.MakeText(invitationCreation_self, addCodesForBidResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
			}
			break;
		}
	}

	/// <summary>
	/// Same status handling as HandleCodeList_ToAdd, applied to the MinusPL response and filling
	/// minusCodesForBid.
	/// </summary>
	public void HandleCodeList_Minus()
	{
		switch (minusCodesForBidResponse.Status)
		{
		case StatusCode.Successful:
			emptyView.Visibility = ViewStates.Gone;
			minusCodesForBid = minusCodesForBidResponse.ResponseObject;
			break;
		case StatusCode.PassportKeyError:
			Toast.MakeText(invitationCreation_self, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
			LoginActivity.GoToLogin(invitationCreation_self);
			break;
		case StatusCode.AuthorizationError:
			Toast.MakeText(invitationCreation_self, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
			break;
		case StatusCode.ClientError:
			Toast.MakeText(invitationCreation_self, GeneralString.LabelClientError, ToastLength.Long).Show();
			break;
		case StatusCode.EmptyResponseException:
			break;
		default:
			if (minusCodesForBidResponse.ErrorResponseObject != null)
			{
				Toast.MakeText(invitationCreation_self, minusCodesForBidResponse.ErrorResponseObject.message, ToastLength.Long).Show();
			}
			else
			{
				Toast.MakeText(invitationCreation_self, minusCodesForBidResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
			}
			break;
		}
	}

	/// <summary>
	/// Fetches the project's last communication at most once per fragment instance, since a
	/// non-null communicationDetails returns early, and builds from it the spinner's position-0
	/// entry before the template spinner is loaded.
	/// </summary>
	private void GetLastProjectCommunicationDetails()
	{
		if (communicationDetails != null)
		{
			return;
		}
		connectionON = UtilitiesHelper.CheckForNetwork(invitationCreation_self);
		if (connectionON)
		{
			ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(invitationCreation_self, GeneralString.LabelPleaseWait);
			new Thread((ThreadStart)delegate
			{
				communicationDetailsResponse = CommunicationDA.GetLastProjectCommunicationDetails(projectKey, "json");
				invitationCreation_self.RunOnUiThread(delegate
				{
					switch (communicationDetailsResponse.Status)
					{
					case StatusCode.Successful:
					{
						communicationDetails = communicationDetailsResponse.ResponseObject;
						lastCommunicationTemplateDetail = new CommunicationTemplateDetail();
						lastCommunicationTemplateDetail.name = BidProjectDetailString.LabelLastTemplate;
						// Key "0" marks the last-communication entry;
						// EventItemClickCommunicationTemplateName serves position 0 from this
						// object without a request.
						lastCommunicationTemplateDetail.communicationTemplateKey = "0";
						lastCommunicationTemplateDetail.subject = communicationDetails.subject;
						lastCommunicationTemplateDetail.body = communicationDetails.body;
						// An empty previous subject leaves whatever is already in the subject box.
						if (communicationDetails.subject != string.Empty)
						{
							editTextCommunicationSubject.Text = communicationDetails.subject;
						}
						List<TemplateFile> templateFiles = new List<TemplateFile>();
						// Each file key of the last communication becomes a TemplateFile, so the
						// position-0 entry carries the same attachments; fileKeys must be non-null
						// here.
						foreach (string fileKey in communicationDetails.fileKeys)
						{
							templateFiles.Add(new TemplateFile(fileKey));
						}
						lastCommunicationTemplateDetail.templateFiles = templateFiles;
						SetAndGetCommunicationTemplateSpinner();
						break;
					}
					// ClientError is handled as no earlier communication: details start empty, and
					// the placeholder key "-1" makes HandleSendCommunicationClick refuse to send
					// until another template is picked.
					case StatusCode.ClientError:
						communicationDetails = new CommunicationDetails();
						lastCommunicationTemplateDetail = new CommunicationTemplateDetail();
						lastCommunicationTemplateDetail.name = BidProjectDetailString.LabelSelectCommunicationTemplate;
						lastCommunicationTemplateDetail.communicationTemplateKey = "-1";
						SetAndGetCommunicationTemplateSpinner();
						break;
					// On the remaining statuses communicationDetails stays null and the template
					// spinner is not loaded.
					case StatusCode.PassportKeyError:
						Toast.MakeText(invitationCreation_self, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
						LoginActivity.GoToLogin(invitationCreation_self);
						break;
					case StatusCode.AuthorizationError:
						Toast.MakeText(invitationCreation_self, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
						break;
					case StatusCode.EmptyResponseException:
						break;
					default:
						if (communicationDetailsResponse.ErrorResponseObject != null)
						{
							Toast.MakeText(invitationCreation_self, communicationDetailsResponse.ErrorResponseObject.message, ToastLength.Long).Show();
						}
						else
						{
							Toast.MakeText(invitationCreation_self, communicationDetailsResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
						}
						break;
					}
					progressDialog.Hide();
				});
			}).Start();
		}
	}

	/// <summary>
	/// Filters both cached lists by case-insensitive substring match on GetCodeName, so "pl"
	/// matches "Plumbing" and "Supply". When nothing matches, the empty view is shown and the
	/// previous adapter stays attached but hidden.
	/// </summary>
	public async void DoFilter(string filter)
	{
		addCodesForBidsToFilter = addCodesForBid.FindAll((Code locationCode) => locationCode.GetCodeName().ToLower().Contains(filter.ToLower()));
		minusCodesForBidToFilter = minusCodesForBid.FindAll((Code locationCode) => locationCode.GetCodeName().ToLower().Contains(filter.ToLower()));
		if (addCodesForBidsToFilter.Count == 0 && minusCodesForBidToFilter.Count == 0)
		{
			listViewCodesContainer.Visibility = ViewStates.Gone;
			emptyView.Visibility = ViewStates.Visible;
			return;
		}
		emptyView.Visibility = ViewStates.Gone;
		listViewCodesContainer.Visibility = ViewStates.Visible;
		// The header between the sections now sits at addCodesForBidsToFilter.Count + 1, which is
		// why SetCodesSelected and HandleCodeClick map positions through the filtered lists while
		// the search view is expanded.
		codeInvitationSendAdapter = new CodeInvitationSendAdapter(invitationCreation_self, addCodesForBidsToFilter, minusCodesForBidToFilter, self.showProjectCodes);
		listViewCodesContainer.SetAdapter(codeInvitationSendAdapter);
		codeInvitationSendAdapter.ItemClick += HandleCodeClick;
		// The wait gives the RecyclerView time to lay out the new adapter, because
		// FindViewHolderForAdapterPosition returns null for rows not yet laid out.
		await Task.Delay(500);
		SetCodesSelected();
		SetCodesSelected();
	}

	/// <summary>
	/// Collapses the search view, so the full lists apply again, and rebuilds the adapter and
	/// layout manager in project-codes mode; the selections are kept and re-applied after the
	/// delay.
	/// </summary>
	public async void ShowProjectCodes(object sender, EventArgs e)
	{
		invitationCreation_self.searchItem.CollapseActionView();
		self.showProjectCodes = true;
		codeInvitationSendAdapter = new CodeInvitationSendAdapter(invitationCreation_self, addCodesForBid, minusCodesForBid, self.showProjectCodes);
		listViewCodesContainer = rootView.FindViewById<RecyclerView>(Resource.Id.recycler_view_invitation_codes);
		linearLayoutManager = new LinearLayoutManager(Activity);
		listViewCodesContainer.SetLayoutManager(linearLayoutManager);
		listViewCodesContainer.SetAdapter(codeInvitationSendAdapter);
		codeInvitationSendAdapter.NotifyDataSetChanged();
		await Task.Delay(500);
		codeInvitationSendAdapter.ItemClick -= HandleCodeClick;
		codeInvitationSendAdapter.ItemClick += HandleCodeClick;
		SetCodesSelected();
		SetCodesSelected();
	}

	/// <summary>
	/// True when the code is in either selection list; List.Contains uses Code's Equals, which is
	/// reference equality unless Code overrides it.
	/// </summary>
	public bool IsCodeSelected(Code code)
	{
		return codeSelectedKeys.Contains(code) || codesSelectedKeysToAdd.Contains(code);
	}

	/// <summary>
	/// Makes the checkboxes of laid-out rows match the two selection lists, skipping both header
	/// positions; a row without a holder is handed to NotifyItemChanged to be bound again. With 3
	/// codes in the first list and 2 in the second, positions 0 and 4 are skipped and positions 1
	/// to 3 and 5 to 6 are updated.
	/// </summary>
	public void SetCodesSelected()
	{
		// Filtered mode needs the search view expanded and a non-empty filter result; otherwise
		// the full lists define where the second header is.
		if (invitationCreation_self.searchItem.IsActionViewExpanded && (minusCodesForBidToFilter.Count > 0 || addCodesForBidsToFilter.Count > 0))
		{
			for (int position = 0; position < codeInvitationSendAdapter.ItemCount; position++)
			{
				if (position != 0 && position != addCodesForBidsToFilter.Count + 1)
				{
					CodeInvitationSendAdapter.CodeInvitationSendViewHolder viewHolder = (CodeInvitationSendAdapter.CodeInvitationSendViewHolder)listViewCodesContainer.FindViewHolderForAdapterPosition(position);
					if (viewHolder == null)
					{
						codeInvitationSendAdapter.NotifyItemChanged(position);
						continue;
					}
					// Every laid-out row is cleared first, so a code taken out of the selection
					// loses its tick.
					viewHolder.checkbox.Checked = false;
					if (codeSelectedKeys.Count > 0 || codesSelectedKeysToAdd.Count > 0)
					{
						// GetCode maps the adapter position to the Code held by the adapter's own
						// lists.
						Code code = codeInvitationSendAdapter.GetCode(position);
						if (codeSelectedKeys.Contains(code) || codesSelectedKeysToAdd.Contains(code))
						{
							viewHolder.checkbox.Checked = true;
						}
					}
				}
			}
			return;
		}
		for (int position = 0; position < codeInvitationSendAdapter.ItemCount; position++)
		{
			if (position != 0 && position != addCodesForBid.Count + 1)
			{
				CodeInvitationSendAdapter.CodeInvitationSendViewHolder viewHolder = (CodeInvitationSendAdapter.CodeInvitationSendViewHolder)listViewCodesContainer.FindViewHolderForAdapterPosition(position);
				if (viewHolder == null)
				{
					codeInvitationSendAdapter.NotifyItemChanged(position);
					continue;
				}
				viewHolder.checkbox.Checked = false;
				if (codeSelectedKeys.Count > 0 || codesSelectedKeysToAdd.Count > 0)
				{
					Code code = codeInvitationSendAdapter.GetCode(position);
					if (codeSelectedKeys.Contains(code) || codesSelectedKeysToAdd.Contains(code))
					{
						viewHolder = (CodeInvitationSendAdapter.CodeInvitationSendViewHolder)listViewCodesContainer.FindViewHolderForAdapterPosition(position);
						viewHolder.checkbox.Checked = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Toggles the clicked code in the selection list of its section, ticks or clears its row, and
	/// rebuilds the right toolbar button. With n codes in the first section, position p from 1 to n
	/// is first[p-1], the header is at n+1, and p from n+2 on is second[p-n-2]; with n=3, p=5 gives
	/// second[0]. Header clicks change no selection.
	/// </summary>
	private void HandleCodeClick(object sender, int position)
	{
		if (invitationCreation_self.searchItem.IsActionViewExpanded && (minusCodesForBidToFilter.Count > 0 || addCodesForBidsToFilter.Count > 0))
		{
			if (position != 0 && position != addCodesForBidsToFilter.Count + 1)
			{
				Code code = ((position >= addCodesForBidsToFilter.Count + 1) ? minusCodesForBidToFilter[position - addCodesForBidsToFilter.Count - 2] : addCodesForBidsToFilter[position - 1]);
				if (position < addCodesForBidsToFilter.Count + 1)
				{
					// First-section codes also update the adapter's own checked state through
					// SetItemChecked; second-section codes change only the checkbox and
					// codesSelectedKeysToAdd.
					if (codeSelectedKeys.Contains(code))
					{
						codeSelectedKeys.Remove(code);
						codeInvitationSendAdapter.SetItemChecked(position, isChecked: false);
						((CodeInvitationSendAdapter.CodeInvitationSendViewHolder)listViewCodesContainer.FindViewHolderForAdapterPosition(position)).checkbox.Checked = false;
					}
					else
					{
						codeSelectedKeys.Add(code);
						codeInvitationSendAdapter.SetItemChecked(position, isChecked: true);
						((CodeInvitationSendAdapter.CodeInvitationSendViewHolder)listViewCodesContainer.FindViewHolderForAdapterPosition(position)).checkbox.Checked = true;
					}
				}
				else if (codesSelectedKeysToAdd.Contains(code))
				{
					codesSelectedKeysToAdd.Remove(code);
					((CodeInvitationSendAdapter.CodeInvitationSendViewHolder)listViewCodesContainer.FindViewHolderForAdapterPosition(position)).checkbox.Checked = false;
				}
				else
				{
					codesSelectedKeysToAdd.Add(code);
					((CodeInvitationSendAdapter.CodeInvitationSendViewHolder)listViewCodesContainer.FindViewHolderForAdapterPosition(position)).checkbox.Checked = true;
				}
			}
		}
		else if (position != 0 && position != addCodesForBid.Count + 1)
		{
			Code code = ((position >= addCodesForBid.Count + 1) ? minusCodesForBid[position - addCodesForBid.Count - 2] : addCodesForBid[position - 1]);
			if (position < addCodesForBid.Count + 1)
			{
				if (codeSelectedKeys.Contains(code))
				{
					codeSelectedKeys.Remove(code);
					codeInvitationSendAdapter.SetItemChecked(position, isChecked: false);
					((CodeInvitationSendAdapter.CodeInvitationSendViewHolder)listViewCodesContainer.FindViewHolderForAdapterPosition(position)).checkbox.Checked = false;
				}
				else
				{
					codeSelectedKeys.Add(code);
					codeInvitationSendAdapter.SetItemChecked(position, isChecked: true);
					((CodeInvitationSendAdapter.CodeInvitationSendViewHolder)listViewCodesContainer.FindViewHolderForAdapterPosition(position)).checkbox.Checked = true;
				}
			}
			else if (codesSelectedKeysToAdd.Contains(code))
			{
				codesSelectedKeysToAdd.Remove(code);
				((CodeInvitationSendAdapter.CodeInvitationSendViewHolder)listViewCodesContainer.FindViewHolderForAdapterPosition(position)).checkbox.Checked = false;
			}
			else
			{
				codesSelectedKeysToAdd.Add(code);
				((CodeInvitationSendAdapter.CodeInvitationSendViewHolder)listViewCodesContainer.FindViewHolderForAdapterPosition(position)).checkbox.Checked = true;
			}
		}
		// Both branches clear the right buttons first, so there is at most one send button,
		// present only while at least one code is selected.
		if (codeSelectedKeys.Count > 0 || codesSelectedKeysToAdd.Count > 0)
		{
			invitationCreation_self.ClearLeftAndRightButtons(left: false, right: true);
			invitationCreation_self.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE042"), HandleSendCommunicationClick, invitationCreation_self));
		}
		else
		{
			invitationCreation_self.ClearLeftAndRightButtons(left: false, right: true);
		}
	}

	/// <summary>
	/// Same toggling and position mapping as HandleCodeClick for an AdapterView item-click
	/// signature, but it leaves the row checkboxes alone and calls SetItemChecked only when
	/// removing a filtered first-section code.
	/// </summary>
	private void HandleCodeClick2(object sender, AdapterView.ItemClickEventArgs e)
	{
		if (invitationCreation_self.searchItem.IsActionViewExpanded && (minusCodesForBidToFilter.Count > 0 || addCodesForBidsToFilter.Count > 0))
		{
			if (e.Position != 0 && e.Position != addCodesForBidsToFilter.Count + 1)
			{
				Code code = ((e.Position >= addCodesForBidsToFilter.Count + 1) ? minusCodesForBidToFilter[e.Position - addCodesForBidsToFilter.Count - 2] : addCodesForBidsToFilter[e.Position - 1]);
				if (e.Position < addCodesForBidsToFilter.Count + 1)
				{
					if (codeSelectedKeys.Contains(code))
					{
						codeSelectedKeys.Remove(code);
						codeInvitationSendAdapter.SetItemChecked(e.Position, isChecked: false);
					}
					else
					{
						codeSelectedKeys.Add(code);
					}
				}
				else if (codesSelectedKeysToAdd.Contains(code))
				{
					codesSelectedKeysToAdd.Remove(code);
				}
				else
				{
					codesSelectedKeysToAdd.Add(code);
				}
			}
		}
		else if (e.Position != 0 && e.Position != addCodesForBid.Count + 1)
		{
			Code code = ((e.Position >= addCodesForBid.Count + 1) ? minusCodesForBid[e.Position - addCodesForBid.Count - 2] : addCodesForBid[e.Position - 1]);
			if (e.Position < addCodesForBid.Count + 1)
			{
				if (codeSelectedKeys.Contains(code))
				{
					codeSelectedKeys.Remove(code);
				}
				else
				{
					codeSelectedKeys.Add(code);
				}
			}
			else if (codesSelectedKeysToAdd.Contains(code))
			{
				codesSelectedKeysToAdd.Remove(code);
			}
			else
			{
				codesSelectedKeysToAdd.Add(code);
			}
		}
		if (codeSelectedKeys.Count > 0 || codesSelectedKeysToAdd.Count > 0)
		{
			invitationCreation_self.ClearLeftAndRightButtons(left: false, right: true);
			invitationCreation_self.RightButtons.Add(new NavigationBarButton(Convert.ToChar("\uE042"), HandleSendCommunicationClick, invitationCreation_self));
		}
		else
		{
			invitationCreation_self.ClearLeftAndRightButtons(left: false, right: true);
		}
	}

	/// <summary>
	/// Opens CommunicationTemplateFragment in place of this fragment, passing the template list,
	/// the names and the position-0 entry as JSON arguments; communicationDetails must already be
	/// set.
	/// </summary>
	public void HandleButtonChangeTemplateClick(object sender, EventArgs e)
	{
		// The search item and the send button are removed while the template screen is shown.
		invitationCreation_self.searchItem.CollapseActionView();
		invitationCreation_self.searchItem.SetVisible(show: false);
		invitationCreation_self.ClearLeftAndRightButtons(left: false, right: true);
		// The typed subject is saved before this view is torn down, because it is the value
		// OnCreateView puts back into the box.
		communicationDetails.subject = editTextCommunicationSubject.Text;
		string communicationTemplateValues = JsonConvert.SerializeObject(communicationTemplateList);
		string arrayNamesToSpinner = JsonConvert.SerializeObject(communicationTemplateNames);
		string jsonlastCommunicationTemplateDetail = JsonConvert.SerializeObject(lastCommunicationTemplateDetail);
		Bundle bundle = new Bundle();
		bundle.PutString("keyCommunicationTemplates", communicationTemplateValues);
		bundle.PutString("keyCommunicationTemplatesNames", arrayNamesToSpinner);
		bundle.PutString("keyLastCommunicationTemplateDetail", jsonlastCommunicationTemplateDetail);
		communicationTemplateFragment = new CommunicationTemplateFragment();
		communicationTemplateFragment.Arguments = bundle;
		// The back-stack entry makes Back return here, where OnCreateView rebuilds from the cached
		// fields.
		invitationCreation_self.mySupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragmentPicker, communicationTemplateFragment).AddToBackStack(null)
			.Commit();
	}

	/// <summary>
	/// Loads the spinner from the cached template list when there is one; otherwise fetches
	/// templates on a worker thread and hands the result to HandleCommunicationTemplateResponse.
	/// </summary>
	private void SetAndGetCommunicationTemplateSpinner()
	{
		if (communicationTemplateList != null)
		{
			spinnerInvitationCommunicationTemplateHandler.LoadSpinner(invitationCreation_self, communicationTemplateNames);
			// An empty selected key means no template has been chosen yet, so position 0, the
			// last-communication or placeholder entry, is shown.
			if (invitationCreation_self.communicationTemplateDetailSelected.communicationTemplateKey == string.Empty)
			{
				spinnerInvitationCommunicationTemplateHandler.SetSpinnerValueAndUpdatePosition(0);
				return;
			}
			int selectedPosition = communicationTemplateList.FindIndex((CommunicationTemplate communicationTemplate) => communicationTemplate.communicationTemplateKey == invitationCreation_self.communicationTemplateDetailSelected.communicationTemplateKey);
			spinnerInvitationCommunicationTemplateHandler.SetSpinnerValueAndUpdatePosition(selectedPosition);
			return;
		}
		connectionON = UtilitiesHelper.CheckForNetwork(invitationCreation_self);
		if (connectionON)
		{
			ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(invitationCreation_self, GeneralString.LabelPleaseWait);
			new Thread((ThreadStart)delegate
			{
				communicationTemplateResponse = CommunicationTemplateDA.GetCommunicationTemplates();
				invitationCreation_self.RunOnUiThread(delegate
				{
					HandleCommunicationTemplateResponse();
					progressDialog.Hide();
				});
			}).Start();
		}
	}

	/// <summary>
	/// On success builds the position-0 entry from lastCommunicationTemplateDetail, which must
	/// already be set, and inserts it at index 0; with 4 server templates the spinner gets 5 rows
	/// and row k maps to communicationTemplateList[k].
	/// </summary>
	private void HandleCommunicationTemplateResponse()
	{
		switch (communicationTemplateResponse.Status)
		{
		case StatusCode.Successful:
		{
			communicationTemplateList = communicationTemplateResponse.ResponseObject;
			CommunicationTemplate communicationTemplateLastCommunication = new CommunicationTemplate();
			communicationTemplateLastCommunication.name = lastCommunicationTemplateDetail.name;
			communicationTemplateLastCommunication.communicationTemplateKey = lastCommunicationTemplateDetail.communicationTemplateKey;
			// Inserting at index 0 shifts every server template down by one, keeping list indexes
			// equal to spinner positions.
			communicationTemplateList.Insert(0, communicationTemplateLastCommunication);
			communicationTemplateNames = new List<string>();
			foreach (CommunicationTemplate communicationTemplate in communicationTemplateList)
			{
				communicationTemplateNames.Add(communicationTemplate.name);
			}
			spinnerInvitationCommunicationTemplateHandler.LoadSpinner(invitationCreation_self, communicationTemplateNames);
			if (invitationCreation_self.communicationTemplateDetailSelected.communicationTemplateKey == string.Empty)
			{
				spinnerInvitationCommunicationTemplateHandler.SetSpinnerValueAndUpdatePosition(0);
			}
			else
			{
				int selectedPosition = communicationTemplateList.FindIndex((CommunicationTemplate communicationTemplate) => communicationTemplate.communicationTemplateKey == invitationCreation_self.communicationTemplateDetailSelected.communicationTemplateKey);
				spinnerInvitationCommunicationTemplateHandler.SetSpinnerValueAndUpdatePosition(selectedPosition);
			}
			break;
		}
		// On this and the other error statuses the list stays null, so the next call to
		// SetAndGetCommunicationTemplateSpinner requests it again.
		case StatusCode.EmptyResponseException:
			Toast.MakeText(invitationCreation_self, GeneralString.ResponseMessageResponseIsEmpty, ToastLength.Long).Show();
			break;
		case StatusCode.PassportKeyError:
			Toast.MakeText(invitationCreation_self, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
			LoginActivity.GoToLogin(invitationCreation_self);
			break;
		case StatusCode.AuthorizationError:
			Toast.MakeText(invitationCreation_self, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
			break;
		case StatusCode.ClientError:
			Toast.MakeText(invitationCreation_self, GeneralString.LabelClientError, ToastLength.Long).Show();
			break;
		default:
			if (communicationTemplateResponse.ErrorResponseObject != null)
			{
				Toast.MakeText(invitationCreation_self, communicationTemplateResponse.ErrorResponseObject.message, ToastLength.Long).Show();
			}
			else
			{
				Toast.MakeText(invitationCreation_self, communicationTemplateResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
			}
			break;
		}
	}

	/// <summary>
	/// Spinner callback: shows the chosen name and, unless its key equals the activity's selected
	/// template key, loads that template and copies its body, subject and file keys into
	/// communicationDetails and the subject box. A network connection is required even for position
	/// 0.
	/// </summary>
	private void EventItemClickCommunicationTemplateName()
	{
		CommunicationTemplate communicationTemplateSelected = communicationTemplateList[spinnerInvitationCommunicationTemplateHandler.GetSpinnerPosition()];
		spinnerInvitationCommunicationTemplateHandler.SetSpinnerValueAndUpdatePosition(spinnerInvitationCommunicationTemplateHandler.GetSpinnerPosition(), communicationTemplateSelected.name);
		if (communicationTemplateSelected.communicationTemplateKey.Equals(invitationCreation_self.communicationTemplateDetailSelected.communicationTemplateKey))
		{
			return;
		}
		connectionON = UtilitiesHelper.CheckForNetwork(invitationCreation_self);
		if (connectionON)
		{
			ProgressDialog progressDialog = CustomDialog.ShowProgressDialog(invitationCreation_self, GeneralString.LabelPleaseWait);
			new Thread((ThreadStart)delegate
			{
				// Position 0 is answered from lastCommunicationTemplateDetail with a Successful
				// response built here, so no request goes out for it.
				if (spinnerInvitationCommunicationTemplateHandler.GetSpinnerPosition() != 0)
				{
					communicationTemplateDetailResponse = CommunicationTemplateDA.GetCommunicationTemplateDetail(communicationTemplateSelected.communicationTemplateKey);
				}
				else
				{
					communicationTemplateDetailResponse = new Response<CommunicationTemplateDetail>();
					communicationTemplateDetailResponse.ResponseObject = lastCommunicationTemplateDetail;
					communicationTemplateDetailResponse.Status = StatusCode.Successful;
				}
				invitationCreation_self.RunOnUiThread(delegate
				{
					switch (communicationTemplateDetailResponse.Status)
					{
					case StatusCode.Successful:
						// The activity's selected template is what OnResume, the spinner loaders
						// and the equality check above compare keys against.
						invitationCreation_self.communicationTemplateDetailSelected = communicationTemplateDetailResponse.ResponseObject;
						communicationDetails.body = communicationTemplateDetailResponse.ResponseObject.body;
						communicationDetails.subject = communicationTemplateDetailResponse.ResponseObject.subject;
						communicationDetails.fileKeys = communicationTemplateDetailResponse.ResponseObject.fileKeys;
						editTextCommunicationSubject.Text = communicationDetails.subject;
						break;
					case StatusCode.EmptyResponseException:
						Toast.MakeText(invitationCreation_self, GeneralString.ResponseMessageResponseIsEmpty, ToastLength.Long).Show();
						break;
					case StatusCode.PassportKeyError:
						Toast.MakeText(invitationCreation_self, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
						LoginActivity.GoToLogin(invitationCreation_self);
						break;
					case StatusCode.AuthorizationError:
						Toast.MakeText(invitationCreation_self, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
						break;
					case StatusCode.ClientError:
						Toast.MakeText(invitationCreation_self, GeneralString.LabelClientError, ToastLength.Long).Show();
						break;
					default:
						if (communicationTemplateDetailResponse.ErrorResponseObject != null)
						{
							Toast.MakeText(invitationCreation_self, communicationTemplateDetailResponse.ErrorResponseObject.message, ToastLength.Long).Show();
						}
						else
						{
							Toast.MakeText(invitationCreation_self, communicationTemplateDetailResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
						}
						break;
					}
					progressDialog.Dismiss();
				});
			}).Start();
		}
	}

	/// <summary>
	/// Sends the communication to the location with every selected code. It refuses while the "-1"
	/// placeholder is selected. Selected second-section codes are first posted to the location on
	/// their own thread, and the send thread waits for it.
	/// </summary>
	public void HandleSendCommunicationClick(object s, EventArgs e)
	{
		if (spinnerInvitationCommunicationTemplateHandler.GetSpinnerPosition() == 0 && communicationTemplateList[0].communicationTemplateKey == "-1")
		{
			Toast.MakeText(invitationCreation_self, BidProjectDetailString.LabelMustSelectTemplate, ToastLength.Long).Show();
			return;
		}
		// addCodes stays null when nothing needs posting or there is no network; the join is then
		// skipped and the communication goes out directly.
		Thread addCodes = null;
		if (codesSelectedKeysToAdd.Count > 0 && UtilitiesHelper.CheckForNetwork(invitationCreation_self))
		{
			ProgressDialog progressDialogAddCodes = CustomDialog.ShowProgressDialog(invitationCreation_self, GeneralString.LabelPleaseWait);
			(addCodes = new Thread((ThreadStart)delegate
			{
				postCodeResponse = LocationDA.PostCompanyLocationCodeBatch_New(locationKey, codesSelectedKeysToAdd);
				invitationCreation_self.RunOnUiThread(delegate
				{
					switch (postCodeResponse.Status)
					{
					case StatusCode.Successful:
						break;
					case StatusCode.PassportKeyError:
						Toast.MakeText(invitationCreation_self, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
						LoginActivity.GoToLogin(invitationCreation_self);
						break;
					case StatusCode.AuthorizationError:
						Toast.MakeText(invitationCreation_self, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
						break;
					case StatusCode.SerializationError:
						Toast.MakeText(invitationCreation_self, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
						break;
					case StatusCode.NetworkError:
						Toast.MakeText(invitationCreation_self, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
						break;
					case StatusCode.ClientError:
						Toast.MakeText(invitationCreation_self, GeneralString.LabelClientError, ToastLength.Long).Show();
						break;
					default:
						if (postCodeResponse.ErrorResponseObject != null)
						{
							Toast.MakeText(invitationCreation_self, postCodeResponse.ErrorResponseObject.message, ToastLength.Long).Show();
						}
						else
						{
							Toast.MakeText(invitationCreation_self, postCodeResponse.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
						}
						break;
					}
					progressDialogAddCodes.Hide();
				});
			})).Start();
		}
		ProgressDialog progressDialogSendCommunication = CustomDialog.ShowProgressDialog(invitationCreation_self, GeneralString.LabelPleaseWait);
		new Thread((ThreadStart)delegate
		{
			// Joining guarantees postCodeResponse is assigned before it is read on the next line;
			// a failed post stops here, closes the dialog and sends nothing.
			addCodes?.Join();
			if (addCodes != null && postCodeResponse.Status != StatusCode.Successful)
			{
				invitationCreation_self.RunOnUiThread(progressDialogSendCommunication.Dismiss);
				return;
			}
			myCommunicationRecipient.LocationKey = locationKey;
			// Recipients are addressed by location and codes only, with no contact keys.
			myCommunicationRecipient.ContactKeys = null;
			// First-section codes come first, followed by the codes just added to the location.
			myCommunicationRecipient.Codes = codeSelectedKeys.Concat(codesSelectedKeysToAdd).ToList();
			communicationDetails.subject = editTextCommunicationSubject.Text;
			// The sender is the project manager deserialized from the fragment arguments.
			communicationDetails.fromManagerKey = userProjectManager.UserKey;
			postProjectCommunication = CommunicationDA.PostProjectCommunication(projectKey, communicationDetails, new List<CommunicationRecipients> { myCommunicationRecipient });
			invitationCreation_self.RunOnUiThread(delegate
			{
				switch (postProjectCommunication.Status)
				{
				// Success closes the whole invitation activity; every other status keeps the
				// screen and the selections so the user can try again.
				case StatusCode.Successful:
					Toast.MakeText(invitationCreation_self, BidProjectDetailString.LabelCommunicationHasBeenSent, ToastLength.Long).Show();
					invitationCreation_self.Finish();
					break;
				case StatusCode.SerializationError:
					Toast.MakeText(invitationCreation_self, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
					break;
				case StatusCode.NetworkError:
					Toast.MakeText(invitationCreation_self, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
					break;
				case StatusCode.ClientError:
					Toast.MakeText(invitationCreation_self, GeneralString.LabelClientError, ToastLength.Long).Show();
					break;
				case StatusCode.PassportKeyError:
					Toast.MakeText(invitationCreation_self, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
					LoginActivity.GoToLogin(invitationCreation_self);
					break;
				default:
					if (postProjectCommunication.ErrorResponseObject != null)
					{
						Toast.MakeText(invitationCreation_self, postProjectCommunication.ErrorResponseObject.message, ToastLength.Long).Show();
					}
					else
					{
						Toast.MakeText(invitationCreation_self, postProjectCommunication.Status.ToString() + GeneralString.LabelError, ToastLength.Long).Show();
					}
					break;
				}
				progressDialogSendCommunication.Hide();
			});
		}).Start();
	}
}
