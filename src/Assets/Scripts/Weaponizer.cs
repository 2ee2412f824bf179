/*
 * On start, moves the object to the pickup layer and gives a Weapon, added if missing, its grab
 * and force points.
 */
using UnityEngine;

public class Weaponizer : MonoBehaviour {
	public Transform  grabPoint;
	public Transform forcePoint;
	// Use this for initialization
	void Start () {
		gameObject.layer = LayerMask.NameToLayer("PickupObject");
		Weapon weapon = GetComponent<Weapon>();
		if(!weapon) weapon = gameObject.AddComponent<Weapon>();
		weapon.grabPoint = grabPoint;
		weapon.forcePoint = forcePoint;
	}
}
