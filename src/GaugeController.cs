using UnityEngine;

/// <summary>
/// A bar filled to m_value out of m_max; an empty maximum shows an empty bar.
/// </summary>
public class GaugeController : MonoBehaviour
{
    public int m_value;
    public int m_max;

    public void SetValues(int value, int max)
    {
        m_value = value;
        m_max = max;
    }
}
