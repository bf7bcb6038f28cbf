/*
 * Groups two serializable Wobble settings, one for position, one for rotation.
 */
using UnityEngine;
using System;

[Serializable]
public class ModelWobble
{
    public Wobble       position;
    public Wobble       rotation;
}
