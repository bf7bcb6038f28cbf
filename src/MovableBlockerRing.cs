/*
 * A ring that turns toward the player's hand while held and bounces back to its rest rotation on
 * release.
 */
using UnityEngine;
using DG.Tweening;

public class MovableBlockerRing : MonoBehaviour 
{
    public void OrientToHand(Vector3 handPos, float ease)
    {
		Vector3 eulerDirAng = Quaternion.LookRotation(handPos - this.transform.position, -Vector3.up).eulerAngles;
        // LookRotation aims forward at the hand with -up as the up vector. A 90-degree pitch is
        // then added on top.
        eulerDirAng.x += 90;
        Quaternion newDir = Quaternion.Euler(eulerDirAng);

		// ease is the slerp fraction: 0 keeps the current rotation and 1 snaps to face the hand.
		this.transform.rotation = Quaternion.Slerp(this.transform.rotation, newDir, ease);
	
	}

    public void Release()
    {
        Vector3 localEuler = this.transform.localEulerAngles;

        // When the local y angle is above 90, y and z are zeroed first. The bounce tween then only
        // unwinds x over 1.2 s.
        if (localEuler.y > 90)
        {
            localEuler = this.transform.localEulerAngles;
            localEuler.y = localEuler.z = 0;
            this.transform.localEulerAngles = localEuler;
        }

        this.transform.DOLocalRotate(Vector3.zero, 1.2f).SetEase(Ease.OutBounce, 2f, 0f);
    }
}
