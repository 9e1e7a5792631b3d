using System.IO;
using UnityEngine;

public class ScreenCaptureService : SingletonAsComponent<ScreenCaptureService>
{
    public const string FILENAME = "deathcapture.png";
    private string FILEPATH;

    /// <summary>
    /// Stays -1 until the first capture, so before then only key -1 can match.
    /// </summary>
    private int screenshotKey = -1;

    public static new ScreenCaptureService Instance {
        get {
            return _Instance;
        }
    }

    private void Start() {
        FILEPATH = Application.dataPath;
        FILEPATH = Path.Combine(FILEPATH, FILENAME);
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Only one capture is kept. Each call overwrites the file and the key, so only the latest
    /// death's key returns a sprite.
    /// </summary>
    public void CaptureScreenshot(int _key) { // The key is to identify the screenshot with the corresponding death
        screenshotKey = _key;
        ScreenCapture.CaptureScreenshot(Path.Combine(Application.dataPath, FILENAME));
    }

    /// <summary>
    /// A key is needed to compare with the given one in order to only return the right one,
    /// ensuring there won't be false positives in the UI.
    /// </summary>
    public Sprite GetScreenCaptureAsSprite(int _key) { 
        if (_key != screenshotKey) {
            return null;
        }

        // Sprite is built at 100 pixels per unit with a full-rect mesh.
        return FileToAssetConverter.LoadNewSprite(FILEPATH, 100f, SpriteMeshType.FullRect);
    }

    /// <summary>
    /// Loads by file name with no key check.
    /// </summary>
    public Sprite GetScreenCaptureAsSprite(string _fileName) {
        return FileToAssetConverter.LoadNewSprite(Path.Combine(Application.dataPath, _fileName), 100f, SpriteMeshType.FullRect);
    }
}
