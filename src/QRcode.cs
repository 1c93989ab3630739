using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.QrCode;


public class QRcode : MonoBehaviour
{
    public RawImage QR;
    public Text DebugText; 
    /// <summary>
    /// Frame counter that throttles QR regeneration to once every 100 frames, because encoding a
    /// code allocates a new texture each time; the one it replaces is destroyed.
    /// </summary>
    int frameCounter=1;
    private static Color32[] Encode(string textForEncoding, int width, int height)
    {
        var writer = new BarcodeWriter
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions
            {
                Height = height,
                Width = width
            }
        };
        return writer.Write(textForEncoding);
    }

    public Texture2D generateQR(string text)
    {
            // creating texture
        var encoded = new Texture2D(256, 256);
        //encoding
        var color32 = Encode(text, encoded.width, encoded.height);
        // The 256×256 texture size matches the pixel count returned by Encode, which SetPixels32
        // requires.
        encoded.SetPixels32(color32);
        encoded.Apply();
        return encoded;
    }

    // Start is called before the first frame update
    void Start()
    {
        QR.texture = generateQR("0.00, 0.00, 0.00");
    }

    // Update is called once per frame
    void Update()
    {
        // The text label updates every frame, but the QR code only updates when the counter is
        // reached.
        DebugText.text = "position (x,y,z) = "+transform.localPosition.ToString();
        if(frameCounter%100==0){
        frameCounter=0;
        Destroy(QR.texture);
        QR.texture = generateQR(transform.localPosition.ToString());
        }
        frameCounter++;
    }
}
