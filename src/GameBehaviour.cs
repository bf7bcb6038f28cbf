using UnityEngine;

// Root of the game's own behaviours; it adds nothing to MonoBehaviour.
public class GameBehaviour : MonoBehaviour
{
}
