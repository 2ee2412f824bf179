/*
 * Merges the static procedural meshes under this object that share the level's base material into
 * one procedural mesh on this object, then hides their renderers. LateUpdate runs the merge once,
 * on the first frame in play mode.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
public class LevelMeshCombiner : MonoBehaviour {

    private bool isCombined = false;
    public float referenceTextureSize = 1024;

    void Start() {
    }

    void LateUpdate() {
        if (Application.isPlaying && !isCombined) {
            Combine();
            isCombined = true;
        }
    }

    public void Combine() {
        MeshGenerator.ProceduralMesh[] filters = GetComponentsInChildren<MeshGenerator.ProceduralMesh>();

        // Added after the children were gathered, so the combined mesh is never merged into
        // itself.
        var c = gameObject.AddComponent<MeshGenerator.ProceduralMesh>();
        c.material = GetComponent<Level>().baseMaterial;

        c.BeginEditMesh();

        c.useTexcoordsAsActualSize = false;
        // A 2048-wide texture with the default 1024 gives a ratio of 2, which scales every texture
        // coordinate.
        float referenceRatio = c.material.mainTexture.width / referenceTextureSize;

        int vertexOffset = 0;
        List<int> indexes = new List<int>();
        // Skipped meshes keep their renderers on; merged ones are hidden so only the combined copy
        // draws.
        foreach (MeshGenerator.ProceduralMesh filter in filters) {

            // Ignore moving objects
            if (filter.GetComponent<Rigidbody>()) {
                continue;
            }

            // Ignore Different materials
            if (filter.material != c.material) {
                continue;
            }

            if (filter.ignoreInCombine) {
                continue;
            }

            MeshGenerator.ProceduralMesh mesh = filter.GetComponent<MeshGenerator.ProceduralMesh>();
            if (!mesh) {
                continue;
            }

            // Vertexes
            for (int i = 0; i < mesh.vertexBuf.Count; i++) {
                // Each vertex is scaled by the filter's scale, then moved into world space along
                // with its normal.
                c.AddVertex(filter.transform.TransformPoint(MeshGenerator.ProceduralMesh.MulV3(mesh.vertexBuf[i].position, filter.scale)), filter.transform.TransformDirection(mesh.vertexBuf[i].normal), mesh.vertexBuf[i].texCoord * referenceRatio, mesh.vertexBuf[i].color);
            }

            for (int j = 0; j < mesh.indexBuf.Count; j++) {
                // Indices shift by the vertices already added: if the first mesh had 24 vertices,
                // the second mesh's index 0 becomes 24.
                indexes.Add(vertexOffset + mesh.indexBuf[j]);
            }

            var r = filter.GetComponent<Renderer>();
            r.enabled = false;
            vertexOffset += mesh.vertexBuf.Count;
        }

        c.AddTriangles(indexes.ToArray());

        c.EndEditMesh();
        System.GC.Collect();
    }



}
