/*
 * Captures a share image of a prize or card and hands it to the Android share sheet. ShareScreen
 * fills in the labels, star colors and optional card sprite, renders the share camera into a
 * screen-sized render texture, and crops a centered square of it into a PNG under
 * persistentDataPath. Only on mobile platforms does it call Share. After that it clears the card,
 * releases the render texture and deactivates itself. Share builds an Android send intent with the
 * image file and text and opens a chooser.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class NativeShare : MonoBehaviour
{
    public CardItem3D cardItem;

    public Camera nativeShareCamera;

    public Text typeLabel;
    public Text nameLabel;


    public Image starBurst1;
    public Image starBurst2;

    public RectTransform content;
    public RectTransform card;
    public Image cardImage;
    GameObject clonedPrized;

    public void ShareCardNative(Card cardToShare)
    {
    }

    public IEnumerator ShareScreen(string name, string type, Color starBurstColor1, Color starBurstColor2, Sprite cardSprite = null)
    {
        // The render texture matches the screen so the camera renders at the same layout
        // resolution as the UI.
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        nativeShareCamera.targetTexture = rt;
        gameObject.SetActive(true);
        nameLabel.text = name;
        typeLabel.text = type;
        
        starBurst1.color = starBurstColor1;

        starBurst2.color = starBurstColor2;
        if (cardSprite != null)
        {
            card.gameObject.SetActive(true);
            cardImage.sprite = cardSprite;
        }

        // Waits for the end of the frame so the new labels, colors and sprite are laid out before
        // the camera renders.
        yield return new WaitForEndOfFrame();
        // The texture is square, Screen.width on each side, so only a centered square of the
        // render is kept.
        Texture2D screenShot = new Texture2D(Screen.width, Screen.width, TextureFormat.RGB24, false);
        nativeShareCamera.Render();
        RenderTexture.active = rt;
        // Centers the square vertically: on a 1080x1920 screen, positionY = 960 - 540 = 420, so
        // rows 420 to 1500 are read.
        float positionY = (Screen.height / 2f - (Screen.width / 2f));
        screenShot.ReadPixels(new Rect(0, positionY, Screen.width, Screen.width), 0, 0);
        byte[] bytes = screenShot.EncodeToPNG();

        // A random number in the file name keeps each share in its own file.
        int imageFileNumber = Random.Range(0, int.MaxValue);
        string screenShotPath = Application.persistentDataPath + "/share-" + imageFileNumber + ".png";
        System.IO.File.WriteAllBytes(screenShotPath, bytes);

        // Waits one second after writing the file before starting the share intent.
        yield return new WaitForSeconds(1f);
        if (Application.isMobilePlatform)
        {
            Share(Lingo.localization.Get("application_native_share_message"), screenShotPath, "", "");
        }

        // Resets the card, camera target and active render texture before destroying the render
        // texture, so nothing still points at it.
        cardImage.sprite = null;
        card.gameObject.SetActive(false);
        nativeShareCamera.targetTexture = null;
        RenderTexture.active = null;
        Object.Destroy(rt);
        gameObject.SetActive(false);
    }

    private IEnumerator ShareCardNativeCoroutine(Card cardToShare)
    {
        yield return new WaitForEndOfFrame();
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        nativeShareCamera.targetTexture = rt;
        Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        nativeShareCamera.Render();
        RenderTexture.active = rt;
        // This path captures the whole screen rather than a square, and it names the file after
        // the card's id.
        screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        nativeShareCamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        byte[] bytes = screenShot.EncodeToPNG();
        string screenShotPath = Application.persistentDataPath + "/card" + cardToShare.cardId + ".png";
        System.IO.File.WriteAllBytes(screenShotPath, bytes);

        yield return new WaitForSeconds(1);
        if (Application.isMobilePlatform)
        {
            Share("#UnchartedFortuneHunter", screenShotPath, "", "");
        }
        cardItem.Hide();
        this.gameObject.SetActive(false);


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
