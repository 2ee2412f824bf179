using UnityEngine;

public class BlobShadow : MonoBehaviour
{
	public Transform target;
	public float height;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Follows the target on X and Z only. Y stays at the fixed height.
		transform.position = new Vector3 ( target.position.x, height, target.position.z );
	}
}
