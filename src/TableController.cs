using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Told which data row of a table was clicked.
/// </summary>
public interface TableSelectionListener
{
    void OnRowSelected(int index);
}

public enum TableItemType
{
    ICON_TEXT_MEDIUM,
    ICON_TEXT_SMALL,
    TEXT,
    STARS,
    LEVEL_DOCTOR,
    ICON_LIST,
    ICON,
    BUTTON_PORTRAIT
}

/// <summary>
/// One cell of a table. Its object holds, as children, what its column type shows: an Image and
/// a Text, a RawImage and a Text for a portrait, or a GaugeIconsController for stars and levels.
/// </summary>
public class TableItem
{
    public GameObject m_gameObject;
}

/// <summary>
/// A cell with a row of icons, each tinted on its own and able to carry a hover tooltip.
/// </summary>
public class TableItemIconList : TableItem
{
    public const int ICON_COUNT = 20;

    public GameObject[] m_icons = new GameObject[ICON_COUNT];

    public void SetIcon(int slot, string xmlID, Color tint)
    {
        SetIcon(slot, IconManager.Instance.GetIcon(xmlID), tint);
    }

    /// <summary>
    /// An icon index of -1 hides the slot.
    /// </summary>
    public void SetIcon(int slot, int iconIndex, Color tint)
    {
        if (iconIndex == -1)
        {
            m_icons[slot].SetActive(false);
            return;
        }
        SetIcon(slot, IconManager.Instance.GetIcon(iconIndex), tint);
    }

    private void SetIcon(int slot, Sprite sprite, Color tint)
    {
        m_icons[slot].SetActive(true);
        m_icons[slot].GetComponent<Image>().sprite = sprite;
        m_icons[slot].GetComponent<Image>().color = tint;
    }

    public void SetHoverTooltip(int slot)
    {
        if (m_icons[slot].GetComponent<HoverTooltipDelay>() == null)
        {
            m_icons[slot].AddComponent<HoverTooltipDelay>();
        }
    }
}

/// <summary>
/// A table built in code under its object, after what the object already holds: a header row,
/// the page buttons, then RowCount rows of cells of the column types. The rows show DataCount data
/// rows a page at a time; a row click tells the listener the data row it shows.
/// </summary>
public class TableController : MonoBehaviour
{
    private const int ROW_HEIGHT = 30;
    private const int ICON_SIZE = 20;

    private int[] m_columnWidths;
    private TableItemType[] m_columnTypes;
    private int m_maxRowCount;
    private int m_rowCount;
    private int m_dataCount;
    private int m_firstDataRow;
    private TableSelectionListener m_listener;
    private GameObject m_previousPageButton;
    private GameObject m_nextPageButton;

    public List<GameObject> m_rows = new List<GameObject>();
    private List<TableItem[]> m_items = new List<TableItem[]>();

    public int MaxRowCount
    {
        get { return m_maxRowCount; }
    }

    public int RowCount
    {
        get { return m_rowCount; }
        set { m_rowCount = value; }
    }

    /// <summary>
    /// The number of data rows; a page past the end of the data goes back to the first.
    /// </summary>
    public int DataCount
    {
        set
        {
            m_dataCount = value;
            if (m_firstDataRow >= m_dataCount)
            {
                m_firstDataRow = 0;
            }
            ShowDataRows();
        }
    }

    public void Init(int rowCount, string[] headerLocIDs, int[] columnWidths, TableItemType[] columnTypes, int maxRowCount)
    {
        m_columnWidths = columnWidths;
        m_columnTypes = columnTypes;
        m_maxRowCount = maxRowCount;
        m_rowCount = rowCount;
        GameObject header = UIFactory.CreateChild(gameObject, "Header");
        for (int column = 0; column < headerLocIDs.Length; column++)
        {
            CreateCell(header, column).AddComponent<Text>().text = StringTable.GetInstance().GetLocalizedText(headerLocIDs[column]);
        }
        m_previousPageButton = UIFactory.CreateChild(gameObject, "PreviousPage");
        m_previousPageButton.AddComponent<Button>().onClick.AddListener(PreviousPage);
        m_nextPageButton = UIFactory.CreateChild(gameObject, "NextPage");
        m_nextPageButton.AddComponent<Button>().onClick.AddListener(NextPage);
        CreateRows();
    }

