using UnityEngine;
using UnityEngine.UI;

public class FpsCounter : MonoBehaviour
{
    private Text m_text;

    // Start is called before the first frame update
    void Start()
    {
        m_text = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Time.unscaledDeltaTime>0 && m_text != null)
        {
            // The unscaled delta ignores Time.timeScale; at 0.0333 s per frame this shows "Fps:
            // 30.00".
            float fps = 1.0f / Time.unscaledDeltaTime;
            m_text.text = "Fps: " + fps.ToString("00.00");
        }
    }
}
