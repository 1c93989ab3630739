/*
 * Keeps a playlist of file paths that can be shown on the floor. Each added path gets a
 * MediaItemUI row, and PlayFile sends video extensions to the VideoPlayer and everything else to
 * an image texture on the floor material. The list is stored in PlayerPrefs as one '|'-joined
 * string. It is read back in Start and written only when the application quits, so removals made
 * during a session are saved at that point.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Video;

public class MediaPlayer : MonoBehaviour {
    public Renderer floorRenderer;
    public VideoPlayer videoPlayer;
    public GameObject mediaItemPrefab;

    private bool isPlayingVideo;
    private Texture2D playedImage;
    public GameObject playlistContent;

    List<string> mediaPaths = new List<string>();
    List<MediaItemUI> playlistUIItems = new List<MediaItemUI>();


    void Start() {
        LoadPlaylist();
        // Prepare is asynchronous, so playback starts from this handler once preparation
        // completes, not in PlayFile.
        videoPlayer.prepareCompleted += OnVideoPrepared;
    }

    public void browseMedia() {
        var path = SFB.StandaloneFileBrowser.OpenFilePanel("Title", "", "", false);
        if (path.Length == 0) return;

        AddMediaToPlaylist(path[0]);
    }

    void AddMediaToPlaylist(string filePath) {
        mediaPaths.Add(filePath);
        MediaItemUI mediaItemUI = Instantiate(mediaItemPrefab, playlistContent.transform).GetComponent<MediaItemUI>();
        mediaItemUI.Initialize(filePath);
        playlistUIItems.Add(mediaItemUI);
    }

    bool IsVideoFile(string path) {
        // Lowercased so "CLIP.MP4" matches too; any other extension is treated as an image.
        path = path.ToLowerInvariant();
        return path.EndsWith(".mp4") || path.EndsWith(".mov") || path.EndsWith(".avi");
    }

    void OnVideoPrepared(VideoPlayer vp) {
        vp.Play();
    }

    void PlayImage(string path) {
        isPlayingVideo = false;
        Texture2D texture = LoadImageFromFile(path);
        if (texture != null) {
            // The old texture is destroyed only after the new one has loaded, so a failed load
            // leaves the current image showing.
            Destroy(playedImage);
            floorRenderer.material.mainTexture = playedImage = texture;
        }
    }

    Texture2D LoadImageFromFile(string path) {
        if (!File.Exists(path)) return null;
        byte[] imageBytes = File.ReadAllBytes(path);
        // The 2×2 size is a placeholder that LoadImage replaces with the file's dimensions; on
        // failure the texture is destroyed so it does not linger.
        Texture2D texture = new Texture2D(2, 2);
        if (texture.LoadImage(imageBytes)) {
            return texture;
        }
        Destroy(texture);
        return null;
    }

    public void PlayFile(string path) {
        // Stopped first so a running video ends before the new file starts.
        videoPlayer.Stop();
        if (IsVideoFile(path)) {
            videoPlayer.url = path;
            videoPlayer.Prepare();
            isPlayingVideo = true;
        }
        else {
            PlayImage(path);
        }
    }

    public void Stop() {
        videoPlayer.Stop();
    }


    public void DeleteFile(string path) {
        mediaPaths.Remove(path);
    }

    void SavePlaylist() {
        // Combine the media paths with a chosen delimiter, e.g., "|"
        string combinedPaths = string.Join("|", mediaPaths);

        // Save the combined paths to PlayerPrefs
        PlayerPrefs.SetString("MediaPlaylist", combinedPaths);
        PlayerPrefs.Save();
    }

    void LoadPlaylist() {
        if (PlayerPrefs.HasKey("MediaPlaylist")) {
            // Load the combined paths from PlayerPrefs and split it into the mediaPaths list
            string combinedPaths = PlayerPrefs.GetString("MediaPlaylist");
            string[] pathsArray = combinedPaths.Split('|');

            foreach (string path in pathsArray) {
                // Empty entries are skipped because an empty list saves as "", which splits into
                // one empty string.
                if (string.IsNullOrEmpty(path)) continue;
                AddMediaToPlaylist(path);
            }
        }
    }
    void OnApplicationQuit() {
        SavePlaylist();
    }


}
