using Android.Support.V7.Widget;

namespace TalriTix.Droid
{
    /// <summary>
    /// A list that a FastScroller runs along: it tells the text of the bubble shown beside a row.
    /// </summary>
    public abstract class BaseRecyclerAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// position is an adapter position, from zero to the item count minus one.
        /// </summary>
        public abstract string GetTextToShowInBubble(int position);
    }
}
