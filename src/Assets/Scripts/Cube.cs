/*
 * Builds a unit cube centred on the origin from six quads, each rotated so it faces one axis
 * normal and pushed out half a unit. flipNormals negates each normal, which turns every face
 * inward. Every face uses the same textureFrame UV rectangle and the inherited color.
 */
using UnityEngine;

public class Cube : LevelMesh {

	public bool flipNormals = false;
	public Rect textureFrame = new Rect(0, 0, 32, 32);

	private static Vector3[] normals = new Vector3[]{Vector3.up, Vector3.down, Vector3.left, Vector3.right, Vector3.forward, Vector3.back};
	/// <summary>
	/// Quad corners in the XY plane; LookRotation sends its +Z to the face normal.
	/// </summary>
	private static Vector3[] face = new Vector3[] 
	{
		new Vector3(-.5f,.5f,0), 
		new Vector3(.5f,.5f,0),
		new Vector3(.5f,-.5f,0),
		new Vector3(-.5f,-.5f,0)
	};
	
	protected override void UpdateMesh()
	{
		mesh.BeginEditMesh();
		for(int i=0; i<6; i++){
			
			Quaternion rot = Quaternion.LookRotation(normals[i]*(flipNormals ? -1 : 1));
			
			int id = mesh.AddVertex(rot*face[0]+normals[i]*0.5f*(flipNormals ? -1 : 1), normals[i]*(flipNormals ? -1 : 1), new Vector2(textureFrame.xMin, textureFrame.yMin), color);
			mesh.AddVertex(rot*face[1]+normals[i]*0.5f*(flipNormals ? -1 : 1), normals[i]*(flipNormals ? -1 : 1), new Vector2(textureFrame.xMax, textureFrame.yMin), color);
			mesh.AddVertex(rot*face[2]+normals[i]*0.5f*(flipNormals ? -1 : 1), normals[i]*(flipNormals ? -1 : 1), new Vector2(textureFrame.xMax, textureFrame.yMax), color);
			mesh.AddVertex(rot*face[3]+normals[i]*0.5f*(flipNormals ? -1 : 1), normals[i]*(flipNormals ? -1 : 1), new Vector2(textureFrame.xMin, textureFrame.yMax), color);
			// Two triangles per face, built from the four vertices just added at offsets 0 to 3.
			mesh.AddTriangles(new int[]{id, id+3, id+2, id, id+2, id+1});
		}

		// Adds another pair of triangles over vertices 0 to 3, the first face, with winding that
		// follows flipNormals.
		if (flipNormals) {
			mesh.AddTriangles (new int[]{2, 1, 0, 2, 0, 3});
		} else {
			mesh.AddTriangles (new int[]{0, 3, 2, 0, 2, 1});
		}
		
		mesh.EndEditMesh();
	}
}
