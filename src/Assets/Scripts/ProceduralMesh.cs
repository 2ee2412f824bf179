using UnityEngine;
using System;
using System.Collections.Generic;

namespace MeshGenerator {
	
	
	[RequireComponent(typeof(MeshFilter))]
	[RequireComponent(typeof(MeshRenderer))]
	[ExecuteInEditMode()]
	public class ProceduralMesh : MonoBehaviour {
		public bool ignoreInCombine = false;
		
		/// <summary>
		/// Mesh that is serialized for the Mesh Filter. Hides mf.sharedmesh
		/// </summary>
		[SerializeField]
		Mesh mesh;
	
		
		/// <summary>
		/// The material used by the Mesh Renderer.
		/// </summary>
		public Material material = default(Material);

        public Vector3 pivot = Vector3.zero;

        /// <summary>
        /// The scale multiplied to all vertices in the mesh.
        /// </summary>
		public Vector3 scale = Vector3.one;
	
        /// <summary>
        /// Use texcoords x,y as actual size regardless of distance.
        /// Take texture into its actual size into account.
        /// </summary>
		public bool useTexcoordsAsActualSize = true;

		
		bool isEditingMeshData = false;
		
		[SerializeField]
		internal	List<ProceduralMesh.Vertex>	vertexBuf;

		[SerializeField]
		internal List<int> indexBuf;

		public bool useInstancedMaterial = false;// u can clone the material if u need to

        public bool useInstancedMesh = true;
        public bool overrideNormals = false;     //to allow walls to have correct lighting and normals are faced outwards

        public Vector3 normalOverride = new Vector3(0f, 0f, 1f);

        MeshFilter mf;
		MeshRenderer mr;

		void Awake() {
			mf = GetComponent<MeshFilter>();
			mr = GetComponent<MeshRenderer>();
			// A serialized mesh is reused, so the built geometry survives reloads. Without one, a
			// new mesh replaces whatever the filter held.
			if(mesh == null) {
			
				if(mf.sharedMesh != null) {
					mf.sharedMesh = null;
				}
				mesh = new Mesh ();
				mesh.name = "Procedural mesh "+gameObject.name;
	            
	            mf.mesh = mesh;
 				
 				
	        } else {
	            mf.sharedMesh = mesh;
	        }
			
		}
		
		public void BeginEditMesh() {
			// A second call while editing keeps the current buffers instead of clearing them.
			if(isEditingMeshData){ return; }
			vertexBuf = new List<Vertex>();
			indexBuf = new List<int>();
			isEditingMeshData = true;
		}
		/// <summary>
		/// Adds a vertex
		/// </summary>
		/// <param name="position"> Position </param>
		/// <param name="normal"> Normal Vector </param>
		/// <param name="texcoord"> Texture Coordinates </param>
		/// <param name="color"> Color </param>
		/// <returns>
		/// Vertex buffer index
		/// </returns>
		public int AddVertex(Vector3 position, Vector3 normal, Vector2 texcoord, Color color) {
			// Without BeginEditMesh the buffers may not exist. Nothing is added, and 0 is
			// returned.
			if(!isEditingMeshData) {
				Debug.LogError("ProceduralMesh: Call BeginEditMesh() prior to adding vertices to avoid weird stuff from happening");
				return 0;
			}
			vertexBuf.Add(new Vertex(ApplyPivot(position),normal,texcoord,color));
			return vertexBuf.Count-1;
		}
		
		public int AddVertex(Vector3 position, Vector3 normal, Vector2 texcoord, Color color, Vector4 tangent) {
			if(!isEditingMeshData) {
				Debug.LogError("ProceduralMesh: Call BeginEditMesh() prior to adding vertices to avoid weird stuff from happening");
				return 0;
			}
			vertexBuf.Add(new Vertex(ApplyPivot(position),normal,texcoord,color, tangent));
			return vertexBuf.Count-1;			
		}
		
		public int AddVertex(Vector3 position, Vector3 normal, float textureXScale, float textureYScale, Color color, Vector4 tangent) {
			if(!isEditingMeshData) {
				Debug.LogError("ProceduralMesh: Call BeginEditMesh() prior to adding vertices to avoid weird stuff from happening");
				return 0;
			}
			// UVs come from the unpivoted x,y. For example, position (2,3) with scales 0.5 and 1
			// gives (1,3).
			Vector2 texcoord = new Vector2(position.x * textureXScale, position.y * textureYScale);
			vertexBuf.Add(new Vertex(ApplyPivot(position), normal, texcoord, color, tangent));
			return vertexBuf.Count - 1;
		}


	
		
		public void AddTriangles(params int[] indices) {
			// The error is only logged; the indices are still appended.
			if(indices.Length % 3 != 0) {
				Debug.LogError("ProceduralMesh: Trying to add triangles: index array has invalid number of indices");
			}
			
			indexBuf.AddRange(indices);
		}
		
		/// <summary>
		/// Each index is shifted by offset. For example, offset 4 with (0,1,2) gives (4,5,6), so
		/// one index pattern can be reused for later vertex groups.
		/// </summary>
		public void AddTrianglesOffset(int offset, params int[] indices) {
			if(indices.Length % 3 != 0) {
				Debug.LogError("ProceduralMesh: Trying to add triangles: index array has invalid number of indices");
			}
			
			for(int i = 0; i < indices.Length; ++i) {
				indexBuf.Add(offset + indices[i]);
			}
		}
		
