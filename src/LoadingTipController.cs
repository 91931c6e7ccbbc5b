/*
 * Drives the loading-screen overlay through one static instance: ChooseLoadingTip,
 * DirectLoadingScreen and BackToMenu show parts of it, UpdateLoadingText animates the trailing
 * dots, and LoadingFinished hides it all. Update accumulates frame time in m_elapsedTime, which
 * UpdateLoadingText reads and resets to pace the dots. A tip is drawn at random from the database
 * and its texture loaded from Resources, and LoadingFinished unloads that texture. While the
 * database is not loaded, only the plain background shows and the loading text stays empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LoadingTipController : MonoBehaviour
{
	private static LoadingTipController sm_instance;
    public static LoadingTipController Instance
    {
        get { return sm_instance; }
    }

    /// <summary>
    /// A newer instance replaces the stored one, destroying the earlier component immediately, so
    /// Instance returns the most recent Awake.
    /// </summary>
    void Awake()
    {
        if (sm_instance != null)
        {
            DestroyImmediate(sm_instance);
        }
        sm_instance = this;
    }
	
	public GameObject m_loadingTipEscBackGround;
	public GameObject m_loadingTipBackGround;
	public GameObject m_loadingTipLogo;
	public GameObject m_loadingTip;
	public GameObject m_loadingTipText;
    public GameObject m_loadingText;
	private GameDBLoadingTip m_randomLoadingTip;
	private Texture m_randomLoadingTipTexture;

    private float m_elapsedTime;
    private int dotNumber = 0;
    /// <summary>
    /// Current dot suffix shown after the loading text; each of the three variants below blanks a
    /// different dot and keeps the leading space.
    /// </summary>
    private string allDots = " . . .";
    private string firstDot = "   . .";
    private string secondDot =" .   .";
    private string thirdDot =" . .  ";
    
    public void Update()
    {
        m_elapsedTime += Time.deltaTime;
    }

	public void ChooseLoadingTip()
	{
		if(Database.Instance.Loaded)
		{
			//Database is ready
			m_loadingTipLogo.SetActive(true);
			m_loadingTipBackGround.SetActive(true);
			m_loadingTip.SetActive(true);
			m_loadingTipText.SetActive(true);
            m_loadingText.SetActive(true);
            m_loadingText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("LOADING_V2") + " . . .";

            UpdateBackgroundSize();	
			
			// Copies the entries into a list so that a random one can be picked by index.
			List<GameDBLoadingTip> listOfLoadingTips = new List<GameDBLoadingTip>();
			foreach (GameDBLoadingTip gameDBLoadingTip in Database.Instance.GetEntries<GameDBLoadingTip>())
			{
				listOfLoadingTips.Add(gameDBLoadingTip);
			}
			
			// The integer Random.Range excludes its maximum, so with 5 tips the index runs from 0
			// to 4.
			m_randomLoadingTip = listOfLoadingTips[UnityEngine.Random.Range(0, listOfLoadingTips.Count)];
			// The localized tip text is keyed by the tip's DatabaseID string.
			m_loadingTipText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText(m_randomLoadingTip.DatabaseID.ToString());
			m_randomLoadingTipTexture = Resources.Load(m_randomLoadingTip.TexturePath, typeof(Texture)) as Texture;

            m_loadingTip.GetComponent<RawImage>().texture = m_randomLoadingTipTexture;
		}
		else
		{
			m_loadingTipEscBackGround.SetActive(true);
        }
    }
    
	public void DirectLoadingScreen()
	{
        if (!m_loadingTipEscBackGround.activeSelf)
        {
            m_loadingTipEscBackGround.SetActive(true);
        }
        UpdateBackgroundSize();
        m_loadingText.SetActive(true);
        if (Database.Instance.Loaded)
        {
        	m_loadingText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("LOADING_V2") + " . . .";
        }
        else
        {
        	m_loadingText.GetComponent<Text>().text = string.Empty;
        }
    }

	public void UpdateLoadingText()
	{
        m_loadingText.SetActive(true);
        // Advances the dot pattern at most once per call, after more than a second has built up;
        // resetting to zero drops the excess, so 1.4 s of frames gives one step and no carried 0.4
        // s.
        if(m_elapsedTime > 1.0f)
        {
            m_elapsedTime = 0.0f;

            // Cycles 0 to 1 to 2 to 3 and back to 0, showing firstDot, secondDot, thirdDot, then
            // all three dots again.
            if(dotNumber == 0)
            {
               dotNumber++;
               allDots = firstDot;
            }

            else if(dotNumber == 1)
            {
                dotNumber++;
                allDots = secondDot;
            }

            else if(dotNumber == 2)
            {
                dotNumber++;
                allDots = thirdDot;
            }

            else if(dotNumber == 3)
            {
                dotNumber = 0;
                allDots = " . . .";
            }
        }

        if(Database.Instance.Loaded)
        {
            m_loadingText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("LOADING_V2") + allDots;
        }
        else
        {
            m_loadingText.GetComponent<Text>().text = string.Empty;
        }
	}
	
	public void LoadingFinished()
	{
		m_loadingTipLogo.SetActive(false);
		m_loadingTipEscBackGround.SetActive(false);
		m_loadingTipBackGround.SetActive(false);
		m_loadingTip.SetActive(false);
		m_loadingTipText.SetActive(false);
        m_loadingText.SetActive(false);

		// Only a texture loaded by ChooseLoadingTip is unloaded; the field still holds the
		// reference afterwards.
		if(m_randomLoadingTipTexture != null)
		{
			Resources.UnloadAsset(m_randomLoadingTipTexture);
		}
	}
	
	public void BackToMenu()
	{
		m_loadingTipEscBackGround.SetActive(true);
        m_loadingText.SetActive(true);
        m_loadingText.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("LOADING_V2") + " . . .";
        UpdateBackgroundSize();
	}
	
	private void UpdateBackgroundSize()
	{
        // Sizes both backgrounds to a 16:9 box covering the screen: 1280x1024 (ratio 1.25) gets
        // 1820x1024, while 2560x1080 gets 2560x1440, so one side fits the screen and the other
        // overflows.
        float height = Screen.height;
        float width = Screen.width;

        // The inverse UI scale is applied so the screen-pixel sizes set below are not enlarged by
        // it.
        m_loadingTipBackGround.GetComponent<RectTransform>().localScale = Vector3.one/UIManager.GetUIScale();
        m_loadingTipEscBackGround.GetComponent<RectTransform>().localScale = Vector3.one / UIManager.GetUIScale();
        if (width / height < 16.0f / 9.0f)
        {
            //if less than 16:9, scale height
            m_loadingTipBackGround.GetComponent<RectTransform>().sizeDelta = new Vector2(height * 16.0f / 9.0f, height);
            m_loadingTipEscBackGround.GetComponent<RectTransform>().sizeDelta = new Vector2(height * 16.0f / 9.0f, height);
        }
        else
        {
            //scale width
            m_loadingTipBackGround.GetComponent<RectTransform>().sizeDelta = new Vector2(width, width * 9.0f / 16.0f);
            m_loadingTipEscBackGround.GetComponent<RectTransform>().sizeDelta = new Vector2(width, width * 9.0f / 16.0f);
        }
    }
}
