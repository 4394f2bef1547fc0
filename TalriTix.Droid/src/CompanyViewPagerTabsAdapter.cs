/*
 * Supplies the tabs of the location detail ViewPager. Their number and order depend on
 * Core.User.Instance.CanViewCompanyLocation(): with it there are four tabs (info, contacts, codes,
 * certifications), and without it there are three (info, codes, certifications). Count, GetItem
 * and GetFragment each check the permission again on every call.
 */
using Android.Support.V4.App;
using System;

namespace TalriTix.Droid
{
	public class CompanyViewPagerTabsAdapter : FragmentPagerAdapter
	{
		/// <summary>
		/// Written on every Count read, so it holds the last count returned.
		/// </summary>
		public int TabsAmount;
		public static FragmentManager myFragmentManager;
		private LocationDetailActivity locationDetailActivity;

		public CompanyViewPagerTabsAdapter(LocationDetailActivity locationDetailActivity, FragmentManager fm) : base(fm)
		{
			myFragmentManager = fm;
			this.locationDetailActivity = locationDetailActivity;
		}

		public override int Count
		{
            get
            {
				// Without the permission Count is 3, so the contacts tab is left out and the codes
				// and certifications tabs move one position to the left.
				if (Core.User.Instance.CanViewCompanyLocation()) {
					TabsAmount = 4;
					return TabsAmount;
				} else {
					TabsAmount = 3;
					return TabsAmount;
				}
			}
		}

		public override Android.Support.V4.App.Fragment GetItem(int position)
		{
            if (Core.User.Instance.CanViewCompanyLocation()) {
				switch (position) {

					case 0: //Location Info Fragment tab
						return locationDetailActivity.GetNewInstanceOfLocationInfoFragment();

					case 1:  //Location Contact Fragment tab
						return locationDetailActivity.GetNewInstanceOfContactDetailFragment();

					case 2:  //Location Codes Fragment tab
						return locationDetailActivity.GetNewInstanceOfLocationCodesListFragment();

					case 3: // Certification Fragment tab
						return locationDetailActivity.GetNewInstanceOfCertificationsFragment();

					default:
						return null;
				}

            }
            else {
				switch (position) {

					case 0: //Location Info Fragment tab
						return locationDetailActivity.GetNewInstanceOfLocationInfoFragment();

					case 1:  //Location Codes Fragment tab
						return locationDetailActivity.GetNewInstanceOfLocationCodesListFragment();

					case 2: // Certification Fragment tab
						return locationDetailActivity.GetNewInstanceOfCertificationsFragment();

					// This position is beyond Count when the permission is missing; it returns the
					// same certifications page as position 2.
					case 3:
						return locationDetailActivity.GetNewInstanceOfCertificationsFragment();

					default:
						return null;
				}
			}


		}

		/// <summary>
		/// Reports the fragment type expected at a position, in the same permission-based order as
		/// GetItem. It returns null outside the tab range, for example at position 3 without the
		/// permission.
		/// </summary>
		public System.Type GetFragment(int position)
		{
            if (Core.User.Instance.CanViewCompanyLocation()) {
				switch (position) {

					case 0:
                        return typeof(LocationInfoFragment);

					case 1:
						return typeof(LocationContactsListFragment);

					case 2:
						return typeof(CompanyLocationCodesListFragment);

					case 3:
						return typeof(LocationCertificationsListFragment);

					default:
						return null;
				}
			} else {
				switch (position) {

					case 0:
						return typeof(LocationInfoFragment);

					case 1:
						return typeof(CompanyLocationCodesListFragment);

					case 2:
						return typeof(LocationCertificationsListFragment);

				}
				return null;

			}
		}
	}
}
