/*
 * Times a run across scene loads and records it through TimerReader. Loading any scene other than
 * the menu, the loading screen or the end screen restarts the clock from that load. Reaching the
 * end screen stops it, shows the stored and new times, then writes the new one. Holding A, N, D
 * and Y together skips that save for the run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TimerScript : MonoBehaviour {

    public UnityEngine.UI.Text[] scores;
    GameObject score;

    float timeStart;
    float timeScore;
    bool keepTrack = false;
    bool sent = false;
    bool dontSave = false;

    void Start() {
        score = GameObject.Find("Scores");
        if (score != null) {
            score.SetActive(false);
        }
    }

    private void Awake() {
        // Subscribing here lets OnLoad see scene loads, and OnDestroy removes the handler so a
        // destroyed timer is not called.
        SceneManager.sceneLoaded += OnLoad;
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Q)) {
            TimerReader.WriteTimes(timeScore);
        }
        if (Input.GetKeyDown(KeyCode.W)) {
            Debug.Log("Top time: " + TimerReader.ReadTimes(true)[0] + "\nPrevious time: " + TimerReader.ReadTimes(true)[1]);
        }

        if (keepTrack) timeScore = Time.time - timeStart;

        if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.N) && Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.Y) && !sent) {
            sent = true;
            dontSave = true;
        }
    }

    void OnDestroy() => SceneManager.sceneLoaded -= OnLoad;

    void OnLoad(Scene scene, LoadSceneMode mode) {
        if (scene.name == "GDCMenu") {
            if (score != null) score.SetActive(false);
        } else if (scene.name == "ThanksForPlaying") {
            keepTrack = false;
            if (!dontSave) {
                Debug.Log("You got time " + timeScore);
                if (score != null) score.SetActive(true);

                // Reading before WriteTimes shows the best and previous times as they stood before
                // this run.
                scores[0].text = TimerReader.ReadTimes()[0];
                scores[1].text = TimerReader.ReadTimes()[1];
                scores[2].text = TimerReader.TimeToString(timeScore);

                TimerReader.WriteTimes(timeScore);
            }
        } else if (scene.name != "LoadingScene") {
            keepTrack = true;
            dontSave = false;
            sent = false;
            timeStart = Time.time;
        }
    }
}
