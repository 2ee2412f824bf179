/*
 * Holds a level's lighting, camera bounds and settings, registers itself as Level.Current on
 * Awake, and steers the main camera in play mode. Because it runs in edit mode, Update also pushes
 * lightParameters to MaterialUtility while editing. Each LateUpdate aims the camera at
 * GameManager's average player position, pushed back and up by distanceBetweenTargets, which is
 * consumed once and reset to zero. EnableDeathCam drops time to 0.1; LateUpdate then eases time
 * back to 1 while shifting the camera offset. AddQuad, AddTube and AddCube create child meshes
 * that use baseMaterial.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class Level : MonoBehaviour
{
	[Serializable]
	public class Lighting
	{

		public Texture2D lightmap;

		public Vector3 lightDir;

		public Vector4 lightOffset;

		public float fog;

		public Color fogColor;
	}

	[Serializable]
	public class CameraBounds
	{

		[SerializeField]
		public float minX = -1f;

		[SerializeField]
		public float maxX = 1f;

		[SerializeField]
		public float minZ = -2f;

		[SerializeField]
		public float maxZ = 8f;

		[SerializeField]
		public Vector3 centerPoint = Vector3.zero;

		[SerializeField]
		public float minDistance = 6f;

		[SerializeField]
		public float maxDistance = 8f;

		[SerializeField]
		public float minHeight = 1f;

		[SerializeField]
		public float maxHeight = 6f;

		[SerializeField]
		public Vector3 offset = new Vector3(0f, 0f, 0f);

		[SerializeField]
		public float lookRotationSpeed = 0.1f;

		[SerializeField]
		public float moveSpeed = 0.3f;
	}

	public Material baseMaterial;

	public Lighting lightParameters;

	public CameraBounds cameraBounds;

	private Camera mainCamera;

	public bool disableCameraControl;

	private Vector3 cameraTargetPosition;

	private Vector3 cameraPreferredPosition;

	/// <summary>
	/// Extra framing distance consumed by the next LateUpdate, then reset to zero.
	/// </summary>
	public float distanceBetweenTargets;

	public bool disableDynamicCamera;

	private bool deathCamEnabled = false;

	private Vector3 originalOffset;

	private Vector3 targetOffset;

	public string friendlyName = "level";

	public int unlockLevel = 1;

	public float ambientSoundLevel = 0.2f;

	public float gravityMultiplier = 1f;

	/// <summary>
	/// Seconds of real time the death cam holds slow motion before time starts recovering.
	/// </summary>
	private float stopTimer = 1f;

	public static Level Current
	{
		get;
		private set;
	}

	private void Awake()
	{
		Level.Current = this;
	}

	private void Start()
	{
		// Gravity is scaled per level; a multiplier of 0.5 gives -4.905 on y.
		Physics.gravity = new Vector3(0f, -9.81f * this.gravityMultiplier, 0f);
		MaterialUtility.UpdateMaterialParameters();
		this.mainCamera = Camera.main;
		// Ambient audio is set to loop starting at volume 0 and only plays if a clip is assigned.
		if (base.GetComponent<AudioSource>())
		{
			base.GetComponent<AudioSource>().loop = true;
			base.GetComponent<AudioSource>().volume = 0f;
			if (base.GetComponent<AudioSource>().clip)
			{
				base.GetComponent<AudioSource>().Play();
			}
		}
	}

	private void Update()
	{
		// In edit mode materials are refreshed every frame so lighting edits show at once; in play
		// mode a lost main camera is looked up again.
		if (!Application.isPlaying)
		{
			MaterialUtility.UpdateMaterialParameters(this.lightParameters);
		}
		else if (null == this.mainCamera)
		{
			this.mainCamera = Camera.main;
		}
	}

	private void LateUpdate()
	{
		if(!Application.isPlaying)
			return;
		if (GameManager.instance && !this.disableCameraControl)
		{
			if(deathCamEnabled)
			{
				// After the 1-second hold, timeScale rises by 0.2 per real second, so going from
				// 0.1 to 1 takes 4.5 more seconds.
				if(stopTimer > 0)
				{
					stopTimer -= Time.unscaledDeltaTime;
				}
				else
				{
					Time.timeScale = Mathf.MoveTowards(Time.timeScale, 1f, Time.unscaledDeltaTime * 0.2f);
				}
					
				// While time is below half speed (about the first 3 seconds) the offset moves to
				// targetOffset at 5 units per second, then returns to the original at 0.1 units
				// per second.
				cameraBounds.offset = Vector3.MoveTowards(cameraBounds.offset, Time.timeScale < 0.5f ? targetOffset : originalOffset, Time.timeScale < 0.5f ? Time.unscaledDeltaTime * 5f : Time.unscaledDeltaTime * 0.1f);
			}

			float offsetMod = this.distanceBetweenTargets;
			// With distanceBetweenTargets 2 the target is the players' average plus (0, 1.7, 2).
			this.cameraTargetPosition = GameManager.instance.PlayerAveragePosition + new Vector3(0, offsetMod-0.3f, offsetMod);
			// The preferred position is converted from level space to world space, including the
			// bounds offset.
			this.cameraPreferredPosition = base.transform.TransformPoint(this.cameraTargetPosition + this.cameraBounds.offset);
			// This zeroes the value only after the target point used it, so the clamp additions,
			// field of view and later steps see 0.
			if (this.disableDynamicCamera)
			{
				this.distanceBetweenTargets = 0f;
			}
			this.cameraPreferredPosition.x = Mathf.Clamp(this.cameraPreferredPosition.x, this.cameraBounds.minX, this.cameraBounds.maxX);
			// Clamped to the bounds, then pushed back and up by 0.53 per unit of distance; a
			// distance of 2 adds 1.06.
			this.cameraPreferredPosition.z = Mathf.Clamp(this.cameraPreferredPosition.z, this.cameraBounds.minZ, this.cameraBounds.maxZ) + this.distanceBetweenTargets * 0.53f;
			this.cameraPreferredPosition.y = Mathf.Clamp(this.cameraPreferredPosition.y, this.cameraBounds.minHeight, this.cameraBounds.maxHeight) + this.distanceBetweenTargets * 0.53f;
			// Field of view widens by 0.2 degrees per unit of distance; a distance of 10 gives 62.
			this.mainCamera.fieldOfView = 60f + this.distanceBetweenTargets * 0.2f;
			Vector3 lookDirection = this.cameraTargetPosition - this.cameraPreferredPosition;
			// Unscaled time keeps the camera moving at normal speed during death-cam slow motion.
			this.mainCamera.transform.rotation = Quaternion.Lerp(this.mainCamera.transform.rotation, Quaternion.LookRotation(lookDirection), Time.unscaledDeltaTime * this.cameraBounds.lookRotationSpeed);
			this.mainCamera.transform.position = Vector3.Lerp(this.mainCamera.transform.position, this.cameraPreferredPosition, Time.unscaledDeltaTime * this.cameraBounds.moveSpeed);
			this.distanceBetweenTargets = 0f;
		}
	}

	public void EnableDeathCam()
	{
		if(!deathCamEnabled)
		{
			originalOffset = cameraBounds.offset;
			// Offset swings to the side opposite the target's x, e.g. x = 3 gives (-1, 0, 1);
			// Mathf.Sign(0) is 1, so x = 0 gives -1.
			targetOffset = new Vector3(-Mathf.Sign(cameraTargetPosition.x), 0, 1f);
			// Slow motion starts here; the guard makes repeat calls no-ops, and nothing shown
			// clears deathCamEnabled again.
			Time.timeScale = 0.1f;
			deathCamEnabled = true;
		}
	}

	


	/// <summary>
	/// Creates a child Quad under the level using baseMaterial; AddTube and AddCube follow the same
	/// pattern.
	/// </summary>
	public GameObject AddQuad()
	{
		GameObject child = new GameObject("Quad");
		Quad component = child.AddComponent<Quad>();
		component.material = this.baseMaterial;
		child.transform.parent = base.transform;
		return child;
	}

	public GameObject AddTube()
	{
		GameObject child = new GameObject("Tube");
		Tube tube = child.AddComponent<Tube>();
		tube.material = this.baseMaterial;
		child.transform.parent = base.transform;
		return child;
	}

	public GameObject AddCube()
	{
		GameObject child = new GameObject("Cube");
		Cube component = child.AddComponent<Cube>();
		component.material = this.baseMaterial;
		child.transform.parent = base.transform;
		return child;
	}
}
