/*
 * Serializable entry tying a cutscene and its camera intro settings to a chapter and level number.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelCutscene
{
    public string name;
    public int chapter;
    public int level;
    public PuzzleCameraIntroSettings introSettings;
    public bool single = true;

    public static implicit operator bool(LevelCutscene cutscene)
    {
        return cutscene != null;
    }
}
