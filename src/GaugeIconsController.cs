using UnityEngine;

/// <summary>
/// A row of icons (stars, levels) filled to m_value out of m_max.
/// </summary>
public class GaugeIconsController : MonoBehaviour
{
    public float m_value;
    public int m_max;

    public void SetValues(float value, int max)
    {
        m_value = value;
        m_max = max;
    }
}
