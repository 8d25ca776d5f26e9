/*
 * Keeps a RectTransform's width matched to the screen's aspect ratio, in the editor too. Whenever
 * the screen size changes, the width is set to its height times width over height. For example, a
 * height of 1080 on a 1920×1080 screen gives a width of 1920.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UICanvasAspectFixBehaviour : MonoBehaviour
{
    private RectTransform m_rectTransform;

    int m_lastWidth;
    int m_lastHeight;

    void Start()
    {
        FixAspect();
    }

    // Update is called once per frame
    void Update()
    {
        FixAspect();
    }

    void FixAspect()
    {
        if (m_rectTransform == null)
        {
            m_rectTransform = gameObject.GetComponent<RectTransform>();
        }

        // A zero height is skipped to avoid dividing by zero.
        if ((Screen.width == m_lastWidth && Screen.height == m_lastHeight)
            || m_rectTransform == null || Screen.height == 0)
        {
            return;
        }

        m_lastWidth = Screen.width;
        m_lastHeight = Screen.height;

        Vector2 sizeDelta = m_rectTransform.sizeDelta;

        sizeDelta.x = sizeDelta.y * ((float)m_lastWidth / m_lastHeight);

        m_rectTransform.sizeDelta = sizeDelta;
    }
}
