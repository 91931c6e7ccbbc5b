using System.IO;
using GLib.XML;
using UnityEngine;

/// <summary>
/// Loads the game's data from the StreamingAssets folder at start-up (the database and its string
/// tables) and keeps the loading screen up while the game is being prepared.
/// </summary>
public class StreamingAssetManager : MonoBehaviour
{
    private static StreamingAssetManager sm_instance;

    public bool m_loadRequested;

    public GameObject m_segmentItemSmallIconTextTextPrefab;
    public GameObject m_segmentItemControlledPatientPortraitPrefab;

    private bool m_ready;

    public static StreamingAssetManager GetInstance()
    {
        return sm_instance;
    }

    /// <summary>
    /// It stays when the game scene is loaded, which then reads m_loadRequested.
    /// </summary>
    void Awake()
    {
        sm_instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        SettingsManager settings = SettingsManager.Instance;
        if (LoadingTipController.Instance != null)
        {
            LoadingTipController.Instance.DirectLoadingScreen();
        }
        Database.Instance.Load(Path.Combine(Application.streamingAssetsPath, "Database"));
        StringTable.GetInstance().LoadLanguages();
        StringTable.GetInstance().SwitchLanguage("en");
        m_ready = true;
        if (LoadingTipController.Instance != null)
        {
            LoadingTipController.Instance.ChooseLoadingTip();
        }
    }

    void Update()
    {
        LoadingTipController loadingScreen = LoadingTipController.Instance;
        if (loadingScreen != null && loadingScreen.m_loadingTip.activeSelf)
        {
            loadingScreen.UpdateLoadingText();
        }
    }

    /// <summary>
    /// The animated models and their textures belong to the renderer stand-in: a model draws
    /// nothing and a texture is blank.
    /// </summary>
    public AnimModel GetAnimModel(string fileName)
    {
        return new AnimModel();
    }

    public Texture GetAnimatedModelTexture(string path)
    {
        return new Texture { name = path };
    }

    public bool IsReady()
    {
        return m_ready;
    }
}
