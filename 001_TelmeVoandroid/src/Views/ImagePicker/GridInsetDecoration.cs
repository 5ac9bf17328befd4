/*
 * Computes each cell's offsets from its adapter position and column, so that every column gives up
 * the same width while the gaps stay equal to spacing.
 */
using Android.Graphics;
using AndroidX.RecyclerView.Widget;

namespace TelmeVo.android.Views.ImagePicker;

/// <summary>
/// Even spacing between the cells of a grid of spanCount columns (and around it with includeEdge).
/// </summary>
public class GridInsetDecoration : RecyclerView.ItemDecoration
{
    private readonly int spanCount;
    private readonly int spacing;
    private readonly bool includeEdge;

    public GridInsetDecoration(int spanCount, int spacing, bool includeEdge)
    {
        this.spanCount = spanCount;
        this.spacing = spacing;
        this.includeEdge = includeEdge;
    }

    public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
    {
        var position = parent.GetChildAdapterPosition(view);
        var column = position % spanCount;
        if (includeEdge)
        {
            // For example, with spanCount 3 and spacing 30, columns get left and right offsets of
            // 30/10, 20/20 and 10/30. Both edges and every gap are then 30, and each cell gives up
            // 40.
            outRect.Left = spacing - column * spacing / spanCount;
            outRect.Right = (column + 1) * spacing / spanCount;
            if (position < spanCount)
                outRect.Top = spacing;
            outRect.Bottom = spacing;
        }
        else
        {
            // With the same numbers, the offsets are 0/20, 10/10 and 20/0. The edges are 0, the
            // gaps are 30, and each cell gives up 20.
            outRect.Left = column * spacing / spanCount;
            outRect.Right = spacing - (column + 1) * spacing / spanCount;
            // Only rows after the first get a top gap, so the grid starts flush with the top.
            if (position >= spanCount)
                outRect.Top = spacing;
        }
    }
}
