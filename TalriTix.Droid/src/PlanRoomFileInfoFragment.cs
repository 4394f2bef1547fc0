/*
 * Shows the details of one plan room file inside a FileDetailActivity host. OnCreateView finds,
 * blanks and styles the views, then calls Populate, which fetches the file record on a background
 * thread and fills the views on the UI thread. After a successful fetch, HandleFileButtons decides
 * which of the Download, Open File and Quick View buttons are enabled and visible. The response
 * field, projectFile and localPath are shared by these steps and the click handlers, so the
 * buttons only act on data from the last successful fetch. OnResume repeats the button decision
 * once a file has loaded.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Text.Method;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.IO;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Common;
using TalriTix.Core.ViewModels.Global;

namespace TalriTix.Droid
{
	public class PlanRoomFileInfoFragment : Android.Support.V4.App.Fragment
	{
		/// <summary>
		/// Host activity; it supplies the project and file ids and holds the shared storage
		/// permission flag. If the host is not a FileDetailActivity, the `as` cast yields null and
		/// OnCreateView throws at the next line.
		/// </summary>
		FileDetailActivity fileDetailActivityContext;

		Android.Views.View rootView;
		LinearLayout linearLayoutSecondaryInfo;
		TextView textViewFileTitle;
		TextView textViewFileIcon;
		TextView textViewUploadedOnTitle;
		TextView textViewSizeTitle;
		TextView textViewVersionTitle;
		TextView textViewUploadedOnValue;
		TextView textViewSizeValue;
		TextView textViewVersionValue;
		TextView textViewUpdatedOnTitle;
		TextView textViewPublishedOnTitle;
		TextView textViewPageSizeTitle;
		TextView textViewPagesAmountTitle;
		TextView textViewUpdatedOnValue;
		TextView textViewPagesAmountValue;
		TextView textViewPublishedOnValue;
		TextView textViewPageSizeValue;
		TextView textViewShowMoreInfo;
		TextView textViewDescriptionTitle;
		WebView webViewDescriptionValue;

		String projectDetailId;
		String fileId;
		String completeFileName;
		/// <summary>
		/// Path where the file is expected on the device; set by HandleFileButtons and read at
		/// click time by the Open File handler.
		/// </summary>
		String localPath;

		/// <summary>
		/// Result of the last network check in Populate; when false nothing is fetched and the
		/// fields stay blank.
		/// </summary>
		bool connectionON;

		/// <summary>
		/// Starts false to match the secondary panel being set to Gone in OnCreateView; the chevron
		/// click handler flips it.
		/// </summary>
		bool isSecondaryInfoVisible; //if are more info

		/// <summary>
		/// Request code sent with the storage permission request so the permission result can be
		/// matched to it.
		/// </summary>
		public const int REQUEST_STORAGE_PERMISSION = 1;
		public static readonly string[] PermissionsStorage =
		{
			Android.Manifest.Permission.ReadExternalStorage,
			Android.Manifest.Permission.WriteExternalStorage,
		};

		/// <summary>
		/// Stays null until a fetch succeeds; OnResume checks it before touching the buttons.
		/// </summary>
		public ProjectFiles projectFile;
		public Button buttonDownload;
		public Button buttonOpenFile;
		public Button buttonQuickView;

		#region Create a view and get elements by id
		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			rootView = inflater.Inflate(Resource.Layout.FilePlanRoomInfo, container, false);

			fileDetailActivityContext = Activity as FileDetailActivity;
			projectDetailId = fileDetailActivityContext.projectDetailId;
			// A null or whitespace key becomes an empty string before it is sent to the fetch.
			fileId = String.IsNullOrWhiteSpace(fileDetailActivityContext.fileKey) ? String.Empty : fileDetailActivityContext.fileKey;
			completeFileName = fileDetailActivityContext.fileName;

			textViewFileIcon = rootView.FindViewById<TextView>(Resource.Id.textViewFileIcon);
			textViewFileTitle = rootView.FindViewById<TextView>(Resource.Id.textViewFileTitle);

			textViewUploadedOnTitle = rootView.FindViewById<TextView>(Resource.Id.textViewUploadedOnTitle);
			textViewUploadedOnValue = rootView.FindViewById<TextView>(Resource.Id.textViewUploadedOnValue);
			textViewSizeTitle = rootView.FindViewById<TextView>(Resource.Id.textViewSizeTitle);
			textViewSizeValue = rootView.FindViewById<TextView>(Resource.Id.textViewSizeValue);
			textViewVersionTitle = rootView.FindViewById<TextView>(Resource.Id.textViewVersionTitle);
			textViewVersionValue = rootView.FindViewById<TextView>(Resource.Id.textViewVersionValue);

			linearLayoutSecondaryInfo = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutSecondaryInfo);
			textViewUpdatedOnTitle = rootView.FindViewById<TextView>(Resource.Id.textViewUpdatedOnTitle);
			textViewUpdatedOnValue = rootView.FindViewById<TextView>(Resource.Id.textViewUpdatedOnValue);

			textViewPublishedOnTitle = rootView.FindViewById<TextView>(Resource.Id.textViewPublishedOnTitle);
			textViewPublishedOnValue = rootView.FindViewById<TextView>(Resource.Id.textViewPublishedOnValue);

			textViewPagesAmountTitle = rootView.FindViewById<TextView>(Resource.Id.textViewPagesAmountTitle);
			textViewPagesAmountValue = rootView.FindViewById<TextView>(Resource.Id.textViewPagesAmountValue);

			textViewPageSizeTitle = rootView.FindViewById<TextView>(Resource.Id.textViewPageSizeTitle);
			textViewPageSizeValue = rootView.FindViewById<TextView>(Resource.Id.textViewPageSizeValue);

			textViewShowMoreInfo = rootView.FindViewById<TextView>(Resource.Id.textViewShowMoreInfo);

			textViewDescriptionTitle = rootView.FindViewById<TextView>(Resource.Id.textViewDescriptionTitle);

			webViewDescriptionValue = rootView.FindViewById<WebView>(Resource.Id.webViewDescriptionValue);
			buttonDownload = rootView.FindViewById<Button>(Resource.Id.buttonDownload);
			buttonOpenFile = rootView.FindViewById<Button>(Resource.Id.buttonOpenFile);
			buttonQuickView = rootView.FindViewById<Button>(Resource.Id.buttonQuickView);

			// Must run after every FindViewById above, because it writes to each of these views;
			// it clears layout text before the labels and data arrive.
			SetEmptyTextToAll();
			linearLayoutSecondaryInfo.Visibility = ViewStates.Gone;

			// Lets a long file title scroll inside its TextView instead of being cut off.
			textViewFileTitle.MovementMethod = new ScrollingMovementMethod();

			#region Styles
			StylesManager.Instance.Set01_Headline(textViewFileTitle);

			StylesManager.Instance.Set02_Body1(textViewUploadedOnTitle);
			StylesManager.Instance.Set01_Subheadline(textViewUploadedOnValue);

			StylesManager.Instance.Set02_Body1(textViewPublishedOnTitle);
			StylesManager.Instance.Set01_Subheadline(textViewPublishedOnValue);

			StylesManager.Instance.Set02_Body1(textViewSizeTitle);
			StylesManager.Instance.Set01_Subheadline(textViewSizeValue);

			StylesManager.Instance.Set02_Body1(textViewVersionTitle);
			StylesManager.Instance.Set01_Subheadline(textViewVersionValue);

			StylesManager.Instance.Set02_Body1(textViewUpdatedOnTitle);
			StylesManager.Instance.Set01_Subheadline(textViewUpdatedOnValue);

			StylesManager.Instance.Set02_Body1(textViewPagesAmountTitle);
			StylesManager.Instance.Set01_Subheadline(textViewPagesAmountValue);

			StylesManager.Instance.Set02_Body1(textViewPageSizeTitle);
			StylesManager.Instance.Set01_Subheadline(textViewPageSizeValue);

			StylesManager.Instance.Set01_Body2Menu(textViewDescriptionTitle);

			StylesManager.Instance.SetAppGrayIcon_Subheadline(textViewShowMoreInfo);
			#endregion

			#region Texts from Resources
			textViewUploadedOnTitle.Text = BidProjectDetailString.LabelPlanRoomUpLoadedOn;
			textViewPublishedOnTitle.Text = BidProjectDetailString.LabelPublishedOn;
			textViewSizeTitle.Text = BidProjectDetailString.LabelFileInfoSize;
			textViewVersionTitle.Text = BidProjectDetailString.LabelFileInfoVersion;
			textViewUpdatedOnTitle.Text = BidProjectDetailString.LabelUpdatedOn;
			textViewPagesAmountTitle.Text = BidProjectDetailString.LabelFileInfoPages;
			textViewPageSizeTitle.Text = BidProjectDetailString.LabelFileInfoPagesSize;
			textViewShowMoreInfo.Text = GeneralString.IconChevronDown;
			textViewDescriptionTitle.Text = BidProjectDetailString.LabelHeaderDescription;

			StylesManager.Instance.SetTransparentButton(buttonDownload);
			StylesManager.Instance.SetTransparentButton(buttonOpenFile);
			StylesManager.Instance.SetTransparentButton(buttonQuickView);
			buttonDownload.Text = BidProjectDetailString.ButtonFileInfoDownload;
			buttonOpenFile.Text = BidProjectDetailString.ButtonFileInfoOpenFile;
			buttonQuickView.Text = BidProjectDetailString.ButtonFileInfoQuickView;
			#endregion

			// All three buttons stay hidden until HandleFileButtons has the fetched links and file
			// state.
			buttonDownload.Visibility = ViewStates.Gone;
			buttonOpenFile.Visibility = ViewStates.Gone;
			buttonQuickView.Visibility = ViewStates.Gone;

			// Removing the handler before adding it keeps a single subscription if this code runs
			// again on the same button.
			buttonDownload.Click -= HandleButtonDownloadClicked;
			buttonDownload.Click += HandleButtonDownloadClicked;

			buttonOpenFile.Click -= (object sender, EventArgs e) => FileUtilities.OpenFile(Activity, localPath);
			// The lambda reads localPath when clicked, so it opens whatever path HandleFileButtons
			// computed most recently.
			buttonOpenFile.Click += (object sender, EventArgs e) => FileUtilities.OpenFile(Activity, localPath);

			buttonQuickView.Click -= HandleButtonQuickViewClicked;
			buttonQuickView.Click += HandleButtonQuickViewClicked;

			#region Activate band on chevron
			textViewShowMoreInfo.SetBackgroundResource(Resource.Drawable.TextViewTouch);
			// Reads the flag before flipping it. For example, with the flag false the panel
			// becomes Visible, the chevron points up, and the flag becomes true.
			textViewShowMoreInfo.Click += (object sender, EventArgs e) =>
			{
				linearLayoutSecondaryInfo.Visibility = isSecondaryInfoVisible ? ViewStates.Gone : ViewStates.Visible;
				textViewShowMoreInfo.Text = isSecondaryInfoVisible ? GeneralString.IconChevronDown : GeneralString.IconChevronUp;
				isSecondaryInfoVisible = !isSecondaryInfoVisible;
			};
			#endregion

			// Called last because it writes into the views found and styled above.
			Populate();

			return rootView;
		}

		public override void OnResume()
		{
			base.OnResume();
			// HandleFileButtons dereferences projectFile and the response object, so it is skipped
			// until a fetch has succeeded. Running it on resume refreshes the buttons, so Open
			// File appears if the file now exists and Download reflects the current storage
			// permission.
			if (projectFile != null)
				HandleFileButtons();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Populate all fields
		/// </summary>
		public void Populate()
		{
			// Without a network connection, nothing is fetched and this method shows no message.
			connectionON = UtilitiesHelper.CheckForNetwork(Activity);
			if (connectionON)
			{
				//ProgressDialog
				ProgressDialog progress = CustomDialog.ShowProgressDialog(Activity, GeneralString.LabelPleaseWait);
				// Stops the user from closing the dialog by tapping outside it; the dialog is
				// closed only at the end of the UI callback below.
				progress.SetCanceledOnTouchOutside(false);

				// The fetch runs off the UI thread. Its result is stored in the field, and views
				// are touched only inside RunOnUiThread.
				var t = new System.Threading.Thread(() =>
				{
					//Get information for File
					getFileByIdResponse = ProjectDA.GetProjectFileByKey(projectDetailId, fileId);
					// If the fragment is no longer attached, Activity is null and the whole UI
					// update is skipped.
					Activity?.RunOnUiThread(() =>
					{
						switch (getFileByIdResponse.Status)
						{
							case StatusCode.Successful:
								projectFile = getFileByIdResponse.ResponseObject;

								textViewFileTitle.Text = projectFile.Name;
								FileUtilities.SetTextAndColorForFileIcon(fileDetailActivityContext, projectFile.Name, textViewFileIcon);
								// Divides the byte count by 1024. If Size is an integer type, 2560
								// bytes gives "2 KB", because the fraction is dropped.
								var fileSizeString = (getFileByIdResponse.ResponseObject.Size / 1024) + " KB";
								textViewSizeValue.Text = fileSizeString;
								// A null upload date shows as empty text. Otherwise the date uses
								// a fixed month-day-year pattern, while the publish date below
								// uses the culture's short date format "d".
								textViewUploadedOnValue.Text = getFileByIdResponse.ResponseObject.UploadDate == null ? String.Empty : getFileByIdResponse.ResponseObject.UploadDate.Value.ToString("MM-dd-yyyy");

								textViewPublishedOnValue.Text = projectFile.PublishDate?.ToString("d");

								textViewVersionValue.Text = getFileByIdResponse.ResponseObject.Version;

								// Appending an empty string turns the page count into text.
								textViewPagesAmountValue.Text = getFileByIdResponse.ResponseObject.Pages + "";
								textViewPageSizeValue.Text = getFileByIdResponse.ResponseObject.PagesSize;

								// An empty description is replaced by a blank HTML paragraph, so
								// the WebView renders empty content rather than loading an empty
								// string.
								var description = String.IsNullOrEmpty(getFileByIdResponse.ResponseObject.Description) ? "<p><br></p>" : getFileByIdResponse.ResponseObject.Description;
								// The description is loaded as HTML in UTF-8 with no base URL, so
								// it can only resolve absolute links.
								webViewDescriptionValue.LoadDataWithBaseURL(null,
									description,
									"text/html", "UTF-8", String.Empty);

								// This global name is later used by the download handler as the
								// saved file's name.
								ZALLENEXGlobal.FileName = getFileByIdResponse.ResponseObject.Name;

								// Called only in the success branch, because it reads the response
								// object and projectFile.
								HandleFileButtons();

								break;
							case StatusCode.SerializationError:
								Toast.MakeText(fileDetailActivityContext,
											GeneralString.LabelFeedbackSerializationError, ToastLength.Long).Show();
								break;
							case StatusCode.NetworkError:
								Toast.MakeText(fileDetailActivityContext,
											GeneralString.LabelFeedbackNetworkError, ToastLength.Long).Show();
								break;
							case StatusCode.PassportKeyError:
								Toast.MakeText(fileDetailActivityContext,
											GeneralString.LabelPassportkeyError, ToastLength.Long).Show();

								// After the message, the user is sent to the login screen.
								LoginActivity.GoToLogin(fileDetailActivityContext);
								break;
							case StatusCode.AuthorizationError:
								Toast.MakeText(fileDetailActivityContext,
											GeneralString.LabelForbiddenError, ToastLength.Long).Show();
								break;
							case StatusCode.ClientError:
								Toast.MakeText(fileDetailActivityContext,
											GeneralString.LabelClientError, ToastLength.Long).Show();
								break;
							default:
								Toast.MakeText(fileDetailActivityContext, getFileByIdResponse.Message,
											ToastLength.Long).Show();
								break;
						}

						// Every non-successful status closes this screen through the host's back
						// navigation, after its toast is shown.
						if (getFileByIdResponse.Status != StatusCode.Successful)
						{
							fileDetailActivityContext.OnBackPressed();
						}

						// Reached for every status, so the progress dialog is closed in every
						// outcome.
						progress.Hide();
						progress.Dismiss();
					});
				});
				t.Start();
			}
		}

		/// <summary>
		/// Sets button state from the fetched record. Download is enabled only when there is a
		/// download link and storage permission. Open File is enabled only when the file already
		/// exists locally. Quick View is enabled only when there is a deep zoom link.
		/// </summary>
		void HandleFileButtons()
		{
			//Download Button
			//If don't have a link to download, disable it
			if (string.IsNullOrEmpty(getFileByIdResponse.ResponseObject.DownloadLink))
			{
				buttonDownload.Enabled = false;
			}
			else
			{
				// Asks for storage permission, prompting if needed, every time a download link is
				// present. The result is stored on the host activity so the host shares it.
				fileDetailActivityContext.haveStoragePermission = UtilitiesHelper.RequestDangerousPermission(fileDetailActivityContext, PermissionsStorage, fileDetailActivityContext.contentFrame, GeneralString.LabelStoragePermission, REQUEST_STORAGE_PERMISSION);
				if (fileDetailActivityContext.haveStoragePermission)
				{
					buttonDownload.Enabled = true;
				}
				else
				{
					buttonDownload.Enabled = false;
				}
			}

			//Build local download path from project name + filename
			localPath = FileUtilities.GetCompleteFilePathToDownload(ZALLENEXGlobal.ProjectName, projectFile.Name);
			// Checks the device file system directly, so a file downloaded earlier enables Open
			// File.
			if (new Java.IO.File(localPath).Exists())
			{
				buttonOpenFile.Enabled = true;
			}
			else
			{
				buttonOpenFile.Enabled = false;
			}

			//QuikView Button
			//If don't have a link to view, disable it
			if (string.IsNullOrEmpty(getFileByIdResponse.ResponseObject.DeepZoomLink))
			{
				buttonQuickView.Enabled = false;
			}
			else
			{
				buttonQuickView.Enabled = true;
			}

			//Design
			if (this.buttonDownload.Enabled)
			{
				buttonDownload.Visibility = ViewStates.Visible;
				buttonOpenFile.Visibility = ViewStates.Gone;
			}
			else
			{
				buttonDownload.Visibility = ViewStates.Gone;

				if (buttonOpenFile.Enabled) // only appears if the file exists locally
				{
					buttonOpenFile.Visibility = ViewStates.Visible;
				}
			}

			//Design
			if (buttonQuickView.Enabled)
			{
				buttonQuickView.Visibility = ViewStates.Visible;
			}
			else
			{
				buttonQuickView.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Turns clicks off while the download is awaited, so one press cannot start parallel
		/// downloads. On success it swaps Download for Open File. On failure it restores the
		/// Download button and hides Open File.
		/// </summary>
		public async void HandleButtonDownloadClicked(object sender, EventArgs e)
		{
			buttonDownload.Clickable = false;
			buttonDownload.Text = BidProjectDetailString.ButtonFileInfoDownloading;
			if (await FileUtilities.DownloadFile(Activity, getFileByIdResponse.ResponseObject.DownloadLink, ZALLENEXGlobal.FileName,
										  ZALLENEXGlobal.ProjectName))
			{
				buttonDownload.Text = BidProjectDetailString.ButtonFileInfoDownload;
				buttonDownload.Clickable = true;
				buttonOpenFile.Enabled = true;
				buttonOpenFile.Visibility = ViewStates.Visible;
				buttonDownload.Visibility = ViewStates.Gone;
			}
			else
			{
				buttonDownload.Text = BidProjectDetailString.ButtonFileInfoDownload;
				buttonDownload.Clickable = true;
				buttonOpenFile.Visibility = ViewStates.Gone;
				buttonDownload.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Opens FileQuickViewActivity with the deep zoom link. The receiving activity must read it
		/// under the same bundle key.
		/// </summary>
		public void HandleButtonQuickViewClicked(object sender, EventArgs e)
		{
			var intent = new Android.Content.Intent(Activity, typeof(FileQuickViewActivity));
			var bundle = new Bundle();
			bundle.PutString("KeyPlanRoomFileQuickViewLink", getFileByIdResponse.ResponseObject.DeepZoomLink);
			intent.PutExtras(bundle);
			Activity.StartActivity(intent);
		}

		/// <summary>
		/// Blanks the view texts. The titles and button labels are set again in OnCreateView, so
		/// only the value fields stay empty until Populate fills them.
		/// </summary>
		void SetEmptyTextToAll()
		{
			textViewFileIcon.Text = string.Empty;
			textViewFileTitle.Text = string.Empty;

			textViewUploadedOnTitle.Text = string.Empty;
			textViewUploadedOnValue.Text = string.Empty;
			textViewSizeTitle.Text = string.Empty;
			textViewSizeValue.Text = string.Empty;
			textViewVersionTitle.Text = string.Empty;
			textViewVersionValue.Text = string.Empty;

			textViewUpdatedOnTitle.Text = string.Empty;
			textViewUpdatedOnValue.Text = string.Empty;

			textViewPagesAmountTitle.Text = string.Empty;
			textViewPagesAmountValue.Text = string.Empty;

			textViewPageSizeTitle.Text = string.Empty;
			textViewPageSizeValue.Text = string.Empty;

			textViewShowMoreInfo.Text = string.Empty;
			textViewDescriptionTitle.Text = string.Empty;

			buttonDownload.Text = string.Empty;
			buttonOpenFile.Text = string.Empty;
			buttonQuickView.Text = string.Empty;
		}

		#endregion

		#region Variables
		/// <summary>
		/// Starts as an empty response, so the field is never null before the first fetch replaces
		/// it.
		/// </summary>
		Response<ProjectFiles> getFileByIdResponse = new Response<ProjectFiles>();
		#endregion
	}
}
