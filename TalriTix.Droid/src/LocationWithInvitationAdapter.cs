/*
 * RecyclerView adapter that lists the company locations invited for one code. Each row shows
 * "company (location)" and an invitation-status button. Tapping a row raises ItemClick with its
 * position, and tapping the button raises SpinnerClick with the position and the button. Each bind
 * creates an InvitationSpinnerManager for the row, using the project and code ids given to the
 * constructor, to style the button by status key.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Content;
using Android.Views;
using Android.Widget;

//Droid Elements
using Android.Support.V7.Widget;
using Android.Support.V7.App;

//Core Elements
using TalriTix.Core;
using TalriTix.Droid.Managers;

namespace TalriTix.Droid
{
    public class LocationWithInvitationAdapter : BaseRecyclerAdapter
    {
        //View
        public event EventHandler<int> ItemClick;
        /// <summary>
        /// Raised with the row position and its status button, so a listener can change that button
        /// directly.
        /// </summary>
        public event EventHandler<PositionAndButtonArgs> SpinnerClick;
        private AppCompatActivity myContext;

        //Data Classes
        private List<LocationWithInvitationsByCode> companyLocationsInvited;
        /// <summary>
        /// Passed unchanged to each row's InvitationSpinnerManager.
        /// </summary>
        private List<InvitationStatus> invitationAllStatusList;

        /// <summary>
        /// codeId and projectId are only passed on to InvitationSpinnerManager.
        /// </summary>
        private string codeId;
        private string projectId;


        public LocationWithInvitationAdapter(AppCompatActivity context, List<LocationWithInvitationsByCode> companyLocationsInvited, List<InvitationStatus> invitationAllStatusList, string projectId, string codeId)
        {
            myContext = context;
            this.companyLocationsInvited = companyLocationsInvited;
            this.invitationAllStatusList = invitationAllStatusList;

            this.codeId = codeId;
            this.projectId = projectId;
        }

        private void OnClick(int position)
        {
            // The null check prevents a NullReferenceException, which invoking an event with no
            // subscribers would throw.
            if (ItemClick != null)
            {
                ItemClick(this, position);
            }
        }

        private void OnSpinnerClick(PositionAndButtonArgs RowButton)
        {
            if (SpinnerClick != null)
            {
                SpinnerClick(this, RowButton);
            }
        }

        public override int ItemCount
        {
            get
            {
                // The list given to the constructor must not be null. The adapter keeps that list
                // object and never copies it.
                return companyLocationsInvited.Count;
            }
        }

        public LocationWithInvitationsByCode GetItem(int position)
        {
            return companyLocationsInvited[position];
        }


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Click callbacks are wired once per holder here, not on every bind, so recycling a
            // holder never stacks extra handlers.
            ItemViewHolder vh = new ItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.Item_CompanyLocationWithInvitation, parent, false), OnClick, OnSpinnerClick);            
            StylesManager.Instance.Set01_Subheadline(vh.Name);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as ItemViewHolder;
            // Example: companyName X and locationName Y show as "X (Y)".
            vh.Name.Text = companyLocationsInvited[position].companyName + " (" + companyLocationsInvited[position].locationName +")"  ;
            vh.button.Text = companyLocationsInvited[position].invitationStatus.name;
            // A new manager is created on each bind, so scrolling rebinds create one per visible
            // row, each tied to that row's invitation key and status.
            InvitationSpinnerManager invitationSpinnerManager = new InvitationSpinnerManager(myContext, companyLocationsInvited[position].invitationDetailKey, companyLocationsInvited[position].invitationStatus.InvitationStatusEnable, invitationAllStatusList, projectId, codeId);            

            //Call the invitationSpinnerManager, using the linear layout and the button of the itemviewholder and the key of the invitationStatus of the invitation that we are currently showing
            invitationSpinnerManager.SetBackgroundInvitationStatus(vh.linearLayoutButtonContainer,vh.button, companyLocationsInvited[position].invitationStatus.invitationStatusKey);

            
        }

        public override String GetTextToShowInBubble(int pos)
        {
            //We return always uppercase, cause we only send uppercase names from the service.
            return companyLocationsInvited[pos].companyName.ToUpper();
        }

        public class ItemViewHolder : RecyclerView.ViewHolder
        {
            public LinearLayout Row { get; private set; }
            public TextView Name { get; private set; }

            public Button button { get; private set; }

            public LinearLayout linearLayoutButtonContainer { get; private set; }



            /// <summary>
            /// Both handlers read Position when the click happens, so they report the holder's
            /// current position rather than the one it had when created.
            /// </summary>
            public ItemViewHolder(View itemView, Action<int> listener, Action<PositionAndButtonArgs> spinnerListener) : base(itemView)
            {
                Row = itemView.FindViewById<LinearLayout>(Resource.Id.linearLayoutContainer);
                Name = itemView.FindViewById<TextView>(Resource.Id.textViewTitle);

                button = itemView.FindViewById<Button>(Resource.Id.ButtonProjectDetailState);
                linearLayoutButtonContainer = itemView.FindViewById<LinearLayout>(Resource.Id.linearLayoiutSpinner);

                //When clicked, call OnClick with the position of the element we clicked
                Row.Click += (sender, e) => listener(Position);
                //When clicked, call OnSpinnerClick with the position of the element we clicked and the button that was clicked
                button.Click += (sender, args) => spinnerListener(new PositionAndButtonArgs(Position, button));

                StylesManager.Instance.Set01_Subheadline(button);
            }

        }


    }

    /// <summary>
    /// Plain carrier for SpinnerClick: the row position and the Button that was tapped.
    /// </summary>
    public class PositionAndButtonArgs
    {

        public int position;
        public Button button;

        public PositionAndButtonArgs(int position, Button button)
        {
            this.position = position;
            this.button = button;
        }
    }

   

}
