/*
 * Drives a save/load file browser panel. Init wires the buttons for the chosen mode and fills the
 * child FileList from a directory. In load modes it also selects the first file. Selecting a .zip
 * extracts its preview image and SaveInfo.xml. The panel then shows time, balance, addons and
 * sandbox settings and deletes the extracted files. When a save lists addons missing from the
 * database, m_testSave makes the title-screen confirm trial-load the save through CheckSave before
 * loading the main scene.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Ionic.Zip;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SaveLoadPanelController : MonoBehaviour
{
	/// <summary>
	/// SAVE shows an editable name field; both load modes hide it and wire up deleting.
	/// </summary>
	public enum SaveLoadPanelMode
	{
		SAVE = 0,
		LOAD_TITLE_SCREEN = 1,
		LOAD = 2
	}

	public GameObject m_textHeading;

	public GameObject m_buttonConfirm;

	public GameObject m_buttonClose;

	public GameObject m_buttonDelete;

	public GameObject m_limitedTextField;

	public GameObject m_textTitle;

	public GameObject m_panelDelete;

	public GameObject m_panelDeleteButtonConfirm;

	public GameObject m_panelDeleteButtonCancel;

	public GameObject m_panelDeleteText;

	public GameObject m_saveInfoPanel;

	public GameObject m_saveInfoTextTime;

	public GameObject m_saveInfoTextBudget;

	public GameObject m_saveInfoLabelAddons;

	public GameObject m_saveInfoTextAddons;

	public GameObject m_saveInfoTextOldVersion;

	public GameObject m_saveInfoSandboxOptions;

	public GameObject m_saveInfoDeathAllowed;

	public GameObject m_saveInfoFreeBuilding;

	public GameObject m_saveInfoUnlockAll;

	public GameObject m_rawImagePreview;

	public GameObject m_buttonSortName;

	public GameObject m_buttonSortTime;

	private Texture2D m_texturePreview;

	public SaveLoadPanelMode m_saveLoadPanelMode;

	public string m_directory;

	/// <summary>
	/// True while the selected save lists an addon missing from the database; StartLoadTitleScreen
	/// then requires CheckSave to succeed first.
	/// </summary>
	public bool m_testSave;

	public void Init(SaveLoadPanelMode mode, string path)
	{
		// The sort buttons refill the list only when the sorting actually changes, then select the
		// first entry again.
		m_buttonSortName.GetComponentInChildren<Button>().onClick.AddListener(delegate
		{
			if (GetComponentInChildren<FileList>().m_sorting != FileList.Sorting.NAME_ASCENDING)
			{
				GetComponentInChildren<FileList>().m_sorting = FileList.Sorting.NAME_ASCENDING;
				GetComponentInChildren<FileList>().FillFileList(path, false);
				GetComponentInChildren<FileList>().OnButtonAction(0);
			}
		});
		m_buttonSortTime.GetComponentInChildren<Button>().onClick.AddListener(delegate
		{
			if (GetComponentInChildren<FileList>().m_sorting != FileList.Sorting.TIME_DESCENDING)
			{
				GetComponentInChildren<FileList>().m_sorting = FileList.Sorting.TIME_DESCENDING;
				GetComponentInChildren<FileList>().FillFileList(path, false);
				GetComponentInChildren<FileList>().OnButtonAction(0);
			}
		});
		m_saveLoadPanelMode = mode;
		m_directory = path;
		m_limitedTextField.GetComponent<InputField>().text = string.Empty;
		// The name field can be edited only in SAVE mode; Delete and StartLoadTitleScreen read the
		// filename from it in load modes too.
		m_limitedTextField.SetActive(mode == SaveLoadPanelMode.SAVE);
		m_limitedTextField.GetComponent<InputField>().enabled = mode == SaveLoadPanelMode.SAVE;
		m_limitedTextField.GetComponent<InputField>().readOnly = mode != SaveLoadPanelMode.SAVE;
		GetComponentInChildren<FileList>().FillFileList(path, false);
		if (mode == SaveLoadPanelMode.LOAD_TITLE_SCREEN)
		{
			GetComponentInChildren<FileList>().SetFileListDelegate(StartLoadTitleScreen);
			m_buttonConfirm.GetComponent<Button>().onClick.RemoveAllListeners();
			m_buttonConfirm.GetComponent<Button>().onClick.AddListener(StartLoadTitleScreen);
		}
		if (m_saveLoadPanelMode == SaveLoadPanelMode.LOAD_TITLE_SCREEN)
		{
			m_buttonClose.GetComponent<Button>().onClick.AddListener(delegate
			{
				UISoundManager.sm_instance.PlaySoundEvent("SFX_MEDICAL_BEEP", 1f);
				base.gameObject.SetActive(false);
			});
			GetComponentInChildren<FileList>().SetFileListDelegate(StartLoadTitleScreen);
			m_buttonConfirm.GetComponent<Button>().onClick.RemoveAllListeners();
			m_buttonConfirm.GetComponent<Button>().onClick.AddListener(StartLoadTitleScreen);
		}
		// In both load modes, the delete button opens a confirmation panel that names the field's
		// current file, and confirming passes that name to Delete.
		if (m_saveLoadPanelMode == SaveLoadPanelMode.LOAD || m_saveLoadPanelMode == SaveLoadPanelMode.LOAD_TITLE_SCREEN)
		{
			m_buttonConfirm.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("LOAD_MAIN_MENU");
			m_textHeading.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("LOAD_MAIN_MENU");
			GetComponent<SaveLoadPanelController>().m_limitedTextField.SetActive(false);
			m_buttonDelete.GetComponent<Button>().onClick.AddListener(delegate
			{
				m_panelDeleteText.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("DELETE") + " " + m_limitedTextField.GetComponent<InputField>().text + "?";
				m_panelDelete.SetActive(true);
			});
			m_panelDeleteButtonCancel.GetComponent<Button>().onClick.AddListener(delegate
			{
				m_panelDelete.SetActive(false);
			});
			m_panelDeleteButtonConfirm.GetComponent<Button>().onClick.AddListener(delegate
			{
				Delete(m_limitedTextField.GetComponent<InputField>().text);
				m_panelDelete.SetActive(false);
			});
			m_panelDeleteButtonCancel.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("CANCEL");
			m_panelDeleteButtonConfirm.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("DELETE");
		}
		GetComponentInChildren<FileList>().SetFileSelectedDelegate(OnFileSelected);
		UIManager.UpdateFont(m_buttonConfirm);
		UIManager.UpdateFont(m_textHeading);
		// In load modes the first file is selected if the list has any, which shows its info. With
		// an empty list, and always in SAVE mode, the info is hidden.
		if (m_saveLoadPanelMode != SaveLoadPanelMode.SAVE)
		{
			if (GetComponentInChildren<FileList>().m_buttons.Count > 0)
			{
				GetComponentInChildren<FileList>().OnButtonAction(0);
			}
			else
			{
				HideInfo();
			}
		}
		else
		{
			m_buttonConfirm.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("MAP_EDITOR_SAVE");
			HideInfo();
		}
	}

	/// <summary>
	/// Selections that are not .zip files are ignored and leave the panel unchanged.
	/// </summary>
	private void OnFileSelected(string filename)
	{
		if (!filename.EndsWith(".zip"))
		{
			return;
		}
		string zipPath = Path.Combine(m_directory, filename);
		bool previewExtracted = false;
		bool saveInfoExtracted = false;
		using (ZipFile zipFile = ZipFile.Read(zipPath))
		{
			// Entries that would resolve outside m_directory are skipped. Entries whose names
			// contain ".png" or "SaveInfo.xml" are extracted into m_directory, overwriting
			// existing files.
			foreach (ZipEntry entry in zipFile)
			{
				if (!IsInsideDirectory(m_directory, entry.FileName))
				{
					continue;
				}
				if (entry.FileName.Contains(".png"))
				{
					entry.Extract(m_directory, ExtractExistingFileAction.OverwriteSilently);
					previewExtracted = true;
				}
				if (entry.FileName.Contains("SaveInfo.xml"))
				{
					entry.Extract(m_directory, ExtractExistingFileAction.OverwriteSilently);
					saveInfoExtracted = true;
				}
			}
			// The preview is looked up only as preview.png directly inside m_directory; a png
			// entry with another name or folder is extracted but not shown.
			string extractedPath = Path.Combine(m_directory, "preview.png");
			if (previewExtracted && File.Exists(extractedPath))
			{
				if (m_texturePreview != null)
				{
					UnityEngine.Object.DestroyImmediate(m_texturePreview);
				}
				WWW previewRequest = new WWW("file://" + extractedPath);
				while (!previewRequest.isDone)
				{
				}
				Texture2D previewTexture = new Texture2D(16, 16, TextureFormat.ARGB32, true);
				previewRequest.LoadImageIntoTexture(previewTexture);
				previewTexture.filterMode = FilterMode.Trilinear;
				previewTexture.wrapMode = TextureWrapMode.Clamp;
				m_texturePreview = previewTexture;
				m_rawImagePreview.GetComponent<RawImage>().texture = m_texturePreview;
				UpdatePreviewSize(m_texturePreview);
				m_rawImagePreview.SetActive(true);
				// Each extracted file is deleted once read.
				File.Delete(extractedPath);
			}
			else
			{
				m_rawImagePreview.SetActive(false);
			}
			extractedPath = Path.Combine(m_directory, "SaveInfo.xml");
			if (saveInfoExtracted && File.Exists(extractedPath))
			{
				GameSaveMetadata gameSaveMetadata = LoadMetadata(extractedPath);
				m_saveInfoPanel.SetActive(true);
				m_saveInfoTextOldVersion.SetActive(false);
				// Time is shown as the day number, then HH:MM of the stored hour.
				m_saveInfoTextTime.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("SAVE_INFO_TIME") + gameSaveMetadata.TimeDay + ", " + Lopital.DayTime.GetDayTimeHMS(gameSaveMetadata.TimeHour).ToStringHHMM();
				m_saveInfoTextBudget.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("SAVE_INFO_BALANCE") + gameSaveMetadata.BudgetBalance;
				if (gameSaveMetadata.InstalledAddons != null && gameSaveMetadata.InstalledAddons.Count > 0)
				{
					m_saveInfoLabelAddons.SetActive(true);
					m_saveInfoTextAddons.SetActive(true);
					StringBuilder stringBuilder = new StringBuilder();
					// Missing addons are listed in a reddish color with a "not installed" note,
					// and installed ones by their localized name, one per line.
					bool allAddonsInstalled = true;
					foreach (string installedAddon in gameSaveMetadata.InstalledAddons)
					{
						if (Database.Instance.GetEntry<GameDBAddon>(installedAddon) == null)
						{
							stringBuilder.Append("<color=#ffaa99>");
							stringBuilder.Append(installedAddon);
							stringBuilder.Append(" ");
							stringBuilder.Append(StringTable.GetInstance().GetLocalizedText("ADDON_NOT_INSTALLED"));
							stringBuilder.Append("</color>");
							allAddonsInstalled = false;
						}
						else
						{
							stringBuilder.Append(StringTable.GetInstance().GetLocalizedText(installedAddon));
						}
						stringBuilder.Append("\n");
					}
					m_saveInfoTextAddons.GetComponent<Text>().text = stringBuilder.ToString();
					m_buttonConfirm.SetActive(true);
					if (m_saveLoadPanelMode == SaveLoadPanelMode.SAVE)
					{
						m_buttonConfirm.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("MAP_EDITOR_SAVE");
					}
					else
					{
						if (allAddonsInstalled)
						{
							m_buttonConfirm.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("LOAD_MAIN_MENU");
						}
						else
						{
							m_buttonConfirm.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("CHECK_SAVE");
						}
						// Any missing addon changes the confirm label to "check save" and arms the
						// trial load.
						m_testSave = !allAddonsInstalled;
					}
				}
				else
				{
					if (m_saveLoadPanelMode == SaveLoadPanelMode.SAVE)
					{
						m_buttonConfirm.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("MAP_EDITOR_SAVE");
					}
					else
					{
						m_buttonConfirm.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("LOAD_MAIN_MENU");
					}
					m_buttonConfirm.SetActive(true);
					m_saveInfoLabelAddons.SetActive(false);
					m_saveInfoTextAddons.SetActive(false);
					m_testSave = false;
				}
				// The sandbox checkboxes are updated only when the metadata has a configuration;
				// otherwise they keep the previous selection's state.
				if (gameSaveMetadata.HospitalConfiguration != null)
				{
					m_saveInfoDeathAllowed.GetComponentInChildren<TitleScreenCheckbox>().m_iconChecked.SetActive(gameSaveMetadata.HospitalConfiguration.m_deathEnabled);
					m_saveInfoDeathAllowed.GetComponentInChildren<TitleScreenCheckbox>().m_iconUnchecked.SetActive(!gameSaveMetadata.HospitalConfiguration.m_deathEnabled);
					m_saveInfoUnlockAll.GetComponentInChildren<TitleScreenCheckbox>().m_iconChecked.SetActive(gameSaveMetadata.HospitalConfiguration.m_unlockAll);
					m_saveInfoUnlockAll.GetComponentInChildren<TitleScreenCheckbox>().m_iconUnchecked.SetActive(!gameSaveMetadata.HospitalConfiguration.m_unlockAll);
					m_saveInfoFreeBuilding.GetComponentInChildren<TitleScreenCheckbox>().m_iconChecked.SetActive(gameSaveMetadata.HospitalConfiguration.m_freeBuilding);
					m_saveInfoFreeBuilding.GetComponentInChildren<TitleScreenCheckbox>().m_iconUnchecked.SetActive(!gameSaveMetadata.HospitalConfiguration.m_freeBuilding);
				}
				File.Delete(extractedPath);
			}
			else
			{
				// A zip without SaveInfo.xml hides the info panel and shows the old-version notice
				// instead.
				if (m_saveLoadPanelMode == SaveLoadPanelMode.SAVE)
				{
					m_buttonConfirm.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("MAP_EDITOR_SAVE");
				}
				else
				{
					m_buttonConfirm.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("LOAD_MAIN_MENU");
				}
				m_buttonConfirm.SetActive(true);
				m_saveInfoPanel.SetActive(false);
				m_saveInfoTextOldVersion.SetActive(true);
				m_testSave = false;
			}
		}
	}

	/// <summary>
	/// Returns whether the entry's full path lies under the directory. A separator is appended to
	/// the base first, so base "C:\saves" rejects "C:\saves2\x", because "C:\saves\" is not its
	/// prefix. The comparison is ordinal, so a difference in letter case counts as outside.
	/// </summary>
	private static bool IsInsideDirectory(string directory, string entryName)
	{
		string baseDir = Path.GetFullPath(directory);
		if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseDir.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
		{
			baseDir += Path.DirectorySeparatorChar;
		}
		string target = Path.GetFullPath(Path.Combine(baseDir, entryName));
		return target.StartsWith(baseDir, StringComparison.Ordinal);
	}

	/// <summary>
	/// Hides the save details. When the in-game menu holds a preview texture, it is shown instead;
	/// otherwise the preview image is left as it was.
	/// </summary>
	public void HideInfo()
	{
		m_saveInfoPanel.SetActive(false);
		m_saveInfoTextOldVersion.SetActive(false);
		if (InGameMenuController.Instance.m_previewTexture != null)
		{
			m_rawImagePreview.GetComponent<RawImage>().texture = InGameMenuController.Instance.m_previewTexture;
			UpdatePreviewSize(InGameMenuController.Instance.m_previewTexture);
		}
	}

	/// <summary>
	/// Fits the preview into a 560 by 315 box. An image wider than 16:9 is made 560 wide, so
	/// 1920x800 becomes 560 x 233.3. Any other image is made 315 tall, so 1024x1024 becomes 315 x
	/// 315.
	/// </summary>
	private void UpdatePreviewSize(Texture2D texture)
	{
		if ((float)texture.width / (float)texture.height > 16f / 9f)
		{
			m_rawImagePreview.GetComponent<RectTransform>().sizeDelta = new Vector2(560f, 560f * (float)texture.height / (float)texture.width);
		}
		else
		{
			m_rawImagePreview.GetComponent<RectTransform>().sizeDelta = new Vector2(315f * (float)texture.width / (float)texture.height, 315f);
		}
	}

	/// <summary>
	/// DTDs are ignored and no resolver is set, so only the file's own content is deserialized; a
	/// missing file or malformed XML throws.
	/// </summary>
	public static GameSaveMetadata LoadMetadata(string filepath)
	{
		using (FileStream stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(stream, settings))
			{
				return new XmlSerializer(typeof(GameSaveMetadata)).Deserialize(reader) as GameSaveMetadata;
			}
		}
	}

	/// <summary>
	/// Nothing happens with an empty filename, or when the trial load is armed and fails. Otherwise
	/// the profile points at this save, its level and scenario are cleared, a load is requested and
	/// the main scene is opened.
	/// </summary>
	private void StartLoadTitleScreen()
	{
		string filename = m_limitedTextField.GetComponent<InputField>().text;
		if (!string.IsNullOrEmpty(filename) && (!m_testSave || CheckSave(filename)))
		{
			PlayerProfile.Instance.m_currentSave = filename;
			PlayerProfile.Instance.m_currentLevel = null;
			PlayerProfile.Instance.m_currentScenario = null;
			StreamingAssetManager.GetInstance().m_loadRequested = true;
			SceneManager.LoadScene("main_scene_default");
		}
	}

	/// <summary>
	/// Trial-loads the save through the in-game menu's loader. On success it disarms m_testSave and
	/// restores the load label. Any exception logs the error, shows the "cannot be loaded" message
	/// in a reddish color and returns false.
	/// </summary>
	public bool CheckSave(string loadFileName)
	{
		try
		{
			InGameMenuController.LoadSavedGame(loadFileName, DialogType.Load);
			m_testSave = false;
			m_buttonConfirm.GetComponentInChildren<Text>().text = StringTable.GetInstance().GetLocalizedText("LOAD_MAIN_MENU");
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError("Save with uninstalled mods can't be loaded.");
			Debug.LogError(ex.Message);
			Debug.LogError(ex.StackTrace);
			m_saveInfoTextAddons.GetComponent<Text>().text = StringTable.GetInstance().GetLocalizedText("CAN_NOT_BE_LOADED_MODS");
			m_saveInfoTextAddons.GetComponent<Text>().color = new Color(1f, 0.5f, 0.4f);
			return false;
		}
	}

	/// <summary>
	/// Runs every frame. The delete button follows whether a filename is entered, but stays hidden
	/// whenever an in-game menu exists with a dialog other than Load.
	/// </summary>
	public void Update()
	{
		string filename = m_limitedTextField.GetComponent<InputField>().text;
		m_buttonDelete.SetActive(!string.IsNullOrEmpty(filename));
		if (InGameMenuController.Instance != null && InGameMenuController.Instance.m_activeDialogType != DialogType.Load)
		{
			m_buttonDelete.SetActive(false);
		}
	}

	/// <summary>
	/// Deletes from the maps folder under the persistent data path, not from m_directory. It then
	/// refills the list from the streaming scenarios folder for the dev-scenario dialog, or from
	/// the maps folder otherwise. Clearing the name field last hides the delete button on the next
	/// Update.
	/// </summary>
	private void Delete(string filename)
	{
		string mapsPath = Path.Combine(Application.persistentDataPath, SettingsManager.Instance.m_gameSettings.m_mapsPath);
		File.Delete(Path.Combine(mapsPath, filename));
		if (InGameMenuController.Instance != null)
		{
			if (InGameMenuController.Instance.m_activeDialogType == DialogType.LoadDevScenario)
			{
				GetComponentInChildren<FileList>().FillFileList(Path.Combine(Application.streamingAssetsPath, SettingsManager.Instance.m_gameSettings.m_scenariosPath), false);
			}
			else
			{
				GetComponentInChildren<FileList>().FillFileList(mapsPath, false);
			}
		}
		else
		{
			GetComponentInChildren<FileList>().FillFileList(mapsPath, false);
		}
		m_limitedTextField.GetComponent<InputField>().text = string.Empty;
	}
}
