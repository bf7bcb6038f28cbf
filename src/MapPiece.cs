/*
 * Value pair of a reward index and chapter number, built by Level.ParseExitReward.
 */
using System;

[Serializable]
public struct MapPiece
{
    public int index;
    public int chapter;

    public MapPiece(int index, int chapter)
    {
        this.index = index;
        this.chapter = chapter;
    }
}
