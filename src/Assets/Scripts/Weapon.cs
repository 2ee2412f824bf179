/*
 * A pickup weapon that a FixedJoint holds against a rigidbody. While unattached, a highlight made
 * of stripped render clones can be shown on hover. Once attached, the weapon gets a small upward
 * push each physics step and counts down lifeTime. When lifeTime runs out, it detaches from its
 * owner and destroys itself.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
	public bool isAttached {get; private set;}
	private FixedJoint attachmentJoint;
	public Transform forcePoint;
	public Transform grabPoint;
	public Character owner;
	private Rigidbody body;
	public GameObject highlightObject;
	/// <summary>
	/// Counts down only while attached.
	/// </summary>
	public float lifeTime = 20.0f;

	// Use this for initialization
	void Start () {
		body = GetComponent<Rigidbody>();

		// Builds a highlight from clones of every child renderer, using the pickup material.
		if (!highlightObject) {
			highlightObject = new GameObject("Highlight");
			highlightObject.transform.parent = transform;
			highlightObject.transform.localPosition = Vector3.zero;
			highlightObject.transform.localRotation = Quaternion.identity;

			var renderers = this.GetComponentsInChildren<Renderer>();
			for (var i = 0; i < renderers.Length; ++i) {
				var clone = Instantiate(renderers[i]);
				clone.transform.parent = highlightObject.transform;
				clone.material = GameServices.instance.weaponPickupHighlightMaterial; 

				foreach (var collider in clone.GetComponentsInChildren<Collider>()) {
					// The clones' colliders, joints, rigidbodies and gameplay components are
					// removed immediately so the copies only render.
					DestroyImmediate(collider);
				}
				
				foreach (var joint in clone.GetComponents<Joint>()) {
					DestroyImmediate(joint);
				}

				
				foreach (var rb in clone.GetComponentsInChildren<Rigidbody>()) {
					DestroyImmediate(rb);
				}

				if (clone.GetComponent<Weapon>()) {
					DestroyImmediate(clone.GetComponent<Weapon>());
				}

				if (clone.GetComponent<Weaponizer>()) {
					DestroyImmediate(clone.GetComponent<Weaponizer>());
				}

				if (clone.GetComponent<LevelProp>()) {
					DestroyImmediate(clone.GetComponent<LevelProp>());
				}
			}
		}

		// Starts with the highlight hidden.
		OnPlayerHovering(false);
	}

	void Update() {
		if (isAttached) {
			highlightObject.SetActive(false);
			lifeTime -= Time.deltaTime;

			if (lifeTime <= 0.0f) {
				owner.DetachWeapon(this);
				Destroy(gameObject);
			}
		}
	}

	public void AddForce(Vector3 f) {
		// VelocityChange ignores mass, and the force is applied at forcePoint, so it also adds
		// spin.
		body.AddForceAtPosition(f, forcePoint.position, ForceMode.VelocityChange);
	}

	public void OnPlayerHovering(bool state) {
		if (!isAttached && highlightObject) {
			highlightObject.SetActive(state);
		}
	}

	void FixedUpdate() {
		if (isAttached) {
			AddForce(Vector3.up * 0.1f);
		}
	}

	/// <summary>
	/// Returns false when already attached or destroyed.
	/// </summary>
	public bool Attach(Rigidbody target) {
		if (!isAttached) {
			if (!this){
				return false;
			}
			transform.parent = target.transform;
			if (grabPoint) {
				// Temporarily swaps parents so grabPoint sits at (-0.2, 0, 0) with no rotation in
				// the target's space, moving the weapon along with it. grabPoint then becomes the
				// weapon's child again.
				grabPoint.parent = target.transform;
				transform.parent = grabPoint.transform;

				grabPoint.localPosition = new Vector3(-0.2f, 0, 0);
				grabPoint.localRotation = Quaternion.identity;

				transform.parent = target.transform;
				grabPoint.parent = transform;
			}
			else {
				transform.localPosition = new Vector3(-0.2f, 0, 0);
				transform.localRotation = Quaternion.identity;
			}
			attachmentJoint = gameObject.AddComponent<FixedJoint>();
			attachmentJoint.connectedBody = target;
			isAttached = true;
			// After unparenting, only the FixedJoint holds the weapon to the target.
			transform.parent = null;
			return true;
		}
		return false;
	}

	public void Detach() {
		// Removes the joint and clears owner but leaves the weapon's position and parent
		// unchanged.
		if (isAttached) {
			if (attachmentJoint) {
				Destroy(attachmentJoint);
			}
			isAttached = false;
			owner = null;
		}
	}
}
