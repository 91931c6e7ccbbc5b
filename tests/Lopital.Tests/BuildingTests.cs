/*
 * Tests building mode by driving a started game through the host's text commands (clicks on named
 * UI objects, pointer moves and presses, frame steps) and then reading the hospital's state. A
 * bought object is placed on a free tile and charged. An occupied tile refuses it, keeps the
 * balance and shows a status message whose bar grows and then settles. An object picked up in
 * building mode is put down elsewhere at no cost, and filter buttons narrow the palette.
 */
using System.Linq;
using Lopital;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuildingTests
{
    /// <summary>
    /// Presses and releases the left button over the map tile, with the camera at its start.
    /// </summary>
    static void ClickTile(int x, int y)
    {
        // Tiles lie isometrically around the centre of the 1920 by 1080 screen, 32 pixels across
        // and 16 up per step; tile (20, 10) gives x = 960 + 10 × 32 = 1280 and y = 540 + 31 × 16 =
        // 1036.
        string pixel = (960 + (x - y) * 32) + " " + (540 + (x + y + 1) * 16);
        Program.Run("mouse " + pixel + " down");
        // The frame between press and release is the one in which the game sees the press as new;
        // Input stops reporting it as new when that frame ends.
        Program.Run("frames 1");
        Program.Run("mouse " + pixel + " up");
    }

    static void BuyBench()
    {
        Game.Start(3);
        Program.Run("click BuildingPanelController.m_panelItems.transform[0]");
        Assert.Equal("OBJ_BENCH", MapEditorController.sm_instance.m_currentObjectDatabaseID);
    }

    static TileObject ObjectAt(int x, int y)
    {
        return Hospital.Instance.GetCurrentFloor().m_tileObjects[x, y].m_centerObject;
    }

    [Fact]
    public void AnObjectBoughtIsPlacedOnTheFreeTileAndPaid()
    {
        BuyBench();
        ClickTile(20, 10);
        Assert.Equal("OBJ_BENCH", ObjectAt(20, 10).m_state.m_gameDBObject.m_databaseID);
        // The new game's balance of 100000 drops by the bench's price of 200.
        Assert.Equal(100000 - 200, Hospital.Instance.m_state.m_budget.m_currentBalance);
    }

    [Fact]
    public void AnOccupiedTileRefusesTheObjectAndTellsWhy()
    {
        BuyBench();
        ClickTile(17, 7);
        Assert.Equal("OBJ_CLEANING_CART", ObjectAt(17, 7).m_state.m_gameDBObject.m_databaseID);
        Assert.Equal(100000, Hospital.Instance.m_state.m_budget.m_currentBalance);
        Assert.Equal("Something already stands there.", BuildingPanelController.Instance.m_textStatusBar.GetComponent<Text>().text);
        // Five frames in, the status bar has grown past 1.1 times its size; twenty more frames
        // bring it back to exactly 1.
        Program.Run("frames 5");
        Assert.True(BuildingPanelController.Instance.m_textStatusBar.transform.localScale.x > 1.1f);
        Program.Run("frames 20");
        Assert.Equal(1f, BuildingPanelController.Instance.m_textStatusBar.transform.localScale.x);
    }

    [Fact]
    public void AnObjectPickedUpInBuildingModeIsPutDownElsewhere()
    {
        Game.Start(3);
        // With no bought object selected, the first click in building mode lifts what stands on
        // the tile and the second puts the same instance down, leaving the editor in no state and
        // the balance untouched.
        ViewModeController.Instance.SwitchMode(ViewModes.BUILDING);
        TileObject plant = ObjectAt(11, 7);
        ClickTile(11, 7);
        Assert.Null(ObjectAt(11, 7));
        ClickTile(21, 9);
        Assert.Same(plant, ObjectAt(21, 9));
        Assert.Equal(MapEditorState.None, MapEditorController.sm_instance.m_mapEditorState);
        Assert.Equal(100000, Hospital.Instance.m_state.m_budget.m_currentBalance);
    }

    [Fact]
    public void AnObjectFilterNarrowsThePaletteAlsoAfterAPrefabFilter()
    {
        Game.Start(3);
        System.Func<string, string[]> filter = tag =>
        {
            // A filter is applied by clicking its tag's button through the icon button, and then
            // the names of the active palette buttons are read in order.
            MonoBehaviour.sm_live.OfType<FilterButtonController>().First(f => f.m_filter == tag).GetComponent<IconButtonController>().OnPointerClick(null);
            return BuildingPanelController.Instance.m_panelItems.GetComponentsInChildren<BuildingModeButtonController>(false).Select(b => b.gameObject.name).ToArray();
        };
        Assert.Equal(new[] { "PREFAB_EMERGENCY_DOCTORS_OFFICE" }, filter("emergency"));
        // Decoration is applied after the emergency filter and must still leave only its own two
        // objects.
        Assert.Equal(new[] { "OBJ_VENDING_MACHINE", "OBJ_PLANT" }, filter("decoration"));
    }
}
