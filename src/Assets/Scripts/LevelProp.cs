using UnityEngine;

public class LevelProp : MonoBehaviour {


    void Start() {
        Renderer[] r = GetComponentsInChildren<Renderer>();

    }

    void Update() {
 
    }
}
