/*
 * Static helpers that build and show the app's dialogs from a calling activity. Most follow one
 * pattern: inflate a dialog layout with no parent, fill and style its title, text and buttons,
 * hand the view to an AlertDialog.Builder and call Show. When a helper needs behaviour from the
 * caller, it passes the Save, Edit, Delete or action buttons and the input fields back through out
 * parameters, and the caller attaches Click handlers after the dialog is already visible; the
 * Cancel buttons that exist are wired here to dismiss. ShowDatePickerDialog reads and writes
 * MM-dd-yyyy text, and ShowDialogForEditFile's date field depends on that format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using TalriTix.Core;

namespace TalriTix.Droid
{

    public static class CustomDialog
    {
        /// <summary>
        /// Shows a spinner that neither back nor an outside touch can dismiss; the caller must keep
        /// the returned dialog and dismiss it when the work ends.
        /// </summary>
        public static ProgressDialog ShowProgressDialog(Activity myContext, string message)
        {
            ProgressDialog progressDialog = new ProgressDialog(myContext);
            progressDialog.SetCanceledOnTouchOutside(false);
            progressDialog.SetCancelable(false);
            progressDialog.Indeterminate = true;
            progressDialog.SetIndeterminateDrawable(myContext.Resources.GetDrawable(Resource.Drawable.loading_progress_modal));
            progressDialog.SetMessage(message);
            progressDialog.Show();
            return progressDialog;
        }

        /// <summary>
        /// Returns the builder without showing it, so the caller can add more and then call Show.
        /// The Ok handler is empty because a positive button press closes an AlertDialog by itself,
        /// and SetCancelable(false) leaves Ok as the only way out.
        /// </summary>
        public static AlertDialog.Builder ShowAlertDialog(Activity myContext, string message, string title)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(myContext);
            alert.SetMessage(message);
            alert.SetTitle(title);
            alert.SetPositiveButton(GeneralString.LabelOk,
            (object senderAlert, DialogClickEventArgs args) =>
            {

            });
            alert.SetCancelable(false);

            return alert;
        }

        /// <summary>
        /// Shows a plain list of strings with an optional close button. A null buttonString hides
        /// the footer; any other value becomes the button's label, and the button dismisses the
        /// dialog.
        /// </summary>
        public static void ShowListViewDialog(Activity myContext, string title, List<string> listToShow, string buttonString)
        {
            View layout = myContext.LayoutInflater.Inflate(Resource.Layout.DialogWithListView, null, false);
            AlertDialog.Builder builder = new AlertDialog.Builder(myContext);
            TextView dialog_title = layout.FindViewById<TextView>(Resource.Id.myDialogTitle);
            ListView listView_dialog = layout.FindViewById<ListView>(Resource.Id.dialog_listview);
            // A view passed to SetView must not already have a parent, or adding it to the dialog
            // throws; a view inflated with a null root has none, so this acts only if the view was
            // attached elsewhere.
            ViewGroup parentLayout = (ViewGroup)layout.Parent;
            if (parentLayout != null)
                parentLayout.RemoveView(layout);
            builder.SetView(layout);
            dialog_title.Text = title;
            // Each string is drawn with the item_SimpleText row layout; an empty list shows a
            // dialog with only its title.
            listView_dialog.Adapter = new ArrayAdapter<string>(myContext, Resource.Layout.item_SimpleText, listToShow);
            AlertDialog dialog_WithListView = builder.Show();

            // The footer is configured after Show on the same layout object, so these changes
            // still reach the visible dialog.
            LinearLayout dialog_footer = layout.FindViewById<LinearLayout>(Resource.Id.dialog_footer);
            Button dialog_button1 = layout.FindViewById<Button>(Resource.Id.dialog_button1);
            StylesManager.Instance.SetOrangeButton(dialog_button1);
            if (buttonString != null)
            {
                dialog_footer.Visibility = ViewStates.Visible;
                dialog_button1.Text = buttonString;
                dialog_button1.Enabled = true;

                builder.SetCancelable(true);
                dialog_button1.Click += (a, b) =>
                {
                    if (dialog_WithListView.IsShowing)
                    {
                        dialog_WithListView.Dismiss();
                    }
                };
            }
            else
            {
                dialog_footer.Visibility = ViewStates.Gone;
                builder.SetCancelable(false);
            }


        }

        /// <summary>
        /// Same flow as ShowListViewDialog, but the rows come from converting planRoomLists into
        /// GeneralItem entries, shown through GeneralItemAdapter in a RecyclerView.
        /// </summary>
        public static void ShowListViewPlanRoomDialog(Activity myContext, string title, PlanRoom planRoomLists, string buttonString)
        {
            View layout = myContext.LayoutInflater.Inflate(Resource.Layout.DialogWithListViewRv, null, false);
            AlertDialog.Builder builder = new AlertDialog.Builder(myContext);
            TextView dialog_title = layout.FindViewById<TextView>(Resource.Id.myDialogTitle);
            RecyclerView listView_dialog = layout.FindViewById<RecyclerView>(Resource.Id.dialog_listview);

            dialog_title.Text = title;
            List<GeneralItem> listToShow = GeneralItem.ConvertList_PlanRoomLists_To_GeneralItem(planRoomLists);

            GeneralItemAdapter adapter = new GeneralItemAdapter(myContext, listToShow);
            // A RecyclerView lays out no rows without a layout manager; LinearLayoutManager gives
            // a vertical list.
            listView_dialog.SetLayoutManager(new LinearLayoutManager(myContext));
            listView_dialog.SetAdapter(adapter);

            ViewGroup parentLayout = (ViewGroup)layout.Parent;
            if (parentLayout != null)
                parentLayout.RemoveView(layout);
            builder.SetView(layout);
          
            AlertDialog dialog_WithListView = builder.Show();

            LinearLayout dialog_footer = layout.FindViewById<LinearLayout>(Resource.Id.dialog_footer);
            Button dialog_button1 = layout.FindViewById<Button>(Resource.Id.dialog_button1);
            StylesManager.Instance.SetOrangeButton(dialog_button1);
            if (buttonString != null)
            {
                dialog_footer.Visibility = ViewStates.Visible;
                dialog_button1.Text = buttonString;
                dialog_button1.Enabled = true;

                builder.SetCancelable(true);
                dialog_button1.Click += (a, b) =>
                {
                    if (dialog_WithListView.IsShowing)
                    {
                        dialog_WithListView.Dismiss();
                    }
                };
            }
            else
            {
                dialog_footer.Visibility = ViewStates.Gone;
                builder.SetCancelable(false);
            }
        }

        /// <summary>
        /// Shows a name editor prefilled with possibleOrOldName. The caller gets the EditText and
        /// the Save button through out parameters and must provide the Save handler that reads the
        /// new name and dismisses the returned dialog; Cancel only dismisses.
        /// </summary>
        public static AlertDialog ShowDialogForRenameOrCreate_FolderOrSet(Activity myContext, string title, string possibleOrOldName, out EditText editTextWithNewName, out Button dialog_button1_Save)
        {
            View layout = myContext.LayoutInflater.Inflate(Resource.Layout.DialogWithText_ForModifyName, null, false);
            AlertDialog.Builder builder = new AlertDialog.Builder(myContext);
            TextView dialog_title = layout.FindViewById<TextView>(Resource.Id.myDialogTitle);
            editTextWithNewName = layout.FindViewById<EditText>(Resource.Id.dialog_edittext);

            dialog_title.Visibility = ViewStates.Visible;
            dialog_title.Text = title;

            editTextWithNewName.Visibility = ViewStates.Visible;
            editTextWithNewName.Text = possibleOrOldName;

            dialog_button1_Save = layout.FindViewById<Button>(Resource.Id.dialog_button1);
            dialog_button1_Save.Visibility = ViewStates.Visible;
            dialog_button1_Save.Text = GeneralString.LabelSave;
            StylesManager.Instance.SetOrangeButton(dialog_button1_Save);
            dialog_button1_Save.Enabled = true;

            Button dialog_button2_Cancel = layout.FindViewById<Button>(Resource.Id.dialog_button2);
            dialog_button2_Cancel.Visibility = ViewStates.Visible;
            dialog_button2_Cancel.Text = GeneralString.LabelCancel;
            StylesManager.Instance.SetOrangeButton(dialog_button2_Cancel);
            dialog_button2_Cancel.Enabled = true;

            ViewGroup parentLayout = (ViewGroup)layout.Parent;
            if (parentLayout != null)
                parentLayout.RemoveView(layout);

            builder.SetView(layout);

            // Declared before the Cancel handler so the lambda can capture the dialog that Show
            // returns.
            AlertDialog dialog_Alert = null;
            if (dialog_Alert == null)
                dialog_Alert = builder.Show();
      
            dialog_button2_Cancel.Click += (a, b) =>
            {
                if (dialog_Alert.IsShowing)
                {
                    dialog_Alert.Dismiss();
                }
            };
            return dialog_Alert;
        }

        /// <summary>
        /// Edits a file's name, publish date and description. The date field is a TextView that
        /// opens a date picker when tapped instead of accepting typed text. All three fields and
        /// the Save button go back to the caller, who reads them in its own Save handler.
        /// </summary>
        public static AlertDialog ShowDialogForEditFile(Activity myContext, string title, string oldOrNew_Name, DateTime? oldOrNew_PublishDate, string oldOrNew_Description, out EditText editTextWithNewName, out TextView editTextItemPublishDate, out EditText editTextItemDescription, out Button dialog_button1_Save)
        {
            View layout = myContext.LayoutInflater.Inflate(Resource.Layout.DialogFileEdit, null, false);
            AlertDialog.Builder builder;
            if (UtilitiesHelper.IsTabletDevice(myContext))
            {
                builder = new AlertDialog.Builder(myContext);
            }
            else
            {
                builder = new AlertDialog.Builder(myContext);
            }

            TextView dialog_title = layout.FindViewById<TextView>(Resource.Id.myDialogTitle);

            TextView labelFileName = layout.FindViewById<TextView>(Resource.Id.TextViewLabelFileName);
            TextView labelPublishDate = layout.FindViewById<TextView>(Resource.Id.TextViewLabelTitleEditNameFile);
            TextView labelItemDescription = layout.FindViewById<TextView>(Resource.Id.TextViewLabelItemDescription);

            editTextWithNewName = layout.FindViewById<EditText>(Resource.Id.dialog_edittext1);
            editTextItemPublishDate = layout.FindViewById<TextView>(Resource.Id.TextViewItemPublishDate);
            editTextItemDescription = layout.FindViewById<EditText>(Resource.Id.dialog_edittext2); 

            labelFileName.Text = BidProjectDetailString.LabelFileName;
            labelPublishDate.Text = BidProjectDetailString.LabelPublished;
            labelItemDescription.Text = BidProjectDetailString.LabelFileInfoDescription;

            dialog_title.Visibility = ViewStates.Visible;
            dialog_title.Text = title;

            editTextWithNewName.Visibility = ViewStates.Visible;
            editTextWithNewName.Text = oldOrNew_Name;
			   
            editTextItemPublishDate.Visibility = ViewStates.Visible;
            // ShowDatePickerDialog later parses this text, so it must be either
            // GeneralString.LabelSelectDate or MM-dd-yyyy; any other text makes ParseExact throw
            // when the field is tapped.
            editTextItemPublishDate.Text = UtilitiesHelper.ConvertDateToString(oldOrNew_PublishDate);
			    
            // C# does not let a lambda capture an out parameter, so the click handler uses this
            // local, which refers to the same TextView.
            TextView _editTextItemPublishDate = editTextItemPublishDate;
            editTextItemPublishDate.Click += (sender, e) =>
            {
                ShowDatePickerDialog(myContext, _editTextItemPublishDate);
            };

            editTextItemDescription.Visibility = ViewStates.Visible;
            editTextItemDescription.Text = oldOrNew_Description;

            dialog_button1_Save = layout.FindViewById<Button>(Resource.Id.dialog_button1);
            dialog_button1_Save.Visibility = ViewStates.Visible;
            dialog_button1_Save.Text = GeneralString.LabelSave;
            dialog_button1_Save.Enabled = true;

            Button dialog_button2_Cancel = layout.FindViewById<Button>(Resource.Id.dialog_button2);
            dialog_button2_Cancel.Visibility = ViewStates.Visible;
            dialog_button2_Cancel.Text = GeneralString.LabelCancel;
            dialog_button2_Cancel.Enabled = true;

            StylesManager.Instance.SetOrangeButton(dialog_button1_Save);
            StylesManager.Instance.SetOrangeButton(dialog_button2_Cancel);

            ViewGroup parentLayout = (ViewGroup)layout.Parent;
            if (parentLayout != null)
                parentLayout.RemoveView(layout);

            builder.SetView(layout);

            AlertDialog dialog_Alert = null;
            if (dialog_Alert == null)
                dialog_Alert = builder.Show();

            dialog_button2_Cancel.Click += (a, b) =>
            {
                if (dialog_Alert.IsShowing)
                {
                    dialog_Alert.Dismiss();
                }
            };
            return dialog_Alert;
        }

        /// <summary>
        /// Offers Edit and Delete for an item, using the rename dialog's layout with the detail
        /// text shown. Neither button is wired here, so the caller handles both and dismisses the
        /// returned dialog. Back or an outside touch also closes it.
        /// </summary>
        public static AlertDialog ShowLongClickDialog(Activity myContext, string title, string detail, out Button dialog_button1_Edit, out Button dialog_button2_Delete)
        {
            View layout = myContext.LayoutInflater.Inflate(Resource.Layout.DialogWithText_ForModifyName, null, false);
            AlertDialog.Builder builder = new AlertDialog.Builder(myContext);
            builder.SetCancelable(true);

            TextView dialog_title = layout.FindViewById<TextView>(Resource.Id.myDialogTitle);
            TextView dialog_detail = layout.FindViewById<TextView>(Resource.Id.TextviewDetail);
            dialog_button1_Edit = layout.FindViewById<Button>(Resource.Id.dialog_button1);
            dialog_button2_Delete = layout.FindViewById<Button>(Resource.Id.dialog_button2);

            StylesManager.Instance.SetOrangeButton(dialog_button1_Edit);
            StylesManager.Instance.SetOrangeButton(dialog_button2_Delete);

            dialog_title.Text = title;
            dialog_title.Visibility = ViewStates.Visible;

            dialog_detail.Text = detail;
            dialog_detail.Visibility = ViewStates.Visible;

            dialog_button1_Edit.Text = GeneralString.LabelEdit;
            dialog_button1_Edit.Enabled = true;
            dialog_button1_Edit.Visibility = ViewStates.Visible;

            dialog_button2_Delete.Text = GeneralString.LabelDelete;
            dialog_button2_Delete.Enabled = true;
            dialog_button2_Delete.Visibility = ViewStates.Visible;

            ViewGroup parentLayout = (ViewGroup)layout.Parent;
            if (parentLayout != null)
                parentLayout.RemoveView(layout);

            builder.SetView(layout);

            AlertDialog dialog_Alert = null;
            if (dialog_Alert == null)
                dialog_Alert = builder.Show();

      
            return dialog_Alert;
        }

        /// <summary>
        /// Asks a Yes/Cancel question that back and outside touches cannot dismiss. The caller's
        /// handler on the returned Yes button and the Cancel handler here are the only ways to
        /// close it.
        /// </summary>
        public static AlertDialog ShowNewVersionDialog(Activity myContext, string title, string detail, out Button dialog_button1_ok)
        {
            View layout = myContext.LayoutInflater.Inflate(Resource.Layout.DialogWithText_ForModifyName, null, false);
            AlertDialog.Builder builder = new AlertDialog.Builder(myContext);
            builder.SetCancelable(false);

            TextView dialog_title = layout.FindViewById<TextView>(Resource.Id.myDialogTitle);
            TextView dialog_detail = layout.FindViewById<TextView>(Resource.Id.TextviewDetail);
            Button dialog_button2_cancel = layout.FindViewById<Button>(Resource.Id.dialog_button2);
            dialog_button1_ok = layout.FindViewById<Button>(Resource.Id.dialog_button1);

            dialog_title.Text = title;
            dialog_title.Visibility = ViewStates.Visible;

            dialog_detail.Text = detail;
            dialog_detail.Visibility = ViewStates.Visible;

            dialog_button1_ok.Text = GeneralString.LabelYes;
            dialog_button1_ok.Enabled = true;
            dialog_button1_ok.Visibility = ViewStates.Visible;

            dialog_button2_cancel.Text = GeneralString.LabelCancel;
            dialog_button2_cancel.Enabled = true;
            dialog_button2_cancel.Visibility = ViewStates.Visible;

            ViewGroup parentLayout = (ViewGroup)layout.Parent;
            if (parentLayout != null)
                parentLayout.RemoveView(layout);

            builder.SetView(layout);

            AlertDialog dialog_Alert = null;
            if (dialog_Alert == null)
                dialog_Alert = builder.Show();

            dialog_button2_cancel.Click += (a, b) =>
            {
                if (dialog_Alert.IsShowing)
                {
                    dialog_Alert.Dismiss();
                }
            };
            return dialog_Alert;
        }

        /// <summary>
        /// Uses the DialogNewVersion layout and leaves both button labels to the caller, who sets
        /// their Text and handlers through the out parameters. There is no cancel button; back or
        /// an outside touch dismisses the dialog.
        /// </summary>
        public static AlertDialog ShowDialogWith2ButtonsAndCancel(Activity myContext, string title, string detail, out Button dialog_button1, out Button dialog_button2)
        {
            View layout = myContext.LayoutInflater.Inflate(Resource.Layout.DialogNewVersion, null, false);
            AlertDialog.Builder builder = new AlertDialog.Builder(myContext);
            builder.SetCancelable(true);

            TextView dialog_title = layout.FindViewById<TextView>(Resource.Id.myDialogTitle);
            TextView dialog_detail = layout.FindViewById<TextView>(Resource.Id.TextviewDetail);
            dialog_button1 = layout.FindViewById<Button>(Resource.Id.dialog_button1);
            dialog_button2 = layout.FindViewById<Button>(Resource.Id.dialog_button2);

            StylesManager.Instance.SetOrangeButton(dialog_button1);
            StylesManager.Instance.SetOrangeButton(dialog_button2);

            dialog_title.Text = title;
            dialog_title.Visibility = ViewStates.Visible;

            dialog_detail.Text = detail;
            dialog_detail.Visibility = ViewStates.Visible;

            dialog_button1.Enabled = true;
            dialog_button1.Visibility = ViewStates.Visible;

            dialog_button2.Enabled = true;
            dialog_button2.Visibility = ViewStates.Visible;

            ViewGroup parentLayout = (ViewGroup)layout.Parent;
            if (parentLayout != null)
                parentLayout.RemoveView(layout);

            builder.SetView(layout);

            AlertDialog dialog_Alert = null;
            if (dialog_Alert == null)
                dialog_Alert = builder.Show();


            return dialog_Alert;
        }

        /// <summary>
        /// Opens a date picker seeded from the field's current text and writes the chosen day back
        /// as MM-dd-yyyy. With checkDate true, days before today are refused with a toast and the
        /// field keeps its old text.
        /// </summary>
        public static void ShowDatePickerDialog(Activity myContext, TextView editTextExpirationDate, bool checkDate = false)
        {
            StylesManager.Instance.Set07_Subheadline(editTextExpirationDate);

            DateTime parsedDate;
            // The select-date placeholder means no date has been chosen yet, so the picker starts
            // at today; any other text must parse as MM-dd-yyyy.
            if (editTextExpirationDate.Text != GeneralString.LabelSelectDate)
                parsedDate = DateTime.ParseExact(editTextExpirationDate.Text, "MM-dd-yyyy", CultureInfo.InvariantCulture);
            else
                parsedDate = DateTime.Now;
            // The picker's month argument is zero-based, so a field reading a March date passes 3
            // - 1 = 2; arg.Date in the callback is a regular DateTime and needs no shift back.
            DatePickerDialog datePickerDialog = new DatePickerDialog(myContext,
                (object picker, DatePickerDialog.DateSetEventArgs arg) =>
            {
                if (checkDate)
                {
                    // Comparing .Date drops the time of day, so today itself is accepted.
                    if (arg.Date.Date >= DateTime.Now.Date)
                    {
                        editTextExpirationDate.Text = arg.Date.ToString("MM-dd-yyyy");
                    }
                    else
                    {
                        Toast.MakeText(myContext, GeneralString.LabelInvalidDate, ToastLength.Short).Show();
                    }
                }
                else
                {
                    editTextExpirationDate.Text = arg.Date.ToString("MM-dd-yyyy");
                } }, parsedDate.Year, parsedDate.Month - 1, parsedDate.Day);
            datePickerDialog.SetTitle(GeneralString.LabelSelectDate);
            datePickerDialog.Show();
        }
    }
}
