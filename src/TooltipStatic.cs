/// <summary>
/// A tooltip whose text is fixed on its panel; showing it is all there is to do.
/// </summary>
public class TooltipStatic : TooltipPanel
{
    public void UpdateData()
    {
    }
}
