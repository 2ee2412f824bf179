/*
 * Component types that build level geometry through a ProceduralMesh. LevelMesh sets up the
 * renderer and mesh, then calls the overridable UpdateMesh. In the editor it rebuilds every frame;
 * at runtime only when updateRuntime is set, otherwise it disables itself after the first build.
 * Quad emits a textured rectangle and can split into a grid of child quads, and Tube sweeps rings
 * of vertices through its child nodes. MeshHandle draws gizmos at tube nodes, RebuildMeshFromData
 * rebuilds at play start, and SetVertexColors paints one color onto every vertex of a shared mesh.
 */
using MeshGenerator;
using UnityEngine;

[RequireComponent(typeof(ProceduralMesh))]
[ExecuteInEditMode]
public class LevelMesh : MonoBehaviour
{
	protected virtual void Start()
	{
		// Renderer components are hidden from the inspector and shadows, light probes and
		// reflection probes are switched off.
		base.GetComponent<ProceduralMesh>().ignoreInCombine = ignoreInCombine;
		MeshRenderer meshRenderer = base.GetComponent<MeshRenderer>();
		base.GetComponent<MeshFilter>().hideFlags = HideFlags.HideInInspector;
		meshRenderer.hideFlags = HideFlags.HideInInspector;
		meshRenderer.receiveShadows = false;
		meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		meshRenderer.useLightProbes = false;
		meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		// Play mode uses non-instanced material and mesh; edit mode uses instanced ones. Both
		// paths then copy pivot and scale and build once.
		if (Application.isPlaying)
		{
			this.mesh = base.GetComponent<ProceduralMesh>();
			this.mesh.material = material;
			this.mesh.useInstancedMaterial = false;
			this.mesh.useInstancedMesh = false;
			this.mesh.useTexcoordsAsActualSize = true;
			this.mesh.pivot = this.pivot;
			this.mesh.scale = this.scale;
			this.UpdateMesh();
			// Disabling the component stops Update, so without updateRuntime the mesh is built
			// only once.
			base.enabled = this.updateRuntime;
		}
		else
		{
			this.mesh = base.GetComponent<ProceduralMesh>();
			this.mesh.material = material;
			this.mesh.useInstancedMaterial = true;
			this.mesh.useInstancedMesh = true;
			this.mesh.useTexcoordsAsActualSize = true;
			this.mesh.pivot = this.pivot;
			this.mesh.scale = this.scale;
			this.UpdateMesh();
		}
	}

	protected virtual void Update()
	{
		// Rebuilds every frame in the editor outside play mode, or at runtime when updateRuntime
		// is set.
		if (this.updateRuntime || (Application.isEditor && !Application.isPlaying))
		{
			this.mesh.pivot = this.pivot;
			this.mesh.scale = this.scale;
			this.UpdateMesh();
		}
	}

	/// <summary>
	/// Subclasses emit geometry here between BeginEditMesh and EndEditMesh.
	/// </summary>
	protected virtual void UpdateMesh()
	{
	}

	public bool updateRuntime;

	public Material material;

	[SerializeField]
	protected ProceduralMesh mesh;

	public bool ignoreInCombine;

	public Vector3 pivot = Vector3.zero;

	public Vector3 scale = Vector3.one;

	public Color color = Color.white;
}

public class MeshHandle : MonoBehaviour
{
	/// <summary>
	/// Marks each tube node with a translucent red sphere of radius 0.25, then restores the gizmo
	/// color.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 0f, 0f, 0.25f);
		Gizmos.DrawSphere(base.transform.position, 0.25f);
		Gizmos.color = Color.white;
	}
}

public class Quad : LevelMesh
{
	public bool flipHorizontal;

	public bool flipVertical;

	public Rect textureFrame = new Rect(0f, 0f, 32f, 32f);

	public Color color2 = Color.white;

