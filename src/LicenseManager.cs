/*
 * Checks at startup that the license file in streaming assets holds this device's identifier XORed
 * with the built-in key. When the file is missing or differs, it shows a Windows message box and
 * quits. The comparison is exact, so the file must contain nothing else, such as a trailing
 * newline.
 */
using System.Text;
using UnityEngine;

public class LicenseManager : MonoBehaviour {

    private string licensePath = "";
    static readonly string key = "LICENSE_KEY_PLACEHOLDER";

    void Start() {
        string appVersion = Application.version;
        string deviceID = SystemInfo.deviceUniqueIdentifier;

        licensePath = System.IO.Path.Combine(Application.streamingAssetsPath, "license.key");

        if (!System.IO.File.Exists(licensePath)) {
            string message = "License file not found!\n" + "Exaplan Version: " + appVersion + "\nID: " + deviceID + "\n\nPlease contact support@example.com.\n\nThe application will now shutdown.";
            System.Windows.Forms.MessageBox.Show(message, "License Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            Application.Quit();
            // Application.Quit does not end this method, so this return keeps it from going on to
            // read a file that does not exist.
            return;
        }

        string encryptedHW = EncryptDecrypt(deviceID);
        if (System.IO.File.ReadAllText(licensePath) == encryptedHW) {
            Debug.Log("License verified successfully!");
        }
        else {
            string message = "License verification failed!\n" + "Exaplan Version: " + appVersion + "\nID: " + deviceID + "\n\nPlease contact support@example.com.\n\nThe application will now shutdown.";
            System.Windows.Forms.MessageBox.Show(message, "License Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            Application.Quit();
        }
    }
    /// <summary>
    /// Uses the path set in Start, which is empty before Start runs.
    /// </summary>
    void GenerateLicene() {
        string encryptedHW = EncryptDecrypt(SystemInfo.deviceUniqueIdentifier);
        System.IO.File.WriteAllText(licensePath, encryptedHW);
        Debug.Log("License file generated at: " + licensePath);
    }

    public static string EncryptDecrypt(string input) {
        // Simple XOR encryption.
        StringBuilder output = new StringBuilder();
        for (int i = 0; i < input.Length; ++i) {
            // XOR is its own inverse, so running the output through again with the same key gives
            // the input back.
            output.Append((char)(input[i] ^ key[i % key.Length]));
        }
        return output.ToString();
    }
}
