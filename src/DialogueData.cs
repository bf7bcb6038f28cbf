using System;
using UnityEngine;

using SimpleJSON;

public class DialogueData {

    /// <summary>
    /// Number of words per minute
    /// </summary>
    private const float WORDS_PER_MINUTE = 120;

    /// <summary>
    /// Number of characters to be considered a short word
    /// </summary>
    private const int SHORT_WORD = 1;

    /// <summary>
    /// Number of characters to be considered a long word
    /// </summary>
    private const int LONG_WORD = 10;

    /// <summary>
    /// The verbatim @"\n" entry also splits on a literal backslash-n pair, in addition to the real
    /// newline character.
    /// </summary>
    private static string[] SEPARATORS = new string[] { " ", "\n", @"\n", "\r", "," };

    public readonly DialogueGroup group;
    public readonly string id;
    public readonly string text;

    public readonly DialogueManager.DialogueType type;
    public readonly DialogueManager.DialogueInteraction interaction;

    /// <summary>
    /// How long this dialog will last 
    /// </summary>
    public readonly float duration;

    /// <summary>
    /// How long to wait before displaying the text
    /// </summary>
    public readonly float delay;

    /// <summary>
    /// What is the Lingo localization key of the dialog data
    /// </summary>
    public readonly string key;

    /// <summary>
    /// Is this the singular bubble that is displayed on the screen?
    /// If it is, take precedence over other bubbles
    /// </summary>
    public readonly bool singular;

    /// <summary>
    /// Initializes a new instance of <see cref="DialogueData"/>, deserializing
    /// from a <see cref="JSONData"/> 
    /// </summary>
    /// <param name="json">json data</param>
    public DialogueData(JSONNode json, DialogueGroup group) {
        this.group = group;

        // Each missing field throws ArgumentNullException named after that field, before any value
        // is read.
        AssertNotNull(json, "id");
        AssertNotNull(json, "key");
        AssertNotNull(json, "text");
        AssertNotNull(json, "character");

        id = (string)json["id"];

        key = (string)json["key"];
        // The displayed text comes from the localization key; the JSON "text" field is only
        // required to exist, not read.
        text = GetText(json, true, key);

        // Case-insensitive parse; an unknown character name throws from Enum.Parse.
        type = (DialogueManager.DialogueType)Enum.Parse(typeof(DialogueManager.DialogueType), json["character"].Value, true);
        // With no "interaction" field the default is Time; the delay default is 0.25 s.
        interaction = json["interaction"] != null ? (DialogueManager.DialogueInteraction)Enum.Parse(typeof(DialogueManager.DialogueInteraction), json["interaction"].Value, true) : DialogueManager.DialogueInteraction.Time;
        delay = json["delay"] != null ? json["delay"].AsFloat : 0.25f;
        singular = json["singular"] != null ? json["singular"].AsBool : false;
        duration = GetDurationFromText(text);
    }

    /// <summary>
    /// Initializes a new instance of <see cref="DialogueData"/>, deserializing
    /// from a <see cref="JSONData"/> as a variation
    /// </summary>
    /// <param name="json">json data</param>
    public DialogueData(JSONNode json, DialogueEntry parent) {
        AssertNotNull(json, "key");
        AssertNotNull(json, "text");

        key = (string)json["key"];
        text = GetText(json, true, key);

        // A variation without its own delay inherits the parent's; id, type and other fields are
        // always copied from the parent.
        delay = json["delay"] != null ? json["delay"].AsFloat : parent.delay;

        group = parent.group;
        id = parent.id;
        type = parent.type;
        interaction = parent.interaction;
        singular = parent.singular;
        duration = GetDurationFromText(text);
    }

    /// <summary>
    /// Returns a formatted string containing all dialogue information
    /// </summary>
    /// <returns></returns>
    public override string ToString() {
        return string.Format("[DialogueData] {0} -> {1}", group.name, id);
    }

    private static string GetText(JSONNode json, bool localized, string key) {
        string result = localized ? Lingo.localization.Get(key) : json["text"].Value;
        // Turns a literal backslash-n pair in the localized text into a real line break.
        return result.Replace(@"\n", "\n");
    }

    /// <summary>
    /// Gets the estimated length in seconds for an inputted string
    /// </summary>
    /// <param name="text">string to measure</param>
    private static float GetDurationFromText(string text) {
        string[] words = GetWords(text);

        // At 120 words per minute each word adds 0.5 s: 10 words give 5 s.
        float minutes = words.Length / WORDS_PER_MINUTE;

        // Never under 1.75 s, so anything up to 3 words lasts 1.75 s.
        return Mathf.Max(1.75f, minutes * 60);
    }

    /// <summary>
    /// Gets an array of words from a string
    /// </summary>
    /// <param name="text">string to get words from</param>
    /// <returns></returns>
    private static string[] GetWords(string text) {
        return text.Split(SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Gets the estimated length in seconds for an inputted string
    /// </summary>
    /// <param name="word">string to measure</param>
    private static float GetSecondsForWord(string word) {
        // Word length is clamped into 1..10 characters and mapped onto 0.2..1.2 s: a 5-letter word
        // gives about 0.64 s.
        float scale = Mathf.InverseLerp(SHORT_WORD, LONG_WORD, word.Length);
        return Mathf.Lerp(0.2f, 1.2f, scale);
    }

    protected static void AssertNotNull(JSONNode json, string paramName) {
        if (json[paramName] == null) {
            throw new ArgumentNullException(paramName);
        }
    }
}