    public void SetTableSelectionListener(TableSelectionListener listener)
    {
        m_listener = listener;
    }

    public TableSelectionListener GetTableSelectionListener()
    {
        return m_listener;
    }

    public void CreateRows()
    {
        for (int r = 0; r < m_rowCount; r++)
        {
            GameObject row = UIFactory.CreateChild(gameObject, "Row" + r);
            row.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -ROW_HEIGHT * (r + 1));
            int rowIndex = r;
            row.AddComponent<Button>().onClick.AddListener(() => m_listener.OnRowSelected(m_firstDataRow + rowIndex));
            TableItem[] items = new TableItem[m_columnTypes.Length];
            for (int column = 0; column < items.Length; column++)
            {
                items[column] = CreateItem(row, column);
            }
            m_rows.Add(row);
            m_items.Add(items);
        }
    }

    /// <summary>
    /// Removes the rows; the header and the columns stay.
    /// </summary>
    public void Destroy()
    {
        foreach (GameObject row in m_rows)
        {
            DestroyImmediate(row);
        }
        m_rows.Clear();
        m_items.Clear();
    }

    public TableItem GetItem(int row, int column)
    {
        return m_items[row][column];
    }

    /// <summary>
    /// The row showing a data row, or -1 when that data row is on another page.
    /// </summary>
    public int GetRowIndexForDataRow(int dataRow)
    {
        int row = dataRow - m_firstDataRow;
        return row >= 0 && row < m_rowCount ? row : -1;
    }

    public void NextPage()
    {
        if (m_firstDataRow + m_rowCount < m_dataCount)
        {
            m_firstDataRow += m_rowCount;
            ShowDataRows();
        }
    }

    public void PreviousPage()
    {
        m_firstDataRow = Math.Max(0, m_firstDataRow - m_rowCount);
        ShowDataRows();
    }

    /// <summary>
    /// Hides the rows of the last page that have no data row to show.
    /// </summary>
    private void ShowDataRows()
    {
        for (int r = 0; r < m_rows.Count; r++)
        {
            m_rows[r].SetActive(m_firstDataRow + r < m_dataCount);
        }
    }

    private GameObject CreateCell(GameObject row, int column)
    {
        int x = 0;
        for (int i = 0; i < column; i++)
        {
            x += m_columnWidths[i];
        }
        GameObject cell = UIFactory.CreateChild(row, "Cell" + column);
        cell.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 0);
        cell.GetComponent<RectTransform>().sizeDelta = new Vector2(m_columnWidths[column], ROW_HEIGHT);
        return cell;
    }

    private TableItem CreateItem(GameObject row, int column)
    {
        TableItemType type = m_columnTypes[column];
        TableItem item = type == TableItemType.ICON_LIST ? new TableItemIconList() : new TableItem();
        item.m_gameObject = CreateCell(row, column);
        switch (type)
        {
            case TableItemType.ICON_LIST:
                GameObject[] icons = ((TableItemIconList)item).m_icons;
                for (int i = 0; i < icons.Length; i++)
                {
                    icons[i] = UIFactory.CreateChild(item.m_gameObject, "Icon" + i);
                    icons[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(i * ICON_SIZE, 0);
                    icons[i].AddComponent<Image>();
                }
                break;
            case TableItemType.STARS:
            case TableItemType.LEVEL_DOCTOR:
                UIFactory.CreateChild(item.m_gameObject, "Gauge").AddComponent<GaugeIconsController>();
                break;
            case TableItemType.BUTTON_PORTRAIT:
                UIFactory.CreateChild(item.m_gameObject, "Portrait").AddComponent<RawImage>();
                UIFactory.CreateChild(item.m_gameObject, "Text").AddComponent<Text>();
                break;
            default:
                if (type != TableItemType.TEXT)
                {
                    UIFactory.CreateChild(item.m_gameObject, "Icon").AddComponent<Image>();
                }
                if (type != TableItemType.ICON)
                {
                    UIFactory.CreateChild(item.m_gameObject, "Text").AddComponent<Text>();
                }
                break;
        }
        return item;
    }
}
