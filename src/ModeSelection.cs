/*
 * Loads a scene chosen from a dropdown: options 0 and 1 each open their own scene, and other
 * indices do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ModeSelection : MonoBehaviour {
    public Dropdown modeDropdown;

    void Start() {
        // The handler reads the dropdown's value, which equals the event's argument.
        modeDropdown.onValueChanged.AddListener((modeIndex) => OnModeSelected(modeDropdown.value));
    }

    private void OnModeSelected(int modeIndex) {
        switch (modeIndex) {
            case 0:
                SceneManager.LoadScene("LORRINEX_scene"); // Play Exaplan shortcut mode
                break;
            case 1:
                SceneManager.LoadScene("Media_scene");
                break;
        }
    }

}
