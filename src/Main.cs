/*
 * Drives the app's screen flow by switching which buttons, timers and popup are active. Start
 * plays a click sound and then the MainTimerCountdown. Its TimeoutEvent starts the game music and
 * the MainTimer, and that timer's timeout shows Stop. Stop runs the NinjaCountdown, whose timeout
 * shows the NINJA button. NINJA, Restart or Escape return to the start screen. Each screen change
 * logs a screen name and resets m_lastScreenTime, which the two tap events use to report seconds
 * on screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Main : MonoBehaviour
{
    [Header("Buttons")]
    [SerializeField]
    private Button m_buttonStart;
    [SerializeField]
    private Button m_buttonStop;
    [SerializeField]
    private Button m_buttonNINJA;
    [SerializeField]
    private Button m_buttonPause;
    [Header("Timers")]
    [SerializeField]
    private MainTimer m_mainTimer;
    [Header("Countdowns")]
    [SerializeField]
    private MainTimerCountdown m_mainTimerCountdown;
    [SerializeField]
    private NinjaCountdown m_ninjaCountdown;
    [SerializeField]
    private GameObject m_resumeRestartPopup;
    [Header("Audio")]
    [SerializeField]
    private AudioSource m_mainTimerEndSound;
    [SerializeField]
    private AudioSource m_startButtonSound;
    [SerializeField]
    private AudioSource m_music;
    [SerializeField]
    private AudioSource m_musicMenu;
    [Header("Game Settings")]
    [SerializeField]
    private int m_secondsToCount = 40;
    [SerializeField]
    private int m_targetFramerate = 30;
    [SerializeField]
    private float m_startClickDelay = 0.5f;

    /// <summary>
    /// Reset after every screen log, so the value subtracted from UtcNow at a tap gives the time
    /// spent on the current screen only.
    /// </summary>
    private System.DateTime m_lastScreenTime = System.DateTime.UtcNow;

    // Awake is called when the script instance is being loaded
    private void Awake()
    {
        // Keeps the device awake for the whole session, since a timer can run for a long time with
        // no touches.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = m_targetFramerate;
        // With vSync off, the frame rate is governed by targetFrameRate instead of the display
        // refresh.
        QualitySettings.vSyncCount = 0;
    }

    // Start is called before the first frame update
    void Start()
    {
        Analytics.LogAppOpen();
        if(m_buttonStart != null)
            m_buttonStart.gameObject.SetActive(true);
        if(m_buttonStop != null)
            m_buttonStop.gameObject.SetActive(false);
        if(m_buttonNINJA != null)
            m_buttonNINJA.gameObject.SetActive(false);
        if(m_buttonPause != null)
            m_buttonPause.gameObject.SetActive(false);
        if(m_mainTimer != null)
        {
            m_mainTimer.gameObject.SetActive(false);
            // Handlers are attached once here. Hiding a timer with SetActive(false) only stops its
            // Update; the subscription stays, so a later timeout still reaches this class.
            m_mainTimer.TimeoutEvent += M_mainTimer_TimeoutEvent;
        }
        if(m_mainTimerCountdown != null)
        {
            m_mainTimerCountdown.gameObject.SetActive(false);
            m_mainTimerCountdown.TimeoutEvent += M_mainTimerCountdown_TimeoutEvent;
        }
        if (m_ninjaCountdown != null)
        {
            m_ninjaCountdown.gameObject.SetActive(false);
            m_ninjaCountdown.TimeoutEvent += M_ninjaCountdown_TimeoutEvent;
        }
        if(m_resumeRestartPopup != null)
        {
            m_resumeRestartPopup.gameObject.SetActive(false);
        }
        if (m_musicMenu != null)
        {
            m_musicMenu.Play();
        }

        Analytics.LogScreenName("start");
        m_lastScreenTime = System.DateTime.UtcNow;
    }

    // Update is called once per frame
    void Update()
    {
        // Escape, which Unity also raises for the Android back button, acts as back. It quits on
        // the start screen, returns to start from the ninja countdown, or acts as Stop. The checks
        // run in that order, and during the other screens Escape does nothing.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(m_buttonStart.gameObject.activeSelf)
            {
                Application.Quit();
            }
            else if(m_ninjaCountdown.gameObject.activeSelf)
            {
                OnClick_NINJA();
            }
            else if(m_buttonStop.gameObject.activeSelf)
            {
                OnClick_Stop();
            }
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // The MainTimer measures wall-clock time, so it would keep running while the app is in the
        // background. Pausing it stores the moment the app left, and shows the resume/restart
        // popup.
        if(m_mainTimer.gameObject.activeSelf && pause)
        {
            OnClick_Pause();
        }
    }

    public void OnClick_Start()
    {
        // Clears a pause left behind by Restart, which returns to the start screen without
        // unpausing. Otherwise the next main timer would sit frozen.
        m_mainTimer.IsPaused = false;

        // The start button is hidden at once, before the delay, so it cannot be tapped twice while
        // the click sound plays.
        if (m_buttonStart != null)
            m_buttonStart.gameObject.SetActive(false);

        StartCoroutine(OnClick_Start_Coroutine());
    }

    IEnumerator OnClick_Start_Coroutine()
    {
        if (m_musicMenu != null)
        {
            m_musicMenu.Stop();
        }
        if (m_startButtonSound != null)
        {
            m_startButtonSound.Play();
            // The wait happens only when a start sound is set. The screen time measured below is
            // taken after it, so it includes m_startClickDelay (0.5 s by default).
            yield return new WaitForSeconds(m_startClickDelay);
        }

        System.TimeSpan screenTime = System.DateTime.UtcNow - m_lastScreenTime;

        Analytics.LogTapStart(screenTime.TotalSeconds);

        if (m_buttonStart != null)
            m_buttonStart.gameObject.SetActive(false);
        if (m_buttonStop != null)
            m_buttonStop.gameObject.SetActive(false);
        if (m_buttonNINJA != null)
            m_buttonNINJA.gameObject.SetActive(false);
        if (m_buttonPause != null)
            m_buttonPause.gameObject.SetActive(false);
        if (m_mainTimer != null)
            m_mainTimer.gameObject.SetActive(false);
        if (m_mainTimerCountdown != null)
        {
            m_mainTimerCountdown.gameObject.SetActive(true);
            // StartCounting hides every countdown object first, so a repeated round begins from
            // the first one.
            m_mainTimerCountdown.StartCounting();
        }
        if(m_ninjaCountdown != null)
        {
            m_ninjaCountdown.gameObject.SetActive(false);
        }
        if(m_resumeRestartPopup != null)
        {
            m_resumeRestartPopup.gameObject.SetActive(false);
        }

        Analytics.LogScreenName("initial_countdown");
        m_lastScreenTime = System.DateTime.UtcNow;
    }

    public void OnClick_Stop()
    {
        // This measures the time since the main timer ended, which is the tab_to_ninja screen, and
        // logs it as the tap_to_ninja tap.
        System.TimeSpan screenTime = System.DateTime.UtcNow - m_lastScreenTime;
        Analytics.LogTapNINJA(screenTime.TotalSeconds);

        if (m_buttonStart != null)
            m_buttonStart.gameObject.SetActive(false);
        if (m_buttonStop != null)
            m_buttonStop.gameObject.SetActive(false);
        if (m_buttonNINJA != null)
            m_buttonNINJA.gameObject.SetActive(false);
        if (m_buttonPause != null)
            m_buttonPause.gameObject.SetActive(false);
        if (m_mainTimer != null)
            m_mainTimer.gameObject.SetActive(false);
        if (m_mainTimerCountdown != null)
            m_mainTimerCountdown.gameObject.SetActive(false);
        if(m_ninjaCountdown != null)
        {
            m_ninjaCountdown.gameObject.SetActive(true);
            m_ninjaCountdown.StartCounting();
        }
        if (m_resumeRestartPopup != null)
        {
            m_resumeRestartPopup.gameObject.SetActive(false);
        }

        Analytics.LogScreenName("ninja_countdown");
        m_lastScreenTime = System.DateTime.UtcNow;
    }

    /// <summary>
    /// Returns to the start screen: game music stops, menu music restarts and only the Start button
    /// stays visible. Restart and Escape also use this path.
    /// </summary>
    public void OnClick_NINJA()
    {
        if (m_music != null)
        {
            m_music.Stop();
        }
        if (m_musicMenu != null)
        {
            m_musicMenu.Play();
        }

        if (m_buttonStart != null)
            m_buttonStart.gameObject.SetActive(true);
        if (m_buttonStop != null)
            m_buttonStop.gameObject.SetActive(false);
        if (m_buttonNINJA != null)
            m_buttonNINJA.gameObject.SetActive(false);
        if (m_buttonPause != null)
            m_buttonPause.gameObject.SetActive(false);
        if (m_mainTimer != null)
            m_mainTimer.gameObject.SetActive(false);
        if (m_mainTimerCountdown != null)
            m_mainTimerCountdown.gameObject.SetActive(false);
        if (m_ninjaCountdown != null)
            m_ninjaCountdown.gameObject.SetActive(false);
        if (m_resumeRestartPopup != null)
        {
            m_resumeRestartPopup.gameObject.SetActive(false);
        }

        Analytics.LogScreenName("start");
        m_lastScreenTime = System.DateTime.UtcNow;
    }

    public void OnClick_Pause()
    {
        // The timer and the pause button stay visible. The flag alone freezes the timer's clock,
        // and the popup is shown on top.
        m_mainTimer.IsPaused = true;

        if (m_resumeRestartPopup != null)
        {
            m_resumeRestartPopup.gameObject.SetActive(true);
        }

        Analytics.LogScreenName("pause");
        m_lastScreenTime = System.DateTime.UtcNow;
    }

    public void OnClick_Resume()
    {
        // Unpausing shifts the timer's start time forward by the paused span. No screen is logged,
        // so m_lastScreenTime keeps the moment of the pause.
        m_mainTimer.IsPaused = false;

        if (m_resumeRestartPopup != null)
        {
            m_resumeRestartPopup.gameObject.SetActive(false);
        }
    }

    public void OnClick_Restart()
    {
        // IsPaused on the main timer stays true after this. OnClick_Start clears it at the next
        // start.
        OnClick_NINJA();
    }


    /// <summary>
    /// Called when the pre-game countdown has shown all its objects. It starts the game music and
    /// the main timer with m_secondsToCount seconds (40 by default), and shows the pause button.
    /// </summary>
    private void M_mainTimerCountdown_TimeoutEvent()
    {
        if (m_music != null)
        {
            m_music.Play();
        }

        if (m_buttonStart != null)
            m_buttonStart.gameObject.SetActive(false);
        if (m_buttonStop != null)
            m_buttonStop.gameObject.SetActive(false);
        if (m_buttonNINJA != null)
            m_buttonNINJA.gameObject.SetActive(false);
        if (m_buttonPause != null)
            m_buttonPause.gameObject.SetActive(true);
        if (m_mainTimer != null)
        {
            m_mainTimer.gameObject.SetActive(true);
            m_mainTimer.StartCounting(m_secondsToCount);
        }
        if (m_mainTimerCountdown != null)
            m_mainTimerCountdown.gameObject.SetActive(false);
        if (m_ninjaCountdown != null)
            m_ninjaCountdown.gameObject.SetActive(false);
        if (m_resumeRestartPopup != null)
        {
            m_resumeRestartPopup.gameObject.SetActive(false);
        }

        Analytics.LogScreenName("main_countdown");
        m_lastScreenTime = System.DateTime.UtcNow;
    }

    /// <summary>
    /// Called when the main timer passes its limit. It plays the end sound and leaves only the Stop
    /// button visible.
    /// </summary>
    private void M_mainTimer_TimeoutEvent()
    {
        if (m_mainTimerEndSound != null)
        {
            m_mainTimerEndSound.Play();
        }

        if (m_buttonStart != null)
            m_buttonStart.gameObject.SetActive(false);
        if (m_buttonStop != null)
            m_buttonStop.gameObject.SetActive(true);
        if (m_buttonNINJA != null)
            m_buttonNINJA.gameObject.SetActive(false);
        if (m_buttonPause != null)
            m_buttonPause.gameObject.SetActive(false);
        if (m_mainTimer != null)
            m_mainTimer.gameObject.SetActive(false);
        if (m_mainTimerCountdown != null)
            m_mainTimerCountdown.gameObject.SetActive(false);
        if (m_ninjaCountdown != null)
            m_ninjaCountdown.gameObject.SetActive(false);
        if (m_resumeRestartPopup != null)
        {
            m_resumeRestartPopup.gameObject.SetActive(false);
        }

        Analytics.LogScreenName("tab_to_ninja");
        m_lastScreenTime = System.DateTime.UtcNow;
    }

    /// <summary>
    /// The ninja countdown object stays active after its timeout. That is why Escape here still
    /// goes to OnClick_NINJA, and the NINJA button appears on top of it.
    /// </summary>
    private void M_ninjaCountdown_TimeoutEvent()
    {
        if (m_buttonNINJA != null)
            m_buttonNINJA.gameObject.SetActive(true);

        Analytics.LogScreenName("end_ninja");
        m_lastScreenTime = System.DateTime.UtcNow;
    }
}
