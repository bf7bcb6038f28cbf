using UnityEngine;

/// <summary>
/// Simple data structure containing information about a help entry (image, title, description, tutorial type)
/// </summary>
public class HelpData {
    private string _image;
    private string _title;
    private string _description;
    private Level.TutorialType _type;

    /// <summary>
    /// The tutorial type defaults to None for plain help entries.
    /// </summary>
    public HelpData(string image, string title, string description, Level.TutorialType type = Level.TutorialType.None) {
        this._image = image;
        this._title = title;
        this._description = description;
        this._type = type;
    }

    public string image { get { return _image; } }
    public string title { get { return _title; } }
    public string description { get { return _description; } }
    /// <summary>
    /// All fields are set once in the constructor and exposed read-only.
    /// </summary>
    public Level.TutorialType type { get { return _type; } }
}
