/*
 * Keeps the first instance across scene loads and destroys later duplicates' game objects.
 */
using UnityEngine;

public class Singleton : MonoBehaviour {
	
	public static Singleton instance
	{
		get;
		protected set;
	}
	
	protected virtual void Awake() {
		if(null != instance) {
			Destroy (gameObject);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(this);
	}
}
