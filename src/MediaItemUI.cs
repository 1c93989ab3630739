/*
 * One playlist row. Initialize stores the path and wires the buttons, and each button forwards to
 * the MediaPlayer on the object named "Manager".
 */
using UnityEngine;
using UnityEngine.UI;

public class MediaItemUI : MonoBehaviour {
    public Text fileNameText;
    public Button playButton;
    public Button stopButton;
    public Button deleteButton;
    MediaPlayer mediaPlayer;
    string mediaPath;

    public void Start() {
        mediaPlayer = GameObject.Find("Manager").GetComponent<MediaPlayer>();
    }

    public void Initialize(string filePath) {
        mediaPath = filePath;
        fileNameText.text = System.IO.Path.GetFileName(filePath);
        playButton.onClick.AddListener(OnPlayClicked);
        stopButton.onClick.AddListener(OnStopClicked);
        deleteButton.onClick.AddListener(OnDeleteClicked);
    }

    void OnPlayClicked() {
        mediaPlayer.PlayFile(mediaPath);
    }

    void OnStopClicked() {
        mediaPlayer.Stop();
    }

    void OnDeleteClicked() {
        // Removes the first matching path from the player's list, so with duplicates the other
        // rows keep their entries. The row itself is then destroyed.
        mediaPlayer.DeleteFile(mediaPath);
        Destroy(gameObject); // Delete the UI item when the delete button is pressed
    }
}
