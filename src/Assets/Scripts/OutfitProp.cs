/*
 * Holds a prop's head-local offset and Euler rotation plus its part type, friendlyName and
 * unlockLevel.
 */
using UnityEngine;

public class OutfitProp : MonoBehaviour
{
    public Vector3 offset;
    public Vector3 rotation;
    public OutfitManager.OutfitPartType partType = OutfitManager.OutfitPartType.Head;
    public string friendlyName = string.Empty;
    public int unlockLevel = 1;
}
