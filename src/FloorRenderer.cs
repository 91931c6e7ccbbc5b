// Stand-in for the game's floor renderer, which draws a floor's tiles, walls and objects and the
// ghost of a prefab being placed. Nothing is drawn: it keeps what it is given. It is in src/
// because it holds a game type (Lopital.Prefab).
public class FloorRenderer
{
    public Lopital.Prefab Prefab { get; set; }
    public GLib.Vector2i m_prefabPosition;
}
