using Ionic.Zip;
using Lopital;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public enum DialogType
{
    Save,
    Load,
    LoadDevScenario
}

/// <summary>
/// The game menu: saves the running game, loads a saved one, and opens the save/load panel for
/// either. A save is a zip of SaveInfo.xml (GameSaveMetadata) and Game.xml (GameSave).
/// </summary>
public class InGameMenuController : MonoBehaviour
{
    private const string SAVE_INFO_FILE = "SaveInfo.xml";
    private const string GAME_FILE = "Game.xml";

    public static InGameMenuController Instance;

    public Texture2D m_previewTexture;

    public DialogType m_activeDialogType;

    public GameObject m_activeDialogPanel;

    /// <summary>
    /// The save/load panel; each opening gets a copy of its own, so its listeners are added once.
    /// </summary>
    public GameObject m_saveLoadPanelPrefab;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The players' saves are in their data folder; the developers' scenarios come with the game.
    /// </summary>
    public static string GetDirectory(DialogType type)
    {
        if (type == DialogType.LoadDevScenario)
        {
            return Path.Combine(Application.streamingAssetsPath, SettingsManager.Instance.m_gameSettings.m_scenariosPath);
        }
        return Path.Combine(Application.persistentDataPath, SettingsManager.Instance.m_gameSettings.m_mapsPath);
    }

    /// <summary>
    /// In the save mode the confirm button saves under the typed name, in the load mode it loads
    /// the chosen save (a save that fails to load stays listed with the reason); in the title
    /// screen mode the panel starts the game itself.
    /// </summary>
    public void OpenSaveLoadPanel(SaveLoadPanelController.SaveLoadPanelMode mode)
    {
        CloseDialog();
        m_activeDialogType = mode == SaveLoadPanelController.SaveLoadPanelMode.SAVE ? DialogType.Save : DialogType.Load;
        m_activeDialogPanel = Instantiate(m_saveLoadPanelPrefab, transform);
        SaveLoadPanelController panel = m_activeDialogPanel.GetComponent<SaveLoadPanelController>();
        panel.Init(mode, GetDirectory(m_activeDialogType));
        InputField fileName = panel.m_limitedTextField.GetComponent<InputField>();
        if (mode == SaveLoadPanelController.SaveLoadPanelMode.SAVE)
        {
            panel.m_buttonConfirm.GetComponent<Button>().onClick.AddListener(delegate
            {
                if (!string.IsNullOrEmpty(fileName.text))
                {
                    SaveGame(fileName.text);
                    CloseDialog();
                }
            });
        }
        if (mode == SaveLoadPanelController.SaveLoadPanelMode.LOAD)
        {
            panel.m_buttonConfirm.GetComponent<Button>().onClick.AddListener(delegate
            {
                if (!string.IsNullOrEmpty(fileName.text) && panel.CheckSave(fileName.text))
                {
                    CloseDialog();
                }
            });
        }
        if (mode != SaveLoadPanelController.SaveLoadPanelMode.LOAD_TITLE_SCREEN)
        {
            panel.m_buttonClose.GetComponent<Button>().onClick.AddListener(CloseDialog);
        }
    }

    public void CloseDialog()
    {
        if (m_activeDialogPanel != null)
        {
            Destroy(m_activeDialogPanel);
        }
        m_activeDialogPanel = null;
    }

    /// <summary>
    /// Saves the running game into the saves folder; ".zip" is added to a name without it, and a
    /// save of the same name is replaced.
    /// </summary>
    public static void SaveGame(string fileName)
    {
        GameSaveMetadata metadata = new GameSaveMetadata();
        metadata.TimeDay = DayTime.Instance.GetDay();
        metadata.TimeHour = DayTime.Instance.GetDayTimeHours();
        metadata.BudgetBalance = Hospital.Instance.m_state.m_budget.m_currentBalance;
        metadata.InstalledAddons = Database.Instance.GetEntries<GameDBAddon>().Select(addon => addon.DatabaseID).ToList();
        metadata.HospitalConfiguration = Hospital.Instance.m_state.m_hospitalConfiguration;
        string directory = GetDirectory(DialogType.Save);
        Directory.CreateDirectory(directory);
        using (ZipFile zipFile = new ZipFile())
        {
            zipFile.AddEntry(SAVE_INFO_FILE, ToXml(metadata));
            zipFile.AddEntry(GAME_FILE, ToXml(GameSave.Create()));
            zipFile.Save(Path.Combine(directory, fileName.EndsWith(".zip") ? fileName : fileName + ".zip"));
        }
    }

    private static byte[] ToXml(object data)
    {
        MemoryStream stream = new MemoryStream();
        new XmlSerializer(data.GetType()).Serialize(stream, data);
        return stream.ToArray();
    }

    /// <summary>
    /// Replaces the running game with the saved one. A file that is not a save, or whose game
    /// cannot be read or rebuilt, throws, and the game is left as it was when the file cannot be
    /// read.
    /// </summary>
    public static void LoadSavedGame(string fileName, DialogType type)
    {
        GameSave gameSave;
        using (ZipFile zipFile = ZipFile.Read(Path.Combine(GetDirectory(type), fileName)))
        {
            ZipEntry entry = zipFile[GAME_FILE];
            if (entry == null)
            {
                throw new InvalidDataException(fileName + " holds no " + GAME_FILE);
            }
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(entry.OpenReader(), settings))
            {
                gameSave = (GameSave)new XmlSerializer(typeof(GameSave)).Deserialize(reader);
            }
        }
        gameSave.Load();
    }
}
