/*
 * Sets a department's name label and shows either its prestige gauge or a "none" icon, depending
 * on whether the department is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrestigeNameGaugeController : MonoBehaviour
{
	public GameObject m_iconNone;

	public GameObject m_prestigeGauge;

	public GameObject m_textName;

	public void UpdateData(string textName, bool activeDepartment, int totalPrestige)
	{
		m_textName.GetComponent<Text>().text = textName;
		// Inactive departments hide the gauge entirely.
		if (activeDepartment)
		{
			m_iconNone.SetActive(false);
			m_prestigeGauge.SetActive(true);
			m_prestigeGauge.GetComponent<GaugeIconsController>().SetValues(totalPrestige, 100);
		}
		else
		{
			m_iconNone.SetActive(true);
			m_prestigeGauge.SetActive(false);
		}
	}
}
