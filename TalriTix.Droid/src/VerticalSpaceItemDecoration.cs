using Android.Support.V7.Widget;

namespace TalriTix.Helpers
{
    /// <summary>
    /// Keeps the given space below each row of a list.
    /// </summary>
    public class VerticalSpaceItemDecoration : RecyclerView.ItemDecoration
    {
        /// <summary>
        /// Set only through the constructor; make a new decoration to change the space.
        /// </summary>
        public int VerticalSpace { get; private set; }

        public VerticalSpaceItemDecoration(int verticalSpace)
        {
            VerticalSpace = verticalSpace;
        }
    }
}
