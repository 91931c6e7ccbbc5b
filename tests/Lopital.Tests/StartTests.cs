/*
 * Checks start-up services: string lookup with its fallbacks, the loading tip and loading text,
 * and view settings read back from PlayerPrefs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void StringTableFallsBackToEnglishThenToMarker()
    {
        Game.Start();
        StringTable table = StringTable.GetInstance();
        Assert.Equal("Loading", table.GetLocalizedText("LOADING_V2"));
        // German falls back to the English text for this key, while an unknown key gives the
        // marker followed by the key.
        table.SwitchLanguage("de");
        Assert.Equal("Loading", table.GetLocalizedText("LOADING_V2"));
        Assert.Equal("!LOC! NO_SUCH_KEY", table.GetLocalizedText("NO_SUCH_KEY"));
        // The test language gives the marker even for a key that English has.
        table.SwitchLanguage("test");
        Assert.Equal("!LOC! LOADING_V2", table.GetLocalizedText("LOADING_V2"));
        // English is switched back on at the end so the language does not carry over.
        table.SwitchLanguage("en");
    }

    [Fact]
    public void LoadingScreenShowsATipFromTheDatabase()
    {
        Game.Start(3);
        Assert.True(StreamingAssetManager.GetInstance().IsReady());
        string tip = LoadingTipController.Instance.m_loadingTipText.GetComponent<Text>().text;
        Assert.Contains(Database.Instance.GetEntries<GameDBLoadingTip>(), t => StringTable.GetInstance().GetLocalizedText(t) == tip);
        Assert.StartsWith("Loading", LoadingTipController.Instance.m_loadingText.GetComponent<Text>().text);
    }

    [Fact]
    public void ViewSettingsAreRestoredFromPlayerPrefsAfterARestart()
    {
        Game.Start();
        PlayerPrefs.SetInt("OPTIONS_SHOW_BLOOD", 0);
        PlayerPrefs.SetFloat("OPTIONS_UI_SCALE", 0.75f);
        PlayerPrefs.Save();
        PlayerPrefs.Reload();
        ViewSettings settings = new ViewSettings();
        settings.Load();
        Assert.False(settings.m_showBlood.m_value);
        Assert.Equal(0.75f, settings.m_UIScale.m_value);
        // Show schedule was never written, so it reads as its default of true.
        Assert.True(settings.m_showSchedule.m_value);
    }
}
