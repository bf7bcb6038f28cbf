/*
 * Generic state whose gameObject and transform properties forward to the MonoBehaviour context
 * held by the base State.
 */
using UnityEngine;

public class EntityAnimationState<T> : Malee.Hive.Util.State.State<T>
    where T : MonoBehaviour
{
    public GameObject gameObject
    {
        get
        {
            return context.gameObject;
        }
    }
    public Transform transform
    {
        get
        {
            return context.transform;
        }
    }
}
