/*
 * Turns one raw tweet record, a JSON-formatted string, into cached fields by slicing the text
 * between known key names instead of using a JSON parser. The constructor runs each extractor once
 * and the getters only return the stored results. Most extractors take the text from one key up to
 * the key that follows it, then trim a fixed count for the key with its quote, colon and quote,
 * and for the quote, comma and quote that close the value. Order matters: GetHyperlink reads
 * _description, so GetDescription must run before it. A missing key other than media_url makes
 * IndexOf return -1, and Substring then throws from the constructor.
 */
using UnityEngine;
using System;

public class NewsData {

    private string _data;
    private string _image;
    private string _description;
    private string _url;
    private string _hyperlink;
    private int _index;
    private DateTime _time;
    private Vector2 _imageSize;

    public NewsData(string data) {
        _data = data;
        _image = this.GetImage();
        _imageSize = this.GetImageSize();
        _description = this.GetDescription();
        _time = this.GetTime();
        _url = this.GetURL();
        _hyperlink = this.GetHyperlink();
    }

    public string image {
        get { return _image; }
    }

    public Vector2 imageSize {
        get { return _imageSize; }
    }

    public string description {
        get { return _description; }
    }

    public DateTime time {
        get { return _time; }
    }

    public string url {
        get { return _url; }
    }

    public string hyperlink {
        get { return _hyperlink; }
    }

    public int index {
        get { return _index; }
    }

    //Should just be from the end of "media_url:" to the end of ".jpg"
    string GetImage() {

        string image = string.Empty;
        if (_data.Contains("media_url")) {

            string sub = _data.Substring(_data.IndexOf("media_url"));
            // The value's length is the difference between the tail starting at media_url and the
            // tail starting at media_url_https.
            string sub2 = _data.Substring(_data.IndexOf("media_url_https"));
            int subLength = sub.Length - sub2.Length;
            image = _data.Substring(_data.IndexOf("media_url"), subLength);
            image = image.Remove(0, 12);
            image = image.Remove(image.Length - 3, 3);
            image = image.Replace("\\/", "/");
            image += ":large";

        }

        return image;
    }

    /// <summary>
    /// Reads the width and height listed under the first "large" after media_url, and returns zero
    /// for both when there is no media_url. Height comes from the span between "large" and
    /// "resize", and width from the span between "large" and the first "h". Each keeps the text
    /// after its key letter, minus 3 leading and 2 trailing characters. For
    /// large":{"w":768,"h":1024,"resize" the spans reduce to h":1024," and w":768,", which give
    /// 1024 and 768.
    /// </summary>
    Vector2 GetImageSize() {

        Vector2 imageSize = Vector2.zero;
        if (_data.Contains("media_url")) {

            string mediaSubstring = _data.Substring(_data.IndexOf("media_url"));
            string largeSubstring = mediaSubstring.Substring(mediaSubstring.IndexOf("large"));
            string resizeSubstring = largeSubstring.Substring(largeSubstring.IndexOf("resize"));
            int largeLength = largeSubstring.Length - resizeSubstring.Length;
            largeSubstring = mediaSubstring.Substring(mediaSubstring.IndexOf("large"), largeLength);
            string hSubstring = largeSubstring.Substring(largeSubstring.IndexOf("h"));
            hSubstring = hSubstring.Remove(0, 3);
            hSubstring = hSubstring.Remove(hSubstring.Length - 2, 2);
            imageSize.y = float.Parse(hSubstring);

            mediaSubstring = _data.Substring(_data.IndexOf("media_url"));
            string largeSubstring2 = mediaSubstring.Substring(mediaSubstring.IndexOf("large"));
            string hSubstring2 = largeSubstring2.Substring(largeSubstring2.IndexOf("h"));
            int largeLength2 = largeSubstring2.Length - hSubstring2.Length;
            largeSubstring2 = mediaSubstring.Substring(mediaSubstring.IndexOf("large"), largeLength2);
            string wSubstring = largeSubstring2.Substring(largeSubstring2.IndexOf("w"));
            wSubstring = wSubstring.Remove(0, 3);
            wSubstring = wSubstring.Remove(wSubstring.Length - 2, 2);
            imageSize.x = float.Parse(wSubstring);

        }

        return imageSize;
    }