		/// <summary>
		/// Turns pixel texcoords into texture space, in place. For example, (64,32) on a 128x64
		/// texture gives (0.5, (1-32)/64 ≈ -0.48). Running it twice would divide again.
		/// </summary>
		void MatchTexcoordsToTextureSize () {
			if (material != null && material.mainTexture != null) {
				for(var i = 0; i < vertexBuf.Count; ++i){
                    vertexBuf[i].texCoord = new Vector2(vertexBuf[i].texCoord.x / material.mainTexture.width, (1 - vertexBuf[i].texCoord.y) /  material.mainTexture.height);
				}
			}
		}
		
		public void EndEditMesh() {
			// The flag is cleared first, so repeated calls build only once per edit.
			if(!isEditingMeshData){ return; }
			isEditingMeshData = false;

		
			if(useTexcoordsAsActualSize){
				MatchTexcoordsToTextureSize();
			}
		
			BuildMesh();

		}
		
		/// <summary>
		/// Components are fetched again so this also works before Awake has assigned them.
		/// </summary>
		public void BuildMesh () {
        
            mf = GetComponent<MeshFilter>();
            mr = GetComponent<MeshRenderer>();

			// assign material
			if (material != null) {
				// Renderer.material gives this renderer its own material copy; sharedMaterial is
				// shared with every user of the asset.
				if (useInstancedMaterial) {
					mr.material = material;
				} else {
					mr.sharedMaterial = material;
				}
			}
			
			// generate mesh data
			Vector3[] vertices = new Vector3[vertexBuf.Count];
			Vector3[] normals = new Vector3[vertexBuf.Count];
			Vector2[] uv = new Vector2[vertexBuf.Count];
			Color[] colors = new Color[vertexBuf.Count];
			
			float zmax = float.MinValue;
			float xmax = float.MinValue;
			
			for(int i = 0; i < vertexBuf.Count; ++i) {
				// Scale every vertex
				vertices[i] = MulV3(scale, vertexBuf[i].position);
				//Check the furtherest point from origin for the Z axis.
                zmax = Mathf.Max(zmax, vertices[i].z);
                // For wall col bounding calcualation, use x too.
				xmax = Mathf.Max(xmax, Mathf.Abs(vertices[i].x));

                // Uses the object's rotation at build time; later rotations do not update these
                // normals.
                if(overrideNormals){
                    //  get the normal direction of the current object to calcualte out correct lighting
                    normals[i] = transform.rotation * normalOverride;

                }else{
	               normals[i] = vertexBuf[i].normal;
                }
				uv[i] = vertexBuf[i].texCoord;
				colors[i] = vertexBuf[i].color;
			}
			
			
			// set mesh data
			mesh.vertices = vertices;
			mesh.normals = normals;
			mesh.uv = uv;
			mesh.colors = colors;
			
			mesh.triangles = indexBuf.ToArray();
			// Bounds are recalculated so culling uses the new extent.
			mesh.RecalculateBounds();
			// set ProceduralMesh's Mesh Filter to use the mesh
			mf.sharedMesh = mesh;
			
		}

		/// <summary>
		/// Component-wise product. For example, (2,3,4) and (1,0.5,2) give (2,1.5,8).
		/// </summary>
		public static Vector3 MulV3(Vector3 l, Vector3 r) {
			l.x *= r.x;
			l.y *= r.y;
			l.z *= r.z;
			return l;
		}
		/// <summary>
		/// applies the pivot, adding the pivot vector multiplied by -0.5f to all vertices.
		/// </summary>
		/// <returns>
		/// The pivot.
		/// </returns>
		/// <param name='v'>
		/// V.
		/// </param>
		protected Vector3 ApplyPivot(Vector3 v) {
            // Shifts by half the pivot. For example, pivot (2,0,0) moves every vertex by -1 on x.
            return new Vector3(v.x + pivot.x * -0.5f, v.y + pivot.y * -0.5f, v.z + pivot.z * -0.5f);
		}
		
		/// <summary>
		/// Vertex class.
		/// </summary>
		[Serializable()]
		public class Vertex {
			[SerializeField]
			public Vector3 position;
			
			[SerializeField]
			public Vector3 normal;
			
			[SerializeField]
			public Vector2 texCoord;
			
			[SerializeField]
			public Color color;

			[SerializeField]
			public Vector4 tangent;
			
			public Vertex() {
				position = Vector3.zero;
				normal = Vector3.forward;
				texCoord = Vector2.zero;
				color = Color.white;
				tangent = Vector4.zero;
			}
			
			public Vertex(Vector3 position, Vector3 normal, Vector2 texcoord, Color color) {
				this.position = position;
				// Normals are normalized on construction; a zero normal stays zero.
				this.normal = normal.normalized;
				this.texCoord = texcoord;
				this.color = color;
				this.tangent = Vector4.zero;
			}
			
			public Vertex(Vector3 position, Vector3 normal, Vector2 texcoord, Color color, Vector4 tangent) {
				this.position = position;
				this.normal = normal.normalized;
				this.texCoord = texcoord;
				this.color = color;
				this.tangent = tangent;
			}	
		}
	}
}
