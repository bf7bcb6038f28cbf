/*
 * Shares an editor level as text together with a screenshot. ShareLevelNative starts a coroutine
 * that captures the screen to a fixed file name, waits a second, and passes the level string and
 * image path to Share. Share then opens the Android share chooser the same way as in NativeShare.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class NativeShareEditor : MonoBehaviour
{
    public static NativeShareEditor Instance;

    private void Awake()
    {
        // Each Awake overwrites Instance, so the last NativeShareEditor to wake up is the one
        // reached through Instance.
        Instance = this;
    }

    public void ShareLevelNative(string levelString)
    {
        StartCoroutine(ShareLevelNativeCoroutine(levelString));
    }

    IEnumerator ShareLevelNativeCoroutine(string levelString)
    {
        string screenshotName = "PirateRound.png";
        // On mobile, CaptureScreenshot puts a bare file name under persistentDataPath, while on
        // other platforms the full path is given. Either way the file ends up at the path built
        // below.
        if (Application.isMobilePlatform)
        {
            Application.CaptureScreenshot(screenshotName);
            yield return null;
        }
        else
        {
            Application.CaptureScreenshot(Application.persistentDataPath + "/" + screenshotName);
            yield return null;
        }
        // Waits one second so the screenshot can be written before its path is shared.
        yield return new WaitForSeconds(1f);
        string screenShotPath = Application.persistentDataPath + "/" + screenshotName;
        Share(levelString, screenShotPath, "", "");

    }

    public void Share(string shareText, string imagePath, string url, string subject = "")
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("setType", "image/png");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
        currentActivity.Call("startActivity", chooser);
    }
}
