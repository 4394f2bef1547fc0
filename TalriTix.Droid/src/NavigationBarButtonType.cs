/*
 * Lists the two kinds of button a navigation bar can show: a back button or a cancel button.
 */
using Android.Support.V7.Widget;
using TalriTix.Core;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using TalriTix.Droid.Helpers;
using TalriTix.Core.CommonClasses;
using TalriTix.Droid.Activities.Interaction.Bids.Invitaion;

namespace TalriTix.Droid
{
	public enum NavigationBarButtonType
	{
		BACK, CANCEL
	}


}
