using Lopital;

/// <summary>
/// An examination's tooltip: its name and icon, why it cannot be done now, and what its planned
/// run waits for.
/// </summary>
public class TooltipExamination : TooltipPanel
{
    public void UpdateData(GameDBExamination examination, ProcedureSceneAvailability availability, ProcedureReservationStatus reservationStatus, bool skipped)
    {
        string text = StringTable.GetInstance().GetLocalizedText(examination);
        if (availability != ProcedureSceneAvailability.AVAILABLE)
        {
            text += "\n" + availability;
        }
        if (reservationStatus != ProcedureReservationStatus.NONE)
        {
            text += "\n" + reservationStatus;
        }
        Show(text, IconManager.Instance.GetIcon(examination.IconIndex));
    }
}
