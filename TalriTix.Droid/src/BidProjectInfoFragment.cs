/*
 * Shows one bid project's details as a page of a ViewPager. OnCreateView inflates the layout,
 * stores every label and value view in static fields, sets header and label text and styles, and
 * then calls Populate. Populate reuses the project detail already held by the
 * BidProjectDetailActivity when there is one. Otherwise, if a network check passes, it fetches the
 * detail on a background thread behind a progress dialog and handles the result on the UI thread.
 * On success the detail is cached on the activity and LoadRootProjectDetailViews copies its fields
 * into the value views and the description web view; on failure a toast is shown and the user is
 * sent back or to login.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using TalriTix.Core.ViewModels.Common;
using TalriTix.Core;
using System.Threading;
using Android.Webkit;

namespace TalriTix.Droid
{
	//Each page of the ViewPager should be a Fragment and its contents will be what you want to show as this page
	public class BidProjectInfoFragment : Android.Support.V4.App.Fragment
	{
		/// <summary>
		/// Result of the latest network check in Populate; it is only read right after being set
		/// there.
		/// </summary>
		private static bool connectionON;
		/// <summary>
		/// The view references are static, so every instance of this fragment shares them, and they
		/// point at the views from whichever OnCreateView ran last. The static
		/// LoadRootProjectDetailViews writes through them.
		/// </summary>
		private static TextView txtType;
		private static TextView txtStatus;
		private static TextView txtSquareFt;
		private static TextView txtBidAmount;
		private static TextView txtBidManager;
		private static TextView txtBidmanagerPhone;
		private static TextView txtBidmanagerFax;
		private static TextView textDueDate;
		private static TextView txtOwner;
		private static TextView txtArchitect;
		private static TextView txtOfficeName;
		private static TextView textViewTitleProjectInfo;
		private static TextView textViewTitleTeam;
		private static TextView textViewTitleDescription;
		private static TextView lblStatus;
		private static TextView lblSquareFt;
		private static TextView lblBidAmount;
		private static TextView lblType;
		private static TextView lblOfficeName;
		private static TextView lblBidManagerName;
		private static TextView lblBidManagerPhone;
		private static TextView lblBidManagerFax;
		private static TextView lblOwner;
		private static TextView lblArchitect;
		private static TextView lblDueDate;
		private static WebView wbProjectDescription;
		private static ScrollView scrolviewProjectDetail;

		private static View rootView;
		/// <summary>
		/// The hosting activity, cast in OnCreateView. It also holds the cached projectDetail that
		/// lets Populate skip the network when this page is recreated.
		/// </summary>
		private static BidProjectDetailActivity myContext;
		/// <summary>
		/// Project id read from the fragment's Arguments under keyProjectDetailId. It is kept as
		/// text and converted to int only when fetching.
		/// </summary>
		private static string projectDetailId;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The cast throws InvalidCastException if the fragment is hosted by any other activity
			// type.
			myContext = (BidProjectDetailActivity)Activity;
			projectDetailId = Arguments.GetString("keyProjectDetailId");

			// attachToRoot is false because the fragment framework adds the returned view to the
			// container itself.
			rootView = inflater.Inflate(Resource.Layout.FragmentBidProjectInfo, container, false);

			textViewTitleProjectInfo = rootView.FindViewById<TextView>(Resource.Id.textViewTitleProjectInfo);
			textViewTitleTeam = rootView.FindViewById<TextView>(Resource.Id.textViewTitleTeam);
			textViewTitleDescription = rootView.FindViewById<TextView>(Resource.Id.textViewTitleDescription);

			lblStatus = rootView.FindViewById<TextView>(Resource.Id.lblStatus);
			lblSquareFt = rootView.FindViewById<TextView>(Resource.Id.lblSquareFt);
			lblBidAmount = rootView.FindViewById<TextView>(Resource.Id.lblBidAmount);
			lblType = rootView.FindViewById<TextView>(Resource.Id.lblType);
			lblOfficeName = rootView.FindViewById<TextView>(Resource.Id.lblOfficeName);
			lblBidManagerName = rootView.FindViewById<TextView>(Resource.Id.lblBidManagerName);
			lblBidManagerPhone = rootView.FindViewById<TextView>(Resource.Id.lblBidManagerPhone);
			lblBidManagerFax = rootView.FindViewById<TextView>(Resource.Id.lblBidManagerFax);
			lblOwner = rootView.FindViewById<TextView>(Resource.Id.lblOwner);
			lblArchitect = rootView.FindViewById<TextView>(Resource.Id.lblArchitect);
			lblDueDate = rootView.FindViewById<TextView>(Resource.Id.lblDueDate);

			wbProjectDescription = rootView.FindViewById<WebView>(Resource.Id.wbProjectDescription);

			txtStatus = rootView.FindViewById<TextView>(Resource.Id.txtStatus);
			txtSquareFt = rootView.FindViewById<TextView>(Resource.Id.txtSquareFt);
			scrolviewProjectDetail = rootView.FindViewById<ScrollView>(Resource.Id.scrolviewProjectDetail);
			txtBidAmount = rootView.FindViewById<TextView>(Resource.Id.txtBidAmount);
			txtOfficeName = rootView.FindViewById<TextView>(Resource.Id.txtOfficeName);
			txtType = rootView.FindViewById<TextView>(Resource.Id.txtType);
			txtBidManager = rootView.FindViewById<TextView>(Resource.Id.txtBidManager);
			txtBidmanagerPhone = rootView.FindViewById<TextView>(Resource.Id.txtBidmanagerPhone);
			txtBidmanagerFax = rootView.FindViewById<TextView>(Resource.Id.txtBidmanagerFax);
			txtArchitect = rootView.FindViewById<TextView>(Resource.Id.txtArchitect);
			txtOwner = rootView.FindViewById<TextView>(Resource.Id.txtOwner);
			textDueDate = rootView.FindViewById<TextView>(Resource.Id.textDueDate);


			// Headers and labels get fixed text here; only the value views are left for
			// LoadRootProjectDetailViews to fill.
			textViewTitleProjectInfo.Text = BidProjectDetailString.LabelHeaderProjectInfo;
			textViewTitleTeam.Text = BidProjectDetailString.LabelHeaderTeam;
			textViewTitleDescription.Text = BidProjectDetailString.LabelHeaderDescription;

			StylesManager.Instance.Set01_Body2Menu(textViewTitleProjectInfo);
			StylesManager.Instance.Set01_Body2Menu(textViewTitleTeam);
			StylesManager.Instance.Set01_Body2Menu(textViewTitleDescription);

			lblStatus.Text = BidProjectDetailString.LabelStatus;
			lblSquareFt.Text = BidProjectDetailString.LabelSquareFt;
			lblBidAmount.Text = BidProjectDetailString.LabelBidAmount;
			lblType.Text = BidProjectDetailString.LabelType;
			lblOfficeName.Text = BidProjectDetailString.LabelOfficeName;
			lblBidManagerName.Text = BidProjectDetailString.LabelManager;
			lblBidManagerPhone.Text = BidProjectDetailString.LabelPhone;
			lblBidManagerFax.Text = BidProjectDetailString.LabelFax;
			lblOwner.Text = BidProjectDetailString.LabelOwner;
			lblArchitect.Text = BidProjectDetailString.LabelArchitect;
			lblDueDate.Text = BidProjectDetailString.LabelDueDate;

			StylesManager.Instance.Set02_Body1(lblStatus);
			StylesManager.Instance.Set02_Body1(lblSquareFt);
			StylesManager.Instance.Set02_Body1(lblBidAmount);
			StylesManager.Instance.Set02_Body1(lblType);
			StylesManager.Instance.Set02_Body1(lblOfficeName);
			StylesManager.Instance.Set02_Body1(lblBidManagerName);
			StylesManager.Instance.Set02_Body1(lblBidManagerPhone);
			StylesManager.Instance.Set02_Body1(lblBidManagerFax);
			StylesManager.Instance.Set02_Body1(lblOwner);
			StylesManager.Instance.Set02_Body1(lblArchitect);
			StylesManager.Instance.Set02_Body1(lblDueDate);

			// Value views get a different style from the labels. The phone view is restyled later
			// once it becomes clickable.
			StylesManager.Instance.Set01_Subheadline(txtStatus);
			StylesManager.Instance.Set01_Subheadline(txtSquareFt);
			StylesManager.Instance.Set01_Subheadline(txtBidAmount);
			StylesManager.Instance.Set01_Subheadline(txtType);
			StylesManager.Instance.Set01_Subheadline(txtOfficeName);
			StylesManager.Instance.Set01_Subheadline(txtBidManager);
			StylesManager.Instance.Set01_Subheadline(txtBidmanagerPhone);
			StylesManager.Instance.Set01_Subheadline(txtBidmanagerFax);
			StylesManager.Instance.Set01_Subheadline(txtOwner);
			StylesManager.Instance.Set01_Subheadline(txtArchitect);
			StylesManager.Instance.Set01_Subheadline(textDueDate);

			// Populate runs only after every view is found, because it can call
			// LoadRootProjectDetailViews synchronously from here and that method writes to all of
			// them.
			Populate();

			return rootView;
		}

		/// <summary>
		/// Holds the last fetch result. The worker thread replaces it, and the UI-thread callback
		/// queued by that same thread reads it.
		/// </summary>
		private static Response<RootProjectDetail> getProjectByIdResponseProjectDetail = new Response<RootProjectDetail>();
		public void Populate()
		{
			// A detail already cached on the activity, for example when the ViewPager recreates
			// this page, is shown at once without a request.
			if (myContext.projectDetail != null)
			{
				LoadRootProjectDetailViews();
				return;
			}

			// With no network and nothing cached, the method ends here with no dialog and no
			// toast, and the value views keep their layout defaults.
			connectionON = UtilitiesHelper.CheckForNetwork(myContext);

			if (connectionON == true)
			{
				// The dialog is closed only inside the UI callback, after the switch has handled
				// the status.
				Android.App.ProgressDialog loading = CustomDialog.ShowProgressDialog(myContext, GeneralString.LabelPleaseWait);

				var thread = new Thread(delegate ()
				{
					// This blocking request runs on the worker thread so the UI stays responsive;
					// no view is touched on this thread.
					getProjectByIdResponseProjectDetail = ProjectDA.GetProjectDetails(Convert.ToInt32(projectDetailId));

					// Result handling moves back to the UI thread because toasts, view updates and
					// navigation must run there.
					myContext.RunOnUiThread(() =>
					{
						switch (getProjectByIdResponseProjectDetail.Status)
						{
							case StatusCode.Successful:
								// Caching the detail on the activity means later recreations of
								// this page take the early return in Populate.
								myContext.projectDetail = getProjectByIdResponseProjectDetail.ResponseObject;
								LoadRootProjectDetailViews();
								break;

							case StatusCode.SerializationError:
								Toast.MakeText(myContext, GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
								myContext.OnBackPressed();
								break;

							case StatusCode.NetworkError:
								Toast.MakeText(myContext, GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
								myContext.OnBackPressed();
								break;

							// A passport-key failure sends the user to login, while the other
							// listed error codes go back.
							case StatusCode.PassportKeyError:
								Toast.MakeText(myContext, GeneralString.LabelPassportkeyError, ToastLength.Long).Show();
								LoginActivity.GoToLogin(myContext);
								break;

							case StatusCode.AuthorizationError:
								Toast.MakeText(myContext, GeneralString.LabelForbiddenError, ToastLength.Long).Show();
								myContext.OnBackPressed();
								break;

							case StatusCode.ClientError:
								Toast.MakeText(myContext, GeneralString.LabelClientError, ToastLength.Long).Show();
								myContext.OnBackPressed();
								break;

							case StatusCode.ServerError:
								Toast.MakeText(myContext, GeneralString.LabelFeedbackServerError, ToastLength.Long).Show();
								myContext.OnBackPressed();
								break;

							default:
								// An unlisted status shows the server's message when there is one.
								// Otherwise the status's ToString text is prefixed to the generic
								// error label.
								if (getProjectByIdResponseProjectDetail.ErrorResponseObject != null)
								{
									Toast.MakeText(myContext, getProjectByIdResponseProjectDetail.ErrorResponseObject.message, ToastLength.Long).Show();
								}
								else
								{
									Toast.MakeText(myContext, getProjectByIdResponseProjectDetail.Status + GeneralString.LabelError, ToastLength.Long).Show();
								}
								myContext.OnBackPressed();
								break;
						}
						// Hide and Dismiss follow the switch, so the dialog is closed in every
						// branch, success included.
						loading.Hide();
						loading.Dismiss();
					});
				});

				thread.Start();
			}
		}

		/// <summary>
		/// Precondition: myContext.projectDetail is non-null. Both callers ensure this, either by
		/// the check in Populate or by assigning it on success.
		/// </summary>
		private static void LoadRootProjectDetailViews()
		{
			RootProjectDetail tempProjectDetail = myContext.projectDetail;

			txtStatus.Text = tempProjectDetail.projectInformation.Status.Name;

			textDueDate.Text = tempProjectDetail.projectSchedule.fullBidDueDate;

			try
			{
				// Formats with the device locale's grouping; for example, 12500 becomes 12,500
				// under an English US locale. Any exception while formatting is ignored, and the
				// view keeps its previous text.
				txtSquareFt.Text = Java.Text.NumberFormat.GetInstance(Java.Util.Locale.Default).Format(tempProjectDetail.projectInformation.squareFootage);
			}
			catch (Exception) { }

			txtBidManager.Text = tempProjectDetail.ConcatenateUserProjectManager();
			txtBidAmount.Text = tempProjectDetail.projectInformation.ProjectAmount.ToString();
			txtType.Text = tempProjectDetail.projectInformation.Type.Name;
			txtBidmanagerPhone.Text = tempProjectDetail.projectTeam.Phone;

			// The phone text may carry an extension after an 'x', and only the part before it is
			// dialed. For example, 5550100x23 dials 5550100.
			if (txtBidmanagerPhone.Text != string.Empty)
			{
				string[] phoneArray = tempProjectDetail.projectTeam.Phone.Split('x');
				if (phoneArray != null)
				{
					// The lambda captures phoneArray, so the number dialed is fixed when the
					// details are loaded.
					txtBidmanagerPhone.Click += (sender, e) => UtilitiesHelper.MakeACall(myContext, phoneArray[0]);
					// The phone view is restyled differently from the other values once the click
					// handler is attached.
					StylesManager.Instance.Set07_Subheadline(txtBidmanagerPhone);
				}
			}

			txtBidmanagerFax.Text = tempProjectDetail.projectTeam.Fax;
			txtOwner.Text = tempProjectDetail.projectTeam.Owner;
			txtArchitect.Text = tempProjectDetail.projectTeam.Architect;
			txtOfficeName.Text = tempProjectDetail.projectTeam.InternalOffice.name;
			string tempProjectDescription = tempProjectDetail.projectInformation.ProjectDescription;
            if (tempProjectDescription == string.Empty ) { //Patch in the case the project description is empty, that will allow the user to scroll the page when there are not enoug content.
				tempProjectDescription =  "<p><br></p>"; 
			}
			// Loads the description as HTML with UTF-8 encoding; the last argument is the history
			// URL, passed as an empty string.
			wbProjectDescription.LoadDataWithBaseURL(" ", tempProjectDescription, "text/html", "UTF-8", string.Empty);

		}

	}
}
