/*
 * Pulses a UI element's scale along half a sine wave, peaking mid-blink at 1 +
 * m_blinkSizePercent/100. Blink starts the countdown, or Start does when looping. Update counts it
 * down and sets the RectTransform scale each frame.
 */
using UnityEngine;

public class Blinker : MonoBehaviour {
    private float m_currentBlinkTime = 0.0f;

    public float m_blinkTime;

    /**
     * 0 = no resize, 100 = 100% resize
     */
    public float m_blinkSizePercent;

    public bool m_looping = false;

	// Use this for initialization
	void Start () {
        if (m_looping)
        {
            m_currentBlinkTime = m_blinkTime;
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (m_currentBlinkTime > 0)
        {
            m_currentBlinkTime -= Time.deltaTime;
            float scale = 1.0f;

            if (m_currentBlinkTime > 0)
            {
                // Example: m_blinkTime 1, percent 20 and 0.5 s left give sin(0.5 × 3.1415) ≈ 1, so
                // scale ≈ 1.2. On the frame the timer reaches zero, scale stays 1, so the element
                // ends at normal size.
                scale = 1.0f + m_blinkSizePercent / 100.0f * (float) System.Math.Sin(m_currentBlinkTime / m_blinkTime * 3.1415f);
            }
            else if (m_looping)
            {
                m_currentBlinkTime = m_blinkTime;
            }

            GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1.0f);
        }
    }

    public void Blink()
    {
        m_currentBlinkTime = m_blinkTime;
    }
}
