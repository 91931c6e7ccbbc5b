using Lopital;
using System.Collections.Generic;

/// <summary>
/// SaveInfo.xml of a save: what the load panel shows of it without loading the game.
/// </summary>
public class GameSaveMetadata
{
    public int TimeDay;
    public float TimeHour;
    public int BudgetBalance;
    /// <summary>
    /// The add-ons the game was saved with; a save naming one the database lacks may not load.
    /// </summary>
    public List<string> InstalledAddons;
    public HospitalConfiguration HospitalConfiguration;
}
