/*
 * Asset holding the named LingoStyle list that Lingo loads from Resources, with lookup by asset
 * name and a list of those names.
 */
using UnityEngine;
using System.Collections.Generic;

public class LingoStyles : ScriptableObject {
    
    [SerializeField]
    private List<LingoStyle> _styles = new List<LingoStyle>();
    
    public List<LingoStyle> styles
    {
        get { return _styles; }
    }
    
    /// <summary>
    /// Compares asset names exactly; the first match wins, and null is returned when nothing
    /// matches.
    /// </summary>
    public LingoStyle GetStyle(string name)
    {
        LingoStyle style = null;
        
        foreach(LingoStyle curStyle in _styles)
        {
            if(curStyle.name == name)
            {
                style = curStyle;
                break;
            }
        }
        
        return style;
    }
    
    /// <summary>
    /// Returns the names in list order, one per entry, duplicates included.
    /// </summary>
    public string[] GetStylesName()
    {
        int  totalStyles = _styles.Count;
        string[] stylesNames = new string[totalStyles];
        for(int i = 0; i < totalStyles; i++)
        {
            stylesNames[i] = _styles[i].name;
        }
        return stylesNames;
    }
}
