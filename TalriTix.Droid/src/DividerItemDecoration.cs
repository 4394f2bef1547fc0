using Android.Graphics.Drawables;
using Android.Support.V7.Widget;

namespace TalriTix.Droid
{
    /// <summary>
    /// Draws the given drawable as the divider between a list's rows.
    /// </summary>
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public Drawable Divider { get; private set; }

        /// <summary>
        /// Stores the drawable as given; a null value is not rejected here.
        /// </summary>
        public DividerItemDecoration(Drawable divider)
        {
            Divider = divider;
        }
    }
}
