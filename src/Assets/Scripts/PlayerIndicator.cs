/*
 * Draws a colored ground marker that trails its character. Start builds a 1.5 x 1.5 quad in a
 * separate root GameObject, and Update eases it toward the character's XZ position at a fixed
 * height.
 */
using UnityEngine;

public class PlayerIndicator : MonoBehaviour
{
    public static Color[] playerColors = new Color[]{Color.red, Color.blue, Color.green, Color.yellow};
    GameObject markerObject;
    public int playerIndex;
    public Material material;
    float markerHeight = 0.52f;
    float markerScale = 0.5f;
	// Use this for initialization
	void Start ()
    {
        markerObject = new GameObject( "Marker" );
        var mesh = markerObject.AddComponent<MeshGenerator.ProceduralMesh>();
        mesh.material = material;
        mesh.useTexcoordsAsActualSize = false;
        mesh.BeginEditMesh();
        // Vertex colour comes from playerColors by playerIndex, so the index must be between 0 and
        // 3.
        mesh.AddVertex( new Vector3( -0.75f, 0f, -0.75f ), Vector3.up, new Vector2( 1f,0f), playerColors[playerIndex] );
        mesh.AddVertex(new Vector3(0.75f, 0f, -0.75f), Vector3.up, new Vector2(1f, 1f), playerColors[playerIndex]);
        mesh.AddVertex(new Vector3(0.75f, 0f, 0.75f), Vector3.up, new Vector2(0f, 1f), playerColors[playerIndex]);
        mesh.AddVertex(new Vector3(-0.75f, 0f, 0.75f), Vector3.up, new Vector2(0f, 0f), playerColors[playerIndex]);
        // Two triangles over the four corners, in order, form the quad.
        mesh.AddTriangles(new int[] { 0, 1, 2, 0, 2, 3 });
        mesh.EndEditMesh();
      
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Moves deltaTime * 5 of the remaining gap each frame, about 0.083 at 60 fps, so the
        // marker lags behind quick moves.
        markerObject.transform.position = Vector3.Lerp(markerObject.transform.position, new Vector3(transform.position.x,
            markerHeight, transform.position.z), Time.deltaTime * 5f);
	}
}
