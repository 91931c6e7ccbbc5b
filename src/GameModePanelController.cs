using UnityEngine;

/// <summary>
/// The bar that switches between the game's modes; building mode shows the building panel.
/// </summary>
public class GameModePanelController : MonoBehaviour
{
    public void SwitchToBuilding()
    {
        MapEditorUIController.Instance.m_buildingPanel.SetActive(true);
    }
}