	protected override void UpdateMesh()
	{
		// Four vertices form a unit square centred on the origin: 0 bottom-left, 1 top-left, 2
		// top-right, 3 bottom-right.
		this.mesh.BeginEditMesh();
		this.mesh.useTexcoordsAsActualSize = true;
		// Bottom vertices take color2 and top ones color, giving a vertical gradient; flips swap
		// the frame's min and max on that axis.
		this.mesh.AddVertex(new Vector3(-0.5f, -0.5f, 0f), Vector3.forward, new Vector2((!this.flipHorizontal) ? textureFrame.xMin : textureFrame.xMax, (!this.flipVertical) ? textureFrame.yMax : textureFrame.yMin), this.color2);
		this.mesh.AddVertex(new Vector3(-0.5f, 0.5f, 0f), Vector3.forward, new Vector2((!this.flipHorizontal) ? textureFrame.xMin : textureFrame.xMax, (!this.flipVertical) ? textureFrame.yMin : textureFrame.yMax), this.color);
		this.mesh.AddVertex(new Vector3(0.5f, 0.5f, 0f), Vector3.forward, new Vector2((!this.flipHorizontal) ? textureFrame.xMax : textureFrame.xMin, (!this.flipVertical) ? textureFrame.yMin : textureFrame.yMax), this.color);
		this.mesh.AddVertex(new Vector3(0.5f, -0.5f, 0f), Vector3.forward, new Vector2((!this.flipHorizontal) ? textureFrame.xMax : textureFrame.xMin, (!this.flipVertical) ? textureFrame.yMax : textureFrame.yMin), this.color2);
		// Two triangles, 0-3-2 and 0-2-1, cover the square.
		this.mesh.AddTriangles(new int[]
		{
			0,
			3,
			2,
			0,
			2,
			1
		});
		this.mesh.EndEditMesh();
	}

	public void Split(int xC = 1, int yC = 1)
	{
		// Needs at least 2 cells on one axis and an enabled quad; the default 1 by 1 does nothing.
		if (xC < 2 && yC < 2 || !enabled)
		{
			return;
		}


		// Cell size is the quad's scale divided evenly; scale.x 4 with xC 2 gives width 2, centres
		// at local x -1 and +1.
		float width = this.scale.x / xC;
		float height = this.scale.y / yC;

		enabled = false;
		base.GetComponent<LevelMesh>().enabled = false;
		base.GetComponent<MeshRenderer>().enabled = false;

		for(int x = 0; x < xC; x++)
		{
			for(int y = 0; y < yC; y++)
			{
				Vector3 newScale = new Vector3(width, height, 1f);
				// Local offset of the cell centre from the quad centre, converted to a world
				// position.
				Vector3 newPos = transform.TransformPoint(new Vector3(newScale.x * (x + 0.5f) - (scale.x * 0.5f), newScale.y * (y + 0.5f) - (scale.y * 0.5f), 0));
				GameObject child = new GameObject("Split quad");
				Quad splitQuad = child.AddComponent<Quad>();

				splitQuad.transform.position = newPos;
				splitQuad.transform.rotation = transform.rotation;
				// Parenting after placing keeps the child at the world position just set.
				splitQuad.transform.parent = transform;
				splitQuad.scale = newScale;
				splitQuad.textureFrame = textureFrame;
				splitQuad.color = color;
				splitQuad.color2 = color2;
				splitQuad.flipHorizontal = flipHorizontal;
				splitQuad.flipVertical = flipVertical;
				splitQuad.material = material;


			}
		}

		
	}
}

public class RebuildMeshFromData : MonoBehaviour
{
	private void Start()
	{
		// Rebuilds only when play starts, not in the editor.
		if (Application.isPlaying)
		{
			this.RebuildMesh();
		}
	}

	public void RebuildMesh()
	{
		base.GetComponent<ProceduralMesh>().BuildMesh();
	}
}

[ExecuteInEditMode]
public class SetVertexColors : MonoBehaviour
{
	private void Start()
	{
		this.UpdateColor();
	}

	private void Update()
	{
		if (Application.isEditor && !Application.isPlaying)
		{
			this.UpdateColor();
		}
	}

