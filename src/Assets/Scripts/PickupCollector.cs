/*
 * Collects unattached weapons that enter the owner's pickup trigger. While the owner is alive and
 * balanced, a fist that is set to grab but holds nothing takes one through owner.PickupWeapon.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickupCollector : MonoBehaviour
{
    public Character owner;
    List<Weapon> availableWeapons = new List<Weapon>();

    void Update()
    {
        if (owner.stats.isAlive && availableWeapons.Count > 0 && owner.isBalanced )
        {
            // Walks backwards so that RemoveAt doesn't shift entries still to be visited; human
            // players see a hover highlight on every weapon in range.
            for (int i = availableWeapons.Count - 1; i > -1; --i)
            {
                if (owner.stats.controllerType == CharacterInput.InputType.Human)
                {
                    availableWeapons[i].OnPlayerHovering(true);
                }
                for (int j = 0; j < 2; ++j)
                {
                    // The bounds check protects the second fist after the first has already
                    // removed entry i; a weapon now attached elsewhere is dropped from the list
                    // instead of picked up.
                    if (owner.fists[j].grab && owner.fists[j].hasGrab == false &&  i < availableWeapons.Count && availableWeapons[i] != null )
                    {
                        if (availableWeapons[i].isAttached)
                        {
                            availableWeapons.RemoveAt(i);
                        }
                        else if (availableWeapons.Count > 0)
                        {
                            owner.PickupWeapon(j, availableWeapons[i]);
                            availableWeapons.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }

    void OnTriggerEnter(Collider pickupObj)
    {
        if (owner.stats.isAlive)
        {
            Weapon weapon = pickupObj.GetComponent<Weapon>();
            if (weapon && weapon.isAttached == false )
            {
                availableWeapons.Add( weapon );
            }
        }
    }

    void OnTriggerExit(Collider pickupObj)
    {
        // Entries are only removed here while the owner is alive and the weapon is unattached; a
        // leftover entry is cleared later, when a grabbing fist finds it attached.
        if (owner.stats.isAlive)
        {
            Weapon weapon = pickupObj.GetComponent<Weapon>();
            if (weapon && weapon.isAttached == false )
            {
                availableWeapons.Remove(weapon);
                if (owner.stats.controllerType == CharacterInput.InputType.Human)
                {
                    weapon.OnPlayerHovering(false);
                }
            }
        }
    }

}
