using GLib;
using Lopital;
using System;
using UnityEngine;

/// <summary>
/// Converts between the screen, the map as seen from the hospital's rotation (screen tiles) and
/// the map as stored (map tiles, which index the floor's arrays). Seen from NE the two maps are
/// the same; each other side turns the view a quarter further. A tile is TILE_WIDTH pixels wide
/// and TILE_HEIGHT high on screen; its x axis runs to the upper right, its y axis to the upper left.
/// </summary>
public static class IsometricCameraUtils
{
    public const float TILE_WIDTH = 64f;
    public const float TILE_HEIGHT = 32f;

    /// <summary>
    /// The screen tile under a point of the screen (in pixels from the bottom left corner).
    /// </summary>
    public static Vector2i GetScreenTile(Vector2 screenPosition)
    {
        Vector2 camera = CameraController.sm_instance.m_position;
        float right = (screenPosition.x - Screen.width / 2f) / (TILE_WIDTH / 2f);
        float up = (screenPosition.y - Screen.height / 2f) / (TILE_HEIGHT / 2f);
        return new Vector2i((int)Math.Floor(camera.x + (up + right) / 2f), (int)Math.Floor(camera.y + (up - right) / 2f));
    }

    /// <summary>
    /// Screen tile to map tile.
    /// </summary>
    public static Vector2i GetRotatedPosition(int x, int y)
    {
        Floor floor = Hospital.Instance.GetCurrentFloor();
        switch (Hospital.Instance.m_state.m_rotation)
        {
            case Direction.SE:
                return new Vector2i(floor.GetWidth() - 1 - y, x);
            case Direction.SW:
                return new Vector2i(floor.GetWidth() - 1 - x, floor.GetHeight() - 1 - y);
            case Direction.NW:
                return new Vector2i(y, floor.GetHeight() - 1 - x);
            default:
                return new Vector2i(x, y);
        }
    }

    /// <summary>
    /// Map tile to screen tile.
    /// </summary>
    public static Vector2i GetRotatedPositionInverse(int x, int y)
    {
        Floor floor = Hospital.Instance.GetCurrentFloor();
        switch (Hospital.Instance.m_state.m_rotation)
        {
            case Direction.SE:
                return new Vector2i(y, floor.GetWidth() - 1 - x);
            case Direction.SW:
                return new Vector2i(floor.GetWidth() - 1 - x, floor.GetHeight() - 1 - y);
            case Direction.NW:
                return new Vector2i(floor.GetHeight() - 1 - y, x);
            default:
                return new Vector2i(x, y);
        }
    }

    /// <summary>
    /// A facing on the map to the facing seen on screen.
    /// </summary>
    public static Direction GetRotatedDirection(Direction direction)
    {
        return (Direction)(((int)direction - (int)Hospital.Instance.m_state.m_rotation + 4) % 4);
    }

    /// <summary>
    /// A facing seen on screen to the facing on the map.
    /// </summary>
    public static Direction GetRotatedDirectionInverse(Direction direction)
    {
        return (Direction)(((int)direction + (int)Hospital.Instance.m_state.m_rotation) % 4);
    }
}
