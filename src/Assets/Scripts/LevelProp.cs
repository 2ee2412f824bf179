/*
 * Defines an empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class LevelProp : MonoBehaviour {


    void Start() {
    }

    void Update() {
 
    }
}
