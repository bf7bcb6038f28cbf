/*
 * Builds one pooled news card from a NewsData entry. Initialize writes a relative posting time and
 * a trimmed, colour-tagged description. For a landscape image it starts a download behind a
 * spinning placeholder. The card is sized for the image first, then grown by the text height a
 * frame later. Clicking a shown card hands the post's link to the leave overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DG.Tweening;

public class NewsItem : BaseComponent, IPointerClickHandler {
    private float imageBackgroundOpacity = 0.55f;

    float _spawnYOffset = -5000f;
    float _spawnYOffsetAdd = 0f;
    float _spawnMoveTime = 0.3f;

    float _delaySpawnTime = 0.1f;

    public Image imageMask;
    public Image imageBackground;
    public RawImage image;
    public Image spinner;

    public Text timeLabel;
    public Text descriptionLabel;

    public SoundClip clickSound;

    private int _index;
    private int _totalIndex;

    private NewsData _data;

    /// <summary>
    /// This is set by ResizeWithText once the label height has been added to the card, and is read
    /// through reformatted.
    /// </summary>
    private bool _reformatted;

    private int _moveDirection;

    /// <summary>
    /// This is turned on in OnShow and off by DisableClick or Remove; OnPointerClick does nothing
    /// while it is false.
    /// </summary>
    private bool _enableClick;

    public bool reformatted { get { return _reformatted; } }

    /// <summary>
    /// Content is built only on the first call, while _data is null. Later calls keep the existing
    /// data and labels and only start another image load, which LoadImageInternal skips when a
    /// texture is already set.
    /// </summary>
    public void Initialize (NewsData data, int moveDirection, int totalIndex, int nIndex = -1) {
        if (this._data == null) {
            this._data = data;
            this._index = nIndex;
            this._totalIndex = totalIndex;

            this.timeLabel.text = FormatTime ();
            this.descriptionLabel.text = FormatDescription ();

            if (UseImage ()) {
                StartCoroutine (LoadImageInternal ());
            } else {
                this.image.gameObject.SetActive (false);
                this.spinner.gameObject.SetActive (false);
                this.imageBackground.gameObject.SetActive (false);
            }

            // A value of -1 means no index was passed, so the index comes from the data instead of
            // the argument stored above.
            if (nIndex == -1) {
                this._index = data.index;
            } else {
                this._index = nIndex;
            }

            // ResizeWithImage sets the height outright and ResizeWithText adds to it a frame
            // later. Run the other way round, the image sizing would overwrite the text growth.
            ResizeWithImage ();
            StartCoroutine (ResizeWithText ());
        } else {
            if (UseImage ())
                StartCoroutine (LoadImageInternal ());
        }
    }

    /// <summary>
    /// Hides the spinner and blocks clicks before despawning, so a pooled card ignores clicks until
    /// it is shown again.
    /// </summary>
    public void Remove () {
        this.spinner.gameObject.SetActive (false);
        DisableClick ();

        MainManager.instance.pool.Despawn (transform);
    }

    public void StartMove (int moveDirection) {
        Show ();
        SpawnMovement (moveDirection);
    }

    public void SetMoveDirection (int newDir) {
        this._moveDirection = newDir;
    }

    public void DisableClick () {
        this._enableClick = false;
    }

    protected override void OnShow () {
        this._enableClick = true;
    }

    protected override void OnHide () {
    }

    /// <summary>
    /// Turns the spinner 15 degrees about z each frame while it is active, so its speed follows the
    /// frame rate.
    /// </summary>
    private void Update () {
        if (this.spinner.IsActive ()) {
            Vector3 rotation = this.spinner.rectTransform.localEulerAngles;
            rotation.z += 15f;

            this.spinner.rectTransform.localEulerAngles = rotation;
        }
    }

    /// <summary>
    /// Picks the largest unit that has elapsed since the post time. At a day or more it shows a
    /// localized month name, the day and the year. Below a day it shows whole hours, minutes or
    /// seconds with the localized unit and "ago". Each result follows the localized "posted" text
    /// and is coloured bright yellow.
    /// </summary>
    string FormatTime () {
        DateTime postTime = this._data.time;
        DateTime now = DateTime.Now;

        string actual = this._data.time.ToString ();

        TimeSpan span = now - postTime;

        // Days is 0 in the later branches, so the Hours, Minutes and Seconds components equal the
        // total elapsed. For example, 90 minutes gives Hours 1, while 59 minutes gives Hours 0 and
        // Minutes 59. A post time later than now gives a negative span and lands in the seconds
        // branch.
        if (span.Days >= 1) {
            string month = string.Empty;

            switch (postTime.Month) {
                case 1:
                    month = Lingo.localization.Get ("main_news_month_label_january");
                    break;
                case 2:
                    month = Lingo.localization.Get ("main_news_month_label_february");
                    break;
                case 3:
                    month = Lingo.localization.Get ("main_news_month_label_march");
                    break;
                case 4:
                    month = Lingo.localization.Get ("main_news_month_label_april");
                    break;
                case 5:
                    month = Lingo.localization.Get ("main_news_month_label_may");
                    break;
                case 6:
                    month = Lingo.localization.Get ("main_news_month_label_june");
                    break;
                case 7:
                    month = Lingo.localization.Get ("main_news_month_label_july");
                    break;
                case 8:
                    month = Lingo.localization.Get ("main_news_month_label_august");
                    break;
                case 9:
                    month = Lingo.localization.Get ("main_news_month_label_september");
                    break;
                case 10:
                    month = Lingo.localization.Get ("main_news_month_label_october");
                    break;
                case 11:
                    month = Lingo.localization.Get ("main_news_month_label_november");
                    break;
                case 12:
                    month = Lingo.localization.Get ("main_news_month_label_december");
                    break;
            }

            string dateString = month + " " + postTime.Day + ", " + postTime.Year;
            actual = Lingo.localization.Get ("main_news_posted") + " " + UIUtil.GetColorText (dateString, ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT_HEX);
        } else if (span.Hours >= 1) {
            actual = Lingo.localization.Get ("main_news_posted") + " " + UIUtil.GetColorText (span.Hours + Lingo.localization.Get ("main_time_label_hours") + " " + Lingo.localization.Get ("main_time_label_ago"), ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT_HEX);
        } else if (span.Minutes >= 1) {
            actual = Lingo.localization.Get ("main_news_posted") + " " + UIUtil.GetColorText (span.Minutes + Lingo.localization.Get ("main_time_label_minutes") + " " + Lingo.localization.Get ("main_time_label_ago"), ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT_HEX);
        } else {
            actual = Lingo.localization.Get ("main_news_posted") + " " + UIUtil.GetColorText (span.Seconds + Lingo.localization.Get ("main_time_label_seconds") + " " + Lingo.localization.Get ("main_time_label_ago"), ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT_HEX);
        }

        return actual;
    }

    /// <summary>
    /// Drops the final space-separated word together with the space before it, then colours
    /// hashtags, links and mentions. The scan walks back from the last character until it meets a
    /// space. For "ab cd" (length 5), iIndex reaches 3 at the space and Remove(2, 3) leaves "ab".
    /// </summary>
    string FormatDescription () {
        string input = this._data.description;

        bool removeLink = false;

        int iIndex = 1;
        while (!removeLink) {
            if (input[input.Length - iIndex] == ' ') {
                removeLink = true;
            } else {
                iIndex++;
            }
        }

        input = input.Remove (input.Length - iIndex, iIndex);

        // Each pass works on the previous pass's output, so links and mentions are searched for in
        // text that already carries the hashtag colouring.
        input = FindAllHashtags (input);
        input = FindAllLinks (input);
        input = FindAllMentions (input);

        return input;
    }

    /// <summary>
    /// This uses the same scan as FindAllHashtags with '@' as the marker, and colours each mention
    /// light brown.
    /// </summary>
    string FindAllMentions (string input) {
        List<string> hashtags = new List<string> ();

        bool append = false;
        string newTag = string.Empty;
        char currentChar;

        foreach (char let in input) {
            currentChar = let;

            if (currentChar == '@') {
                newTag = currentChar.ToString ();
                append = true;
            } else if (currentChar == ' ') {
                if (append) {
                    append = false;

                    hashtags.Add (newTag);
                }
            } else {
                if (append) {
                    newTag += currentChar;
                }
            }
        }

        if (append) {
            hashtags.Add (newTag);
        }

        string output = input;

        foreach (string tag in hashtags) {
            output = output.Replace (tag, UIUtil.GetColorText (tag, ApplicationGlobals.COLOR_UI_BROWN_LIGHT_HEX));
        }

        return output;
    }

    /// <summary>
    /// Collects tags in one pass. A '#' starts a new tag, restarting any open one; a space ends it;
    /// a tag still open at the end of the string is kept. Only a space ends a tag, so in "#go! now"
    /// the tag is "#go!". Each tag is then replaced everywhere by its light-brown coloured form.
    /// </summary>
    string FindAllHashtags (string input) {
        List<string> hashtags = new List<string> ();

        bool append = false;
        string newTag = string.Empty;
        char currentChar;

        foreach (char let in input) {
            currentChar = let;

            if (currentChar == '#') {
                newTag = currentChar.ToString ();
                append = true;
            } else if (currentChar == ' ') {
                if (append) {
                    append = false;

                    hashtags.Add (newTag);
                }
            } else {
                if (append) {
                    newTag += currentChar;
                }
            }
        }

        if (append) {
            hashtags.Add (newTag);
        }

        string output = input;

        foreach (string tag in hashtags) {
            output = output.Replace (tag, UIUtil.GetColorText (tag, ApplicationGlobals.COLOR_UI_BROWN_LIGHT_HEX));
        }

        return output;
    }

    string FindAllLinks (string input) {

        List<string> links = new List<string> ();
        bool append = false;
        string newTag = string.Empty;
        string copy = input;

        bool checking = false;
        while (!checking) {
            if (copy.Contains ("http://")) {
                newTag = string.Empty;
                string copyCut = copy.Substring (copy.IndexOf ("http://"));
                append = true;

                char currentChar;
                foreach (char let in copyCut) {
                    currentChar = let;

                    if (currentChar == ' ' || currentChar == ')') {
                        append = false;

                        links.Add (newTag);
                        copy = copy.Remove (copy.IndexOf (newTag), newTag.Length);
                        newTag = string.Empty;
                    } else {
                        if (append) {
                            newTag += currentChar;
                        }
                    }
                }

                // A link that runs to the end of the string meets no terminator, so it is added
                // here after the scan.
                if (newTag != string.Empty) {
                    links.Add (newTag);
                    copy = copy.Remove (copy.IndexOf (newTag), newTag.Length);
                    append = false;
                }

            } else if (copy.Contains ("https://")) {
                newTag = string.Empty;
                string copyCut = copy.Substring (copy.IndexOf ("https://"));
                append = true;

                char currentChar;
                foreach (char let in copyCut) {
                    currentChar = let;

                    if (currentChar == ' ' || currentChar == ')') {
                        append = false;

                        links.Add (newTag);
                        copy = copy.Remove (copy.IndexOf (newTag), newTag.Length);
                        newTag = string.Empty;
                    } else {
                        if (append) {
                            newTag += currentChar;
                        }
                    }
                }

                if (newTag != string.Empty) {
                    links.Add (newTag);
                    copy = copy.Remove (copy.IndexOf (newTag), newTag.Length);
                    append = false;
                }

            } else {
                checking = true;
            }
        }

        string output = input;

        // The post's hyperlink is cut out of the visible text rather than coloured, so a collected
        // link equal to it finds nothing left to replace.
        if (!string.IsNullOrEmpty (this._data.hyperlink))
            output = output.Replace (this._data.hyperlink, string.Empty);

        foreach (string tag in links) {
            // Skips the empty entries added by extra terminators, because string.Replace throws on
            // an empty search string.
            if (tag != string.Empty)
                output = output.Replace (tag, UIUtil.GetColorText (tag, ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT_HEX));
        }

        return output;
    }

    string CleanTweetEnd (string input) {
        bool done = false;
        int checkIndex = input.Length - 1;
        int debugIndex = 0;

        while (!done) {
            if (input[checkIndex] == ' ' || input[checkIndex] == '\n' || input[checkIndex] == '\t' || input[checkIndex] == '\r') {
                input = input.Remove (checkIndex);
                checkIndex--;
            } else {
                Debug.Log (input + " : " + input[checkIndex].ToString ());
                done = true;
            }

            if (checkIndex == 0)
                done = true;
        }

        return input;
    }

    /// <summary>
    /// An image is used only when the data names one and it is at least as wide as it is tall;
    /// portrait images are left out.
    /// </summary>
    bool UseImage () {
        if (this._data.image != string.Empty) {
            if (this._data.imageSize.x < this._data.imageSize.y)
                return false;
            else
                return true;
        } else
            return false;
    }

    void RevertSizeText () {
        rectTransform.SetHeight (rectTransform.GetHeight () - this.descriptionLabel.GetRectHeight () - 120f);
        this.imageMask.SetY (this.imageMask.rectTransform.anchoredPosition.y + this.descriptionLabel.GetRectHeight ());
    }

    /// <summary>
    /// Scales the image to the mask's width and sets the card height from the result. For a
    /// 600-wide mask and a 1200×800 image, the scale is 0.5 and the image is 600×400. With a
    /// 300-high mask, the 100-unit overflow is halved into a y offset of 50 and the card is 300 +
    /// 90 = 390 high. Without overflow, the card is the scaled height plus 90.
    /// </summary>
    void ResizeWithImage () {
        if (UseImage ()) {
            float newImageScale = this.imageMask.GetWidth () / this._data.imageSize.x;

            Vector2 newSize = this._data.imageSize * newImageScale;

            this.image.SetDimensions (newSize.x, newSize.y);

            if (newSize.y > this.imageMask.GetHeight ()) {
                float offset = (newSize.y - this.imageMask.GetHeight ()) / 2f;

                this.image.SetPosition (0, offset);

                rectTransform.SetHeight (this.imageMask.GetHeight () + 90f);
            } else {
                rectTransform.SetHeight (newSize.y + 90f);
            }

            // The image starts fully transparent; LoadImageInternal fades it in once the download
            // finishes.
            Color temp = image.color;
            temp.a = 0f;
            image.color = temp;

            this.imageBackground.SetPosition (0f, this.image.GetPosition ().y);
            this.imageBackground.SetDimensions (newSize.x, newSize.y);

            // Places the spinner a third of the backdrop's height below the backdrop's y position
            // and makes it visible.
            this.spinner.SetPosition (0, this.imageBackground.GetPosition ().y - (this.imageBackground.GetHeight () / 3f));
            this.spinner.Show ();
            this.spinner.SetAlpha (1f);
            this.imageBackground.gameObject.SetActive (true);
        } else {
            rectTransform.SetHeight (35f);
        }
    }

    void RevertSizeImage () {
        if (UseImage ()) {
            float newImageScale = this.imageMask.GetWidth () / this._data.imageSize.x;

            Vector2 newSize = this._data.imageSize * newImageScale;

            if (newSize.y > this.imageMask.GetHeight ()) {
                float offset = (newSize.y - this.imageMask.GetHeight ()) / 2f;

                this.image.SetPosition (0, 0f);

                rectTransform.SetHeight (rectTransform.GetHeight () - this.imageMask.GetHeight () - 90f);
            } else {
                rectTransform.SetHeight (rectTransform.GetHeight () - newSize.y - 90f);
            }
        } else {
            rectTransform.SetHeight (rectTransform.GetHeight () - 35f);
        }
    }

    void UndoFormatting () {
        RevertSizeImage ();
        RevertSizeText ();

        this._reformatted = false;
    }

    /// <summary>
    /// Downloads the image only if no texture is loaded yet, showing the backdrop and spinner
    /// during the request. It then shows the decoded texture with a half-second fade and hides the
    /// spinner.
    /// </summary>
    IEnumerator LoadImageInternal () {
        if (this.image.texture == null) {
            this.imageBackground.Show ();
            this.spinner.Show ();

            WWW imageDownload = new WWW (this._data.image);

            yield return imageDownload;

            // The 1×1 size is only a starting size; LoadImageIntoTexture replaces the texture's
            // size and contents with the downloaded image.
            Texture2D imageHolder = new Texture2D (1, 1);

            imageDownload.LoadImageIntoTexture (imageHolder);

            this.image.gameObject.SetActive (true);

            this.image.texture = imageHolder;
            this.image.DOFade (1f, 0.5f).SetEase (Ease.OutQuad);

            this.spinner.Hide ();
        }
    }

    /// <summary>
    /// Unity does not wait on a yielded bool, so the coroutine simply resumes on the next frame.
    /// This gives layout a frame to size the label before its height is read. The card then grows
    /// by the label height plus 120, and the image mask moves down by the label height.
    /// </summary>
    IEnumerator ResizeWithText () {
        yield return this.descriptionLabel.GetRectHeight () > 0f;

        rectTransform.SetHeight (rectTransform.GetHeight () + this.descriptionLabel.GetRectHeight () + 120f);
        this.imageMask.SetY (this.imageMask.rectTransform.anchoredPosition.y - this.descriptionLabel.GetRectHeight ());

        this._reformatted = true;
    }

    void SpawnMovement (int dir) {
    }

    IEnumerator WaitAndMove (Vector3 targetPos) {
        if (this._moveDirection > 0)
            yield return new WaitForSeconds (this._delaySpawnTime * this._index);
        else
            yield return new WaitForSeconds (this._delaySpawnTime * this._totalIndex - this._index);

        rectTransform.DOLocalMove (targetPos, this._spawnMoveTime, false).SetEase (Ease.OutExpo);
    }

    public void OnPointerClick (PointerEventData data) {
        if (this._enableClick)
            OpenNewsURL ();
    }

    /// <summary>
    /// Plays the click sound if one is set. It then passes the post's hyperlink to the leave
    /// overlay, or the data's url when the hyperlink is empty, and shows the overlay.
    /// </summary>
    void OpenNewsURL () {

        if (this.clickSound != null)
            this.clickSound.Play ();

        if (this._data.hyperlink != string.Empty) {
            ApplicationManager.instance.ui.leave.SetURL (this._data.hyperlink);
            ApplicationManager.instance.ui.leave.Show ();
        } else {
            ApplicationManager.instance.ui.leave.SetURL (this._data.url);
            ApplicationManager.instance.ui.leave.Show ();
        }

        ApplicationManager.instance.ui.footer.Disable ();
    }
}
