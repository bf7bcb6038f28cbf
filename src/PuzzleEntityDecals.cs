/*
 * Applies the base Decals behaviour unchanged, with no tile-type filtering.
 */
using UnityEngine;

public class PuzzleEntityDecals : Decals {

}
