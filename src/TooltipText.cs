/// <summary>
/// A tooltip of one text.
/// </summary>
public class TooltipText : TooltipPanel
{
    public void SetText(string locID)
    {
        Show(StringTable.GetInstance().GetLocalizedText(locID), null);
    }

    /// <summary>
    /// Shows text as it is, not looked up in the string table.
    /// </summary>
    public void SetTextDirect(string text, bool resize)
    {
        Show(text, null);
    }
}
