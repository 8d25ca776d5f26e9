/*
 * Runs a round timer shown as m:ss in a Text. Each roundN method plays the ready sound, sets 40,
 * 50 or 60 seconds, shows the before object and disables the ninja button. Update counts down
 * every frame, and at zero it hides before and enables ninja again.
 */
using UnityEngine;
using UnityEngine.UI;

public class Audio : MonoBehaviour
{

    

    public AudioSource countdown1;
    public AudioSource ready;

    public int gameState = 0;
    public float timerRemaining = 1;
    public Text timertext;
    public Button ninja;
    public GameObject before;


    void Update()
    {
        // The time runs down only after the ready sound has finished, and stops at zero.
        if (!ready.isPlaying)
        {
            timerRemaining = Mathf.Max(0, timerRemaining - Time.deltaTime);

        }

        // With 65.4 s left, minutes is 1 and seconds is 5, so the text reads 1:05.
        int minutes = Mathf.FloorToInt(timerRemaining / 60);
        int seconds = Mathf.FloorToInt(timerRemaining - minutes * 60);
        timertext.text = string.Format("{0:0}:{1:00}", minutes, seconds);

        if (timerRemaining <= 0)
        {

            before.SetActive(false);
            ninja.enabled = true;
        }

    }

    public void GameOver()
    {

        countdown1.Play();


    }

    public void round1()
    {

        ready.Play();
        timerRemaining = 40;
        before.SetActive(true);
        ninja.enabled = false;

    }

    public void round2()
    {
        ready.Play();
        timerRemaining = 50;
        before.SetActive(true);
        ninja.enabled = false;
    }

    public void round3()
    {
        ready.Play();
        timerRemaining = 60;
        before.SetActive(true);
        ninja.enabled = false;
    }

     
}
