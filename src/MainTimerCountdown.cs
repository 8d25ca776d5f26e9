/*
 * Shows a list of objects one per elapsed whole second and then raises TimeoutEvent. With three
 * objects, the first appears at once, the second after 1 s and the third after 2 s, and the event
 * fires at 3 s. Objects already shown stay active.
 */
using UnityEngine;

public class MainTimerCountdown : MonoBehaviour
{
    [Header("Countdown Objects in Order")]
    [SerializeField]
    private GameObject[] m_countdownObjects;

    private bool m_isCounting = false;

    private System.DateTime m_startDateTime = System.DateTime.UtcNow;

    public delegate void TimeoutDelegate();

    public event TimeoutDelegate TimeoutEvent;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (m_isCounting == false) return;

        System.DateTime now = System.DateTime.UtcNow;

        System.TimeSpan diffTime = now - m_startDateTime;

        // The cast truncates, so 1.9 s elapsed still selects index 1.
        int index = (int)diffTime.TotalSeconds;

        if (index >= m_countdownObjects.Length)
        {
            m_isCounting = false;

            if (TimeoutEvent != null)
                TimeoutEvent.Invoke();
        }
        else
        {
            GameObject next = null;
            if(index < m_countdownObjects.Length)
            {
                next = m_countdownObjects[index];
            }

            if(next != null && next.activeSelf == false)
            {
                next.SetActive(true);
            }
        }
    }

    public void StartCounting()
    {
        // Hides every object so each run starts from an empty display.
        foreach (GameObject obj in m_countdownObjects)
            obj.SetActive(false);

        m_startDateTime = System.DateTime.UtcNow;
        m_isCounting = true;
    }
}
