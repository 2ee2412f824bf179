/*
 * In the editor only, merges every child mesh into one ProceduralMesh on this object, hides the
 * children, rebuilds the mesh and then removes itself, so the merge runs once.
 */
using UnityEngine;
using MeshGenerator;

[ExecuteInEditMode]
public class ConvertToProcedural : MonoBehaviour
{
	public bool isCombined = false;

	/// <summary> Combines all model chunks, rebuilds mesh, converts it to a readable format </summary>
	private void Combine ()
	{
		MeshFilter[] arrMesh = GetComponentsInChildren<MeshFilter>();

		ProceduralMesh pm = gameObject.AddComponent<ProceduralMesh>();
		// The first child's material becomes the material of the whole result.
		pm.material = arrMesh[0].GetComponent<MeshRenderer>().sharedMaterial;
		pm.useTexcoordsAsActualSize = false;

		pm.BeginEditMesh();

		Debug.Log( "Combining " + arrMesh.Length + " meshes" );

		int vertexOffset = 0;
		for (int i = 0; i < arrMesh.Length; i++)
		{
			if ( !arrMesh[i] )
				continue;

			Mesh mesh = arrMesh[i].sharedMesh;

			Vector3[] m_vertices = mesh.vertices;
			Vector3[] m_normals = mesh.normals;
			Vector2[] m_UVs = mesh.uv;
			Color[] m_colors = mesh.colors;

			// add vertex
			for (int j = 0; j < m_vertices.Length; j++)
			{
				// Each vertex is scaled, rotated by the child's world rotation and moved by its
				// local position; children without vertex colors get white.
				pm.AddVertex( arrMesh[i].transform.rotation * Mul ( arrMesh[i].transform.localScale, m_vertices[j] ) + arrMesh[i].transform.localPosition, arrMesh[i].transform.rotation * m_normals[j], m_UVs[j], m_colors.Length > j ? m_colors[j] : Color.white );
			}

			// add triangles
			pm.AddTrianglesOffset( vertexOffset, mesh.triangles );
			// Triangle indices are shifted by the vertices already added: after a 24-vertex child,
			// the next child's index 0 becomes 24.
			vertexOffset += m_vertices.Length;

			arrMesh[i].gameObject.SetActive( false );
		}

		pm.EndEditMesh();

		gameObject.AddComponent<RebuildMeshFromData>().RebuildMesh();

		DestroyImmediate( this );
	}

	private void Awake ()
	{
		if ( Application.isPlaying )
			return;
		Combine();
	}

	private static Vector3 Mul ( Vector3 a, Vector3 b )
	{
		a.x *= b.x;
		a.y *= b.y;
		a.z *= b.z;
		return a;
	}
}