	private void UpdateColor()
	{
		MeshFilter meshFilter = base.GetComponent<MeshFilter>();
		if (!meshFilter)
		{
			return;
		}
		// Writes into the shared mesh, so every object using that mesh gets the color; without a
		// MeshFilter nothing happens.
		Mesh sharedMesh = meshFilter.sharedMesh;
		Color[] colors = new Color[sharedMesh.vertexCount];
		for (int i = 0; i < colors.Length; i++)
		{
			colors[i] = this.color;
		}
		sharedMesh.colors = colors;
		meshFilter.sharedMesh = sharedMesh;
	}

	public Color color = Color.white;
}

public class Tube : LevelMesh
{
	public bool caps;

	[HideInInspector]
	public Transform nodes;

	public Rect textureFrame = new Rect(0f, 0f, 16f, 16f);

	/// <summary>
	/// At least 3 sides so each ring encloses an area.
	/// </summary>
	[Range(3f, 16f)]
	public int sides = 6;

	public float radius = 1f;

	protected override void Start()
	{
		// A new tube gets a Nodes holder with Root at the origin and one node a unit forward, the
		// minimum two nodes UpdateMesh needs.
		if (!nodes)
		{
			this.nodes = new GameObject("Nodes").transform;
			this.nodes.parent = base.transform;
			Transform root = new GameObject("Root").transform;
			root.parent = nodes;
			root.localPosition = Vector3.zero;
			Transform node = new GameObject("node").transform;
			node.parent = nodes;
			node.localPosition = Vector3.forward;
		}
		base.Start();
	}

	protected override void UpdateMesh()
	{
		// With fewer than two nodes there is no segment, so the mesh is not edited.
		if (nodes.childCount < 2)
		{
			return;
		}
		mesh.BeginEditMesh();
		int nodeIndex = 0;
		foreach (Transform item in nodes)
		{
			if (!item.GetComponent<MeshHandle>())
			{
				item.gameObject.AddComponent<MeshHandle>();
			}
			// Non-root nodes are renamed by position; node i's ring starts at vertex index i times
			// sides.
			if (item.name != "Root") item.name = "node " + nodeIndex;
			for (int i = 0; i < sides; i++)
			{
				// Point on the unit circle; with 6 sides the angles are 0, 60, ... 300 degrees.
				Vector3 vector = new Vector3(Mathf.Cos(i * 360f / sides * Mathf.Deg2Rad), Mathf.Sin(i * 360f / sides * Mathf.Deg2Rad), 0f);
				// u steps across the frame by width/sides (16 wide, 6 sides steps about 2.67); v
				// alternates between the frame's min and max per node.
				Vector2 uv = new Vector2(textureFrame.xMin + i * (textureFrame.width / sides), ((nodeIndex % 2 == 0) ? textureFrame.yMin : textureFrame.yMax));
				// Ring points are rotated by the node's rotation and scaled by radius; the normal
				// is the rotated direction, pointing outward.
				mesh.AddVertex(item.localPosition + item.localRotation * vector * radius, (item.localRotation * vector).normalized, uv, color);
			}
			nodeIndex++;
		}
		for (int j = 0; j < nodes.childCount - 1; j++)
		{
			for (int k = 0; k < sides; k++)
			{
				// The modulo joins the last side back to side 0; each side is two triangles
				// between ring j and ring j+1.
				int nextSide = (k + 1) % sides;
				mesh.AddTriangles(new int[]
				{
					j * sides + k,
					j * sides + nextSide,
					(j + 1) * sides + nextSide,
					j * sides + k,
					(j + 1) * sides + nextSide,
					(j + 1) * sides + k
				});
			}
		}
		if (caps)
		{
			// Caps are fans from the first vertex of the first and of the last ring, wound in
			// opposite orders.
			for (int l = 1; l < sides; l++)
			{
				mesh.AddTriangles(new int[3]
				{
					0,
					(l + 1) % sides,
					l
				});
				mesh.AddTriangles(new int[3]
				{
					sides * (nodes.childCount - 1),
					sides * (nodes.childCount - 1) + l,
					sides * (nodes.childCount - 1) + (l + 1) % sides
				});
			}
		}
		this.mesh.EndEditMesh();
	}
}
