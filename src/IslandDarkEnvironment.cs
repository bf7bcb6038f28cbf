/*
 * Applies the base ambient lighting, renames the object, then adds a wind-and-rain instance as a
 * child.
 */
using UnityEngine;

public class IslandDarkEnvironment : BaseEnvironment
{
    public WindAndRain windAndRainPrefab;

    private WindAndRain windAndRain;
    
    protected override void OnInitialize()
    {
        base.OnInitialize();

        name = "Island Dark Environment";

        CreateWindAndRain();
    }

    void CreateWindAndRain()
    {
        // Parented without keeping its world position, then placed 17 units up, turned 90 degrees
        // about X and given unit scale.
        windAndRain = Instantiate<WindAndRain>(windAndRainPrefab);
        windAndRain.transform.SetParent(transform, false);
        windAndRain.transform.localPosition = Vector3.up * 17.0f; 
        windAndRain.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
        windAndRain.transform.localScale = Vector3.one;
    }
}
