// Stand-in for the game's UI sound player: it is always there and plays nothing.
public class UISoundManager
{
    public static UISoundManager sm_instance = new UISoundManager();

    public void PlaySoundEvent(string eventID, float volume = 1f)
    {
    }
}
