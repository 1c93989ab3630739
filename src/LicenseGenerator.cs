/*
 * Writes a license file for one machine. GenerateHWID fills the ID field with this device's
 * identifier, and GenerateLicene XORs that field's text with the typed key and saves the result
 * under the application data path.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Text;

public class LicenseGenerator : MonoBehaviour {

    public InputField hardwareIDfield;
    public InputField encryptKeyfield;
    public Text log;
    private string key;
    private string licensePath = "";

    void Start() {
        licensePath = Application.dataPath + "/license.key";
        Screen.SetResolution(600, 250, false);
    }
    public void GenerateHWID() {
        string deviceID = SystemInfo.deviceUniqueIdentifier;
        hardwareIDfield.text = deviceID;
    }

    public void GenerateLicene() {
        key = encryptKeyfield.text;
        string encryptedLicense = EncryptDecrypt(hardwareIDfield.text);
        File.WriteAllText(licensePath, encryptedLicense);
        log.text = "Saved: " + licensePath;
    }

    private string EncryptDecrypt(string input) {
        // Simple XOR encryption.
        StringBuilder output = new StringBuilder();
        for (int i = 0; i < input.Length; ++i) {
            // The key repeats over the input: with a 3-character key, input characters 0 to 4 use
            // key characters 0, 1, 2, 0, 1, and an empty key makes the modulo throw.
            output.Append((char)(input[i] ^ key[i % key.Length]));
        }
        return output.ToString();
    }
}
