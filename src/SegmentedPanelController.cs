using UnityEngine;

/// <summary>
/// Shares a panel's rows among the segments under it: each gets one row, and the rows left go one
/// at a time, in order, to the segments whose items do not fit yet.
/// </summary>
public class SegmentedPanelController : MonoBehaviour
{
    private int m_segmentCount;

    /// <summary>
    /// Nothing to prepare: the segments are looked up when laid out, as they may come later.
    /// </summary>
    public void Init()
    {
    }

    /// <summary>
    /// The number of rows the panel holds.
    /// </summary>
    public void SetSegmentCount(int segmentCount)
    {
        m_segmentCount = segmentCount;
    }

    public void UpdateSegments()
    {
        SegmentController[] segments = gameObject.GetComponentsInChildren<SegmentController>(true);
        int[] rows = new int[segments.Length];
        int free = m_segmentCount - segments.Length;
        for (bool given = true; given && free > 0; )
        {
            given = false;
            for (int i = 0; i < segments.Length && free > 0; i++)
            {
                if (rows[i] + 1 < segments[i].RowsNeeded)
                {
                    rows[i]++;
                    free--;
                    given = true;
                }
            }
        }
        for (int i = 0; i < segments.Length; i++)
        {
            segments[i].SetRows(rows[i] + 1);
        }
    }
}
