/*
 * Drives UI controllers through script commands and checks three pieces. A paged table maps a
 * clicked row back to its data row. A segment pages through its share of a segmented panel. A
 * tooltip appears only after a hover delay. The nested Listener records the last reported row so
 * the table test can read it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UITests
{
    class Listener : TableSelectionListener
    {
        /// <summary>
        /// Starts at -1 so a missing callback shows up in the assert.
        /// </summary>
        public int m_selected = -1;

        public void OnRowSelected(int index)
        {
            m_selected = index;
        }
    }

    [Fact]
    public void TableRowClickReportsTheDataRowOfTheShownPage()
    {
        Game.Start();
        TableController table = new GameObject("table").AddComponent<TableController>();
        table.Init(3, new[] { "TABLE_DEP_DEPARTMENT", "TABLE_DEP_BEDS" }, new[] { 120, 64 }, new[] { TableItemType.TEXT, TableItemType.ICON_LIST }, 3);
        Listener listener = new Listener();
        table.SetTableSelectionListener(listener);
        // Seven data rows at three per page: two next-page clicks reach the third page, which
        // shows data row 6 in row 0 and leaves row 1 inactive.
        table.DataCount = 7;
        Program.Run("click TableController.m_nextPageButton");
        Program.Run("click TableController.m_nextPageButton");
        Assert.Equal(0, table.GetRowIndexForDataRow(6));
        // A data row not on the shown page maps to -1.
        Assert.Equal(-1, table.GetRowIndexForDataRow(5));
        Assert.False(table.m_rows[1].activeSelf);
        // Clicking visible row 0 reports data row 6, not 0.
        Program.Run("click TableController.m_rows[0]");
        Assert.Equal(6, listener.m_selected);
    }

    [Fact]
    public void SegmentPagesThroughItsShareOfThePanelRows()
    {
        Game.Start();
        GameObject panel = new GameObject("panel");
        SegmentController segment = UIFactory.CreateChild(panel, "segment").AddComponent<SegmentController>();
        UIFactory.CreateChild(panel, "other").AddComponent<SegmentController>().SetLayout(1, 2);
        SegmentedPanelController panelController = panel.AddComponent<SegmentedPanelController>();
        panelController.SetSegmentCount(3);
        segment.SetLayout(9, 2);
        panelController.UpdateSegments();
        segment.NextPage();
        Assert.True(segment.m_dirty);
        Assert.False(segment.IsInRange(3));
        Assert.True(segment.IsInRange(7));
        segment.SetItem(5, 12, SegmentItemInteractivity.INTERACTIVE, "X-ray", true);
        Assert.Equal("X-ray", segment.GetItemComponent<Text>(5).text);
        // The icon in image slot 1 is named after the value 12 passed to SetItem.
        Assert.Equal("12", segment.GetItemImageComponent(5, 1).sprite.name);
    }

    [Fact]
    public void TooltipShowsOnlyAfterTheHoverDelayAndWhileHovered()
    {
        Game.Start();
        GameObject button = new GameObject("button");
        button.AddComponent<HoverTooltipDelay>();
        IconButtonController iconButton = button.AddComponent<IconButtonController>();
        iconButton.m_toolTipTextLocalizationID = "LOADING_V2";
        // The hover command addresses the button by its index among the live icon buttons.
        Program.Run("hover IconButtonController[" + MonoBehaviour.sm_live.OfType<IconButtonController>().ToList().IndexOf(iconButton) + "]");
        Program.Run("frames 10");
        // Ten frames are short of the hover delay; twenty are past it.
        Assert.Empty(ShownTooltips());
        Program.Run("frames 10");
        Assert.Equal(new[] { "Loading" }, ShownTooltips());
        // A hover with no target ends the hover, and the tooltip is gone within two frames.
        Program.Run("hover");
        Program.Run("frames 2");
        Assert.Empty(ShownTooltips());
    }

    /// <summary>
    /// Reads only active children of the tooltip manager, so hidden tooltips are not counted.
    /// </summary>
    static string[] ShownTooltips()
    {
        return TooltipManager.Instance.gameObject.GetComponentsInChildren<Text>(false).Select(t => t.text).ToArray();
    }
}
