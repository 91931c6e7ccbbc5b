using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The saves of a folder on the save/load panel, a button each, sorted by name or newest first.
/// Choosing a save writes its file name into the panel's name field and reports it; choosing the
/// chosen one again activates it.
/// </summary>
public class FileList : MonoBehaviour
{
    public enum Sorting
    {
        NAME_ASCENDING,
        TIME_DESCENDING
    }

    public Sorting m_sorting;

    /// <summary>
    /// The entry button, copied under m_content for each save.
    /// </summary>
    public GameObject m_buttonPrefab;

    public GameObject m_content;

    public List<GameObject> m_buttons = new List<GameObject>();

    private List<string> m_fileNames = new List<string>();

    private int m_selectedIndex = -1;

    private Action m_fileListDelegate;

    private Action<string> m_fileSelectedDelegate;

    /// <summary>
    /// Lists the .zip files of the folder (none when it does not exist yet). The flag is unused:
    /// every caller passes false.
    /// </summary>
    public void FillFileList(string directory, bool unused)
    {
        foreach (GameObject button in m_buttons)
        {
            Destroy(button);
        }
        m_buttons.Clear();
        m_selectedIndex = -1;
        FileInfo[] files = Directory.Exists(directory) ? new DirectoryInfo(directory).GetFiles("*.zip") : new FileInfo[0];
        IEnumerable<FileInfo> sorted = m_sorting == Sorting.NAME_ASCENDING ? files.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase) : files.OrderByDescending(f => f.LastWriteTimeUtc);
        m_fileNames = sorted.Select(f => f.Name).ToList();
        for (int i = 0; i < m_fileNames.Count; i++)
        {
            int index = i;
            GameObject button = Instantiate(m_buttonPrefab, m_content.transform);
            button.GetComponentInChildren<Text>().text = Path.GetFileNameWithoutExtension(m_fileNames[i]);
            button.GetComponent<Button>().onClick.AddListener(delegate
            {
                OnButtonAction(index);
            });
            m_buttons.Add(button);
        }
    }

    /// <summary>
    /// An index outside the list is ignored.
    /// </summary>
    public void OnButtonAction(int index)
    {
        if (index < 0 || index >= m_fileNames.Count)
        {
            return;
        }
        if (index == m_selectedIndex)
        {
            if (m_fileListDelegate != null)
            {
                m_fileListDelegate();
            }
            return;
        }
        m_selectedIndex = index;
        GetComponentInParent<SaveLoadPanelController>().m_limitedTextField.GetComponent<InputField>().text = m_fileNames[index];
        if (m_fileSelectedDelegate != null)
        {
            m_fileSelectedDelegate(m_fileNames[index]);
        }
    }

    public void SetFileListDelegate(Action fileListDelegate)
    {
        m_fileListDelegate = fileListDelegate;
    }

    public void SetFileSelectedDelegate(Action<string> fileSelectedDelegate)
    {
        m_fileSelectedDelegate = fileSelectedDelegate;
    }
}
