/*
 * A trigger volume that pushes objects along its forward axis. Entering sends a Vector4 (forward *
 * forceMagnitude, with w = 1 when AIOnly) as an impulse or force message, and leaving sends the
 * same vector to remove it.
 */
using UnityEngine;

public class Forcefield : MonoBehaviour
{
	public enum ForceType
	{
		Push,
        Force
	}
	public ForceType forceType;
    public bool AIOnly;
	public float forceMagnitude = 0.1f;

    void OnTriggerEnter( Collider c )
    {
        // Example: forward (0,0,1), magnitude 0.1 and AIOnly give (0,0,0.1,1); w is set after
        // scaling, so it stays exactly 0 or 1.
        Vector4 direction = new Vector4(transform.forward.x, transform.forward.y, transform.forward.z, 0f );
		direction *= forceMagnitude;
        direction.w = AIOnly ? 1 : 0;
        switch( forceType )
        {
            case ForceType.Push:
                c.gameObject.SendMessage("AddImpulse", direction, SendMessageOptions.DontRequireReceiver );
            break;
            case ForceType.Force:
                c.gameObject.SendMessage("AddForceExt", direction, SendMessageOptions.DontRequireReceiver );
            break;            
        }
    }

    void OnTriggerExit( Collider c )
    {
        // Recomputed from the current transform, so the removal cancels the addition only if the
        // rotation and magnitude haven't changed in between.
        Vector4 direction = new Vector4(transform.forward.x, transform.forward.y, transform.forward.z, 0f);
		direction *= forceMagnitude;
        direction.w = AIOnly ? 1 : 0;
        switch (forceType)
        {
            case ForceType.Push:
                c.gameObject.SendMessage("RemoveImpulse", direction, SendMessageOptions.DontRequireReceiver);
                break;
            case ForceType.Force:
                c.gameObject.SendMessage("RemoveForceExt", direction, SendMessageOptions.DontRequireReceiver);
                break;
        }      
    }
}
