/*
 * Merges mesh instances into one new mesh: each instance's vertices and normals are moved by its
 * transform, and the triangles of its submesh are offset into one triangle list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> triangles = new List<int>();

        foreach (MeshInstance combine in combines)
        {
            int offset = vertices.Count;

            foreach (Vector3 v in combine.mesh.vertices)
            {
                vertices.Add(combine.transform.MultiplyPoint(v));
            }
            foreach (Vector3 n in combine.mesh.normals)
            {
                normals.Add(combine.transform.MultiplyVector(n).normalized);
            }
            uv.AddRange(combine.mesh.uv);
            foreach (int index in combine.mesh.GetTriangles(combine.subMeshIndex))
            {
                triangles.Add(index + offset);
            }
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();
        mesh.uv = uv.ToArray();
        mesh.triangles = triangles.ToArray();
        return mesh;
    }
}
