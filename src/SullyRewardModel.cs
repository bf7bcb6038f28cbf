/*
 * Display settings for a reward model: its starting rotation, two colors and a light intensity.
 */
using UnityEngine;

public class SullyRewardModel : MonoBehaviour
{
    public Vector3 initialRotation;

    public Color primaryColor = Color.white;
    public Color secondaryColor = Color.white;
    public float lightIntensity = 2.4f;
}
