/*
 * Counts down from a number of seconds, using wall-clock time, and shows minutes and seconds as
 * digit sprites. StartCounting records the start moment, and Update compares UtcNow against it
 * each frame. Pausing records the pause moment; unpausing moves the start forward by the paused
 * span. Once elapsed time passes the limit, counting stops and TimeoutEvent is raised a single
 * time.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainTimer : MonoBehaviour
{
    [Header("Timer")]
    [SerializeField]
    private Image m_minDigit_0;
    [SerializeField]
    private Image m_minDigit_1;
    [SerializeField]
    private Image m_secDigit_0;
    [SerializeField]
    private Image m_secDigit_1;
    [Header("Digits")]
    [SerializeField]
    private Sprite[] m_digits;

    private bool m_isCounting = false;
    private bool m_isPaused = false;

    private int m_secondsToCount = 40;

    private System.DateTime m_startDateTime = System.DateTime.UtcNow;

    private System.DateTime m_pauseDateTime = System.DateTime.UtcNow;

    public delegate void TimeoutDelegate();

    public event TimeoutDelegate TimeoutEvent;

    public bool IsPaused
    {
        get
        {
            return m_isPaused;
        }
        set
        {
            // The early return keeps a second pause from overwriting the first pause moment. It
            // also keeps an unpause without a pause from moving the start time.
            if (m_isPaused == value)
                return;

            m_isPaused = value;

            if(m_isPaused)
            {
                m_pauseDateTime = System.DateTime.UtcNow;
            }
            else
            {
                // Example: started at t=0, paused at t=15 and resumed at t=30. The start becomes
                // t=15, so elapsed time reads 15 s and the paused 15 s are not counted.
                m_startDateTime = System.DateTime.UtcNow - (m_pauseDateTime - m_startDateTime);
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        IsPaused = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_isCounting == false)
            return;

        if (IsPaused)
            return;

        System.DateTime now = System.DateTime.UtcNow;

        System.TimeSpan diffTime = now - m_startDateTime;

        if (diffTime.TotalSeconds > m_secondsToCount)
        {
            m_isCounting = false;

            if (TimeoutEvent != null)
                TimeoutEvent.Invoke();
        }
        else
        {
            // The +1 rounds the display up. With 40 s and 0.3 s elapsed, 40.7 s are left and 40
            // shows; the last second shows 1, and the event fires in place of 0.
            System.TimeSpan remainTime = System.TimeSpan.FromSeconds(m_secondsToCount - diffTime.TotalSeconds + 1);
            // Minutes and Seconds are TimeSpan components, each 0–59, and any hours are dropped
            // from the display.
            int minutes = remainTime.Minutes;
            int seconds = remainTime.Seconds;

            if (m_digits.Length >= 10)
            {
                // Below ten minutes the leading minute digit is hidden, so 40 s shows as 0 40 with
                // three digits.
                if(minutes<10)
                {
                    if (m_minDigit_0 != null)
                        m_minDigit_0.gameObject.SetActive(false);
                }
                else
                {
                    if (m_minDigit_0 != null)
                    {
                        m_minDigit_0.gameObject.SetActive(true);
                        m_minDigit_0.sprite = m_digits[minutes / 10];
                    }
                }
                
                if (m_minDigit_1 != null)
                    m_minDigit_1.sprite = m_digits[minutes % 10];
                if (m_secDigit_0 != null)
                    m_secDigit_0.sprite = m_digits[seconds / 10];
                if (m_secDigit_1 != null)
                    m_secDigit_1.sprite = m_digits[seconds % 10];
            }
        }
    }

    public void StartCounting(int seconds)
    {
        m_startDateTime = System.DateTime.UtcNow;
        m_secondsToCount = seconds;
        m_isCounting = true;
    }
}
