/*
 * Empty overlay type that only inherits BaseOverlay's behaviour unchanged.
 */
using UnityEngine;

public class PuzzleCompleteOverlay : BaseOverlay
{
}