    //Text of twitter post
    string GetDescription() {

        string description = string.Empty;

        // The 7 characters stripped are the key "text" plus quote, colon and quote. The escape
        // unwinding that follows turns JSON escapes for slash, newline, quote and the &amp; entity
        // back into plain characters.
        string sub = _data.Substring(_data.IndexOf("text"));
        // The text ends where the tweetUrl key begins, so the 3 characters dropped at the end are
        // the closing quote, comma and opening quote before it.
        string sub2 = _data.Substring(_data.IndexOf("tweetUrl"));
        int subLength = sub.Length - sub2.Length;
        description = _data.Substring(_data.IndexOf("text"), subLength);
        description = description.Remove(0, 7);
        description = description.Remove(description.Length - 3, 3);
        description = description.Replace("\\/", "/");
        description = description.Replace("\\n", "\n");
        description = description.Replace("&amp;", "&");
        description = description.Replace("\\\"", "\"");

        return description;
    }

    //Returns when the twitter post was made
    DateTime GetTime() {

        DateTime time = DateTime.Now;

        string timeAsString = string.Empty;

        // created_at runs up to the text key. Removing 13 drops created_at with its quote, colon
        // and quote, and the final 3 drop the quote, comma and quote before text.
        string sub = _data.Substring(_data.IndexOf("created_at"));
        string sub2 = _data.Substring(_data.IndexOf("text"));
        int subLength = sub.Length - sub2.Length;
        timeAsString += _data.Substring(_data.IndexOf("created_at"), subLength);

        timeAsString = timeAsString.Remove(0, 13);
        timeAsString = timeAsString.Remove(timeAsString.Length - 3, 3);

        string day = timeAsString.Substring(0, 3);          //Eg Mon, Tue
        string month = timeAsString.Substring(4, 3);        //Eg Jan, Feb
        string year = timeAsString.Substring(timeAsString.Length - 4, 4);       //Eg 2014
        string DD = timeAsString.Substring(8, 2);           //Eg 08, 21
        string time2 = timeAsString.Substring(11, 8);       //The time
        // The input is expected in Twitter's layout, such as Mon Jan 08 12:34:56 +0000 2014, and
        // is rebuilt as Mon, 08 Jan 2014 12:34:56 GMT. The offset field is never read, so the time
        // is always taken as GMT, and DateTime.Parse converts it to local time.
        string parseDateAsString = day + ", " + DD + " " + month + " " + year + " " + time2 + " " + "GMT";
        time = DateTime.Parse(parseDateAsString);

        return time;
    }

    //Gets the url for the twitter post
    string GetURL() {

        string URL = string.Empty;

        string sub = _data.Substring(_data.IndexOf("tweetUrl"));
        // Searching for "extra" from the tweetUrl position skips any earlier "extra", such as one
        // inside the tweet text, which comes before tweetUrl.
        string sub2 = _data.Substring(_data.IndexOf("extra", _data.IndexOf("tweetUrl")));
        int subLength = sub.Length - sub2.Length;
        URL = _data.Substring(_data.IndexOf("tweetUrl"), subLength);
        // Removing 11 drops tweetUrl with its quote, colon and quote, and the final 3 are the
        // quote, comma and quote before extra.
        URL = URL.Remove(0, 11);
        URL = URL.Remove(URL.Length - 3, 3);
        URL = URL.Replace("\\/", "/");

        return URL;
    }

    /// <summary>
    /// Builds the first link containing "://t.co" from the description text. It scans back to the
    /// nearest 'h' to find the "http" start, then forward to a space, '#', newline, ')' or the end
    /// of the text. If no 'h' precedes "t.co", the back scan goes below index 0 and throws.
    /// </summary>
    string GetHyperlink() {

        string hyperlink = string.Empty;
        if (_description.Contains("://t.co")) {

            bool hyperlinkStartDetected = false;
            int index = 1;
            while (!hyperlinkStartDetected) {

                // index counts back from the colon of "://t.co" to the nearest 'h'; for https that
                // is 5 places back.
                if (_description[_description.IndexOf("://t.co") - index] == 'h') {
                    hyperlinkStartDetected = true;
                    continue;
                }

                index++;
            }

            bool hyperlinkEndDetected = false;
            int index2 = 1;
            while (!hyperlinkEndDetected) {

                // The bounds test comes first so that || stops before the indexer reads past the
                // end. index2 counts from the colon up to the stop character, which is left out of
                // the link.
                if ((_description.IndexOf("://t.co") + index2 > _description.Length - 1) || _description[_description.IndexOf("://t.co") + index2] == ' ' || _description[_description.IndexOf("://t.co") + index2] == '#' || 
                    _description[_description.IndexOf("://t.co") + index2] == '\n' || _description[_description.IndexOf("://t.co") + index2] == ')') {
                    hyperlinkEndDetected = true;
                    continue;
                }

                index2++;
            }

            hyperlink = _description.Substring(_description.IndexOf("://t.co") - index, index2 + index);
        }

        return hyperlink;
    }
}
