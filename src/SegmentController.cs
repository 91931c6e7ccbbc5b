using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum SegmentLayoutMode
{
    LAYOUT_1x1,
    LAYOUT_11x1
}

public enum SegmentItemInteractivity
{
    INTERACTIVE,
    UNAVAILABLE,
    DISABLED
}

public enum SegmentSize
{
    BIG,
    SMALL
}

/// <summary>
/// A grid of items shown a page at a time, rows by columns, built in code under its object. Item
/// indices count over all pages; only the items of the current page exist, and an index may be
/// used while IsInRange. Each item holds a background Image, a Button and a HoverTooltipDelay, and
/// as children an icon Image, a Text, a RawImage and a GaugeIconsController. A page turn marks the
/// segment dirty, so its owner wires the items again.
/// </summary>
public class SegmentController : MonoBehaviour
{
    private const int ITEM_WIDTH = 70;
    private const int ITEM_HEIGHT = 70;

    public int m_itemCount;
    public bool m_dirty;
    public SegmentSize m_segmentSize;

    private int m_rows = 1;
    private int m_columns = 1;
    private int m_page;
    private GameObject m_pageText;
    private List<GameObject> m_items = new List<GameObject>();

    private int ItemsPerPage
    {
        get { return m_rows * m_columns; }
    }

    /// <summary>
    /// The rows the items take on one page.
    /// </summary>
    public int RowsNeeded
    {
        get { return (m_itemCount + m_columns - 1) / m_columns; }
    }

    public void SetLayout(int itemCount, int columns)
    {
        m_itemCount = itemCount;
        m_columns = columns;
        Layout();
    }

    /// <summary>
    /// The mode only changes how the items are drawn; the items and what was added to them stay.
    /// </summary>
    public void SetLayout(SegmentLayoutMode mode, int columns)
    {
        m_columns = columns;
        Layout();
    }

    /// <summary>
    /// Set by the SegmentedPanelController that shares its rows among the segments.
    /// </summary>
    public void SetRows(int rows)
    {
        m_rows = rows;
        Layout();
    }

    /// <summary>
    /// Keeps the page within the items and makes one page of items, keeping those made before.
    /// </summary>
    private void Layout()
    {
        if (m_page * ItemsPerPage >= m_itemCount)
        {
            m_page = Math.Max(0, m_itemCount - 1) / ItemsPerPage;
        }
        while (m_items.Count < ItemsPerPage)
        {
            m_items.Add(CreateItem());
        }
        for (int i = 0; i < ItemsPerPage; i++)
        {
            m_items[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(i % m_columns * ITEM_WIDTH, -(i / m_columns) * ITEM_HEIGHT);
        }
    }

    private GameObject CreateItem()
    {
        GameObject item = UIFactory.CreateChild(gameObject, "Item" + m_items.Count);
        item.AddComponent<Image>();
        item.AddComponent<Button>();
        item.AddComponent<HoverTooltipDelay>();
        UIFactory.CreateChild(item, "Icon").AddComponent<Image>();
        UIFactory.CreateChild(item, "Text").AddComponent<Text>();
        UIFactory.CreateChild(item, "Portrait").AddComponent<RawImage>();
        UIFactory.CreateChild(item, "Gauge").AddComponent<GaugeIconsController>();
        return item;
    }

    public void SetInactive(bool inactive)
    {
        foreach (GameObject item in m_items)
        {
            item.GetComponent<Button>().enabled = !inactive;
        }
    }

    public void ResetPage()
    {
        m_page = 0;
        m_dirty = true;
    }

    public void NextPage()
    {
        if ((m_page + 1) * ItemsPerPage < m_itemCount)
        {
            m_page++;
            m_dirty = true;
        }
    }

    public void PreviousPage()
    {
        if (m_page > 0)
        {
            m_page--;
            m_dirty = true;
        }
    }

    /// <summary>
    /// Shows "page/pages" while there is more than one page.
    /// </summary>
    public void UpdatePageText()
    {
        if (m_pageText == null)
        {
            m_pageText = UIFactory.CreateChild(gameObject, "PageText");
            m_pageText.AddComponent<Text>();
        }
        int pages = Math.Max(1, (m_itemCount + ItemsPerPage - 1) / ItemsPerPage);
        m_pageText.GetComponent<Text>().text = (m_page + 1) + "/" + pages;
        m_pageText.SetActive(pages > 1);
    }

    public bool IsInRange(int index)
    {
        return index >= m_page * ItemsPerPage && index < (m_page + 1) * ItemsPerPage;
    }

    public T GetItemComponent<T>(int index)
    {
        return GetItemComponent<T>(index, 0);
    }

    /// <summary>
    /// The subIndex-th T of the item, its own components first, then its children's; default
    /// when it has fewer.
    /// </summary>
    public T GetItemComponent<T>(int index, int subIndex)
    {
        T[] found = m_items[index - m_page * ItemsPerPage].GetComponentsInChildren<T>(true);
        return subIndex < found.Length ? found[subIndex] : default(T);
    }

    public Image GetItemImageComponent(int index, int subIndex)
    {
        return GetItemComponent<Image>(index, subIndex);
    }

    /// <summary>
    /// Shows the big or small icon by the segment's size, at that size, which also ends a pulse.
    /// </summary>
    public void SetItem(int index, Sprite small, Sprite big, SegmentItemInteractivity mode, string label, bool showLabel)
    {
        Image icon = GetItemImageComponent(index, 1);
        int size = m_segmentSize == SegmentSize.BIG ? 60 : 30;
        icon.sprite = m_segmentSize == SegmentSize.BIG ? big : small;
        icon.rectTransform.sizeDelta = new Vector2(size, size);
        GetItemComponent<Button>(index).enabled = mode == SegmentItemInteractivity.INTERACTIVE;
        GetItemComponent<Text>(index).text = label;
        GetItemComponent<Text>(index).gameObject.SetActive(showLabel);
    }

    public void SetItem(int index, int iconIndex, SegmentItemInteractivity mode, string label, bool showLabel)
    {
        Sprite icon = IconManager.Instance.GetIcon(iconIndex);
        SetItem(index, icon, icon, mode, label, showLabel);
    }

    /// <summary>
    /// Shows the items of the page that hold one of the m_itemCount items, hides the rest.
    /// </summary>
    public void UpdateVisibility()
    {
        for (int i = 0; i < m_items.Count; i++)
        {
            m_items[i].SetActive(i < ItemsPerPage && m_page * ItemsPerPage + i < m_itemCount);
        }
    }
}
