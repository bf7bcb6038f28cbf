using UnityEngine;
using System;

[Serializable]
public class Wobble
{
    public float duration = 4;
    // Each axis receives its own speed.
    public Vector3 speed = Vector3.one;
    // You can adjust this thing in the inspector to get different feels.
    public AnimationCurve speedCurve;
    // This is the size of the movement.
    public Vector3 size = Vector3.one;
    // Timing.
    float startTime;
    // Angles in radians.
    Vector3 angles;
    // Smoothing speed.
    public float smoothing = 0.8f;
    // Velocity is something we'll need to remember for the smooth damping.
    Vector3 velocity;
    // This is the localPosition or the localEulerAngles.
    Vector3 result;

    /// <summary>
    /// Clears the accumulated angles and damping velocity, and restarts the curve timing from now.
    /// </summary>
    public void Reset()
    {
        angles = Vector3.zero;

        velocity = Vector3.zero;
        result = Vector3.zero;

        startTime = Time.time;
    }

    public Vector3 Update()
    {
        // Calculate time, gives us values that go "up and down."
        float time = Mathf.PingPong(Time.time - startTime, duration) / duration;
        // Evaluat the speed curve.
        float speedModifier = speedCurve.Evaluate(time);
        // Calculate the velocities.
        float x = speed.x * speedModifier;
        float y = speed.y * speedModifier;
        float z = speed.z * speedModifier;
        // Increase angles with the speed, the smooth damp and the moudlo are what makes these sexy movements.
        angles.x = Mathf.SmoothDamp(angles.x, angles.x + x, ref velocity.x, smoothing) % (2 * Mathf.PI);
        angles.y = Mathf.SmoothDamp(angles.y, angles.y + y, ref velocity.y, smoothing) % (2 * Mathf.PI);
        angles.z = Mathf.SmoothDamp(angles.z, angles.z + z, ref velocity.z, smoothing) % (2 * Mathf.PI);
        // Calculate result vector.
        result.x = Mathf.Sin(angles.x) * size.x;
        result.y = Mathf.Sin(angles.y) * size.y;
        result.z = Mathf.Sin(angles.z) * size.z;
        // Return.
        return result;
    }
}
