/*
 * Builds one chunk's render mesh and collider geometry on a ThreadPool thread. Before calling
 * Start, the owner sets SideLength, the cube collider template and one Faces list per submesh.
 * DoWork then walks every voxel and skips empty ones and ones hidden on all six sides. For the
 * rest it appends rotated, offset vertices, UVs and indices to the public lists. OnWorkComplete
 * fires on the pool thread once the walk ends, even after an exception.
 */
using UnityEngine;
using TelsaVel;

using System;
using System.Threading;
using System.Collections.Generic;


public class SBSThread
{
    public Chunk m_Chunk;

    public int SideLength;

    /// <summary>
    /// These are running vertex counts for each output. A voxel's triangle indices are offset by
    /// the count before it; then the count grows by that voxel's vertex total.
    /// </summary>
    public int FaceCount;
    public int SolidFaceCount;
    public int NoCollideFaceCount;

    public List<Vector3> Vertices = new List<Vector3>();
    /// <summary>
    /// Holds one index list per submesh, chosen by VSubmeshIndex. None are created here, so the
    /// caller must supply enough of them.
    /// </summary>
    public List<List<int>> Faces = new List<List<int>>();
    public List<Vector2> UVs = new List<Vector2>();

    public List<Vector3> SolidColliderVertices = new List<Vector3>();
    public List<int> SolidColliderFaces = new List<int>();
    public List<Vector3> NoCollideVertices = new List<Vector3>();
    public List<int> NoCollideFaces = new List<int>();

    public Vector3[] m_CubeVertices;
    public int[] m_CubeTriangles;
    public int m_CubeVertexCount;


    public delegate void WorkCompleteHandler(SBSThread worker);

    public event WorkCompleteHandler OnWorkComplete;
    
    public SBSThread (Chunk _Chunk){
        m_Chunk = _Chunk;
    }
    
    public void Start(){
        ThreadPool.QueueUserWorkItem(new WaitCallback(this.DoWork));
    }
    
    private void DoWork(object stateInformation){
        try
        {
            // The counters live outside the loops and are reset by hand after each inner loop. The
            // walk covers every coordinate from 0 to SideLength - 1.
            int x = 0, y = 0, z = 0;

            m_Chunk.GetNeighbors();
      
            for (; x < this.SideLength; x++) {
                for (; y < this.SideLength; y++) {
                    for (; z < this.SideLength; z++) {
                        ushort data = this.m_Chunk.GetVoxel(x, y, z).data;
                        if (data != 0) {
                            Voxel newVoxel = Engine.GetSBSVoxelType(data);

                            // A voxel with solid neighbours on all six sides adds neither render
                            // geometry nor a collider.
                            if (!CheckAllAdjacent(x, y, z)) {
                                CreateCustomMesh(data, x, y, z, newVoxel);
                            }
                        }
                    }
                    z = 0;
                }
                y = 0;
            }
        }
        catch(Exception err)
        {
             Debug.LogError("Thread Error: " + err);
        }

        if (OnWorkComplete != null)
            OnWorkComplete(this);
    }
  
    /// <summary>
    /// Returns true only when all six Direction neighbours are solid; the first neighbour that is
    /// not solid ends the check.
    /// </summary>
    public bool CheckAllAdjacent(int x, int y, int z)
    {
        for (int i = 0; i < 6; i++) {
            int adjacentIndex = m_Chunk.GetAdjacentIndex(x, y, z, (Direction)i);
            if (Engine.GetSBSVoxelType(m_Chunk.GetVoxel(adjacentIndex).data).VTransparency != Transparency.solid) {
                return false;
            }
        }
        return true;
    }


    void CreateCustomMesh(ushort voxel, int x, int y, int z, Voxel mesh)
    {

        
        if(Faces == null)
            Debug.Log("Error No Faces");
        
        Voxel voxelType = Engine.GetSBSVoxelType(voxel);

        if (mesh != null && mesh.VertexPos != null && mesh.UV != null && mesh.Triangles != null) {
            List<Vector3> vertexPos = new List<Vector3>();
            // Whenever a chunk is set, the voxel's own dir replaces the type's default VRotation.
            var vrotation = voxelType.VRotation;
            if (m_Chunk != null)
            {
                vrotation = (MeshRotation)m_Chunk.GetVoxel(x, y, z).dir;
            }
            // Rotations turn the model about the Y axis. Back maps (1, 0, 0.5) to (-1, 0, -0.5),
            // right and left are opposite quarter turns, and any other value keeps the model as
            // built.
            if (vrotation == MeshRotation.back)
            {
                foreach (Vector3 vertex in mesh.VertexPos)
                {
                    vertexPos.Add(new Vector3(-vertex.x, vertex.y, -vertex.z));
                }
            }
            else if (vrotation == MeshRotation.right)
            {
                foreach (Vector3 vertex in mesh.VertexPos)
                {
                    vertexPos.Add(new Vector3(vertex.z, vertex.y, -vertex.x));
                }
            }
            else if (vrotation == MeshRotation.left)
            {
                foreach (Vector3 vertex in mesh.VertexPos)
                {
                    vertexPos.Add(new Vector3(-vertex.z, vertex.y, vertex.x));
                }
            }
            else
            {
                foreach (Vector3 vertex in mesh.VertexPos)
                {
                    vertexPos.Add(vertex);
                }
            }
            // Adding the voxel position moves the model into chunk space. For example, vertex
            // (0.5, 1, 0) of voxel (3, 2, 7) lands at (3.5, 3, 7). With FaceCount 8, triangle 0,
            // 1, 2 is written as 8, 9, 10.
            foreach (Vector3 v in vertexPos) {
                Vertices.Add(v + new Vector3(x, y, z));
            }
            foreach (Vector2 mUV in mesh.UV) {
                UVs.Add(mUV);
            }
            foreach (int mTriangle in mesh.Triangles) {
                    if(Faces[voxelType.VSubmeshIndex] != null)
                        Faces[voxelType.VSubmeshIndex].Add(FaceCount + mTriangle);
            }
            FaceCount += mesh.VertexPos.Length;

            // Mesh-type colliders reuse the rotated vertices but keep their own SolidFaceCount
            // offset.
            if (Engine.GenerateColliders && Engine.GetSBSVoxelType(voxel).VColliderType == ColliderType.mesh) {
                foreach (Vector3 v in vertexPos) {
                    SolidColliderVertices.Add(v + new Vector3(x, y, z));
                }
                foreach (int mTriangle in mesh.Triangles) {
                    SolidColliderFaces.Add(SolidFaceCount + mTriangle);
                }
                SolidFaceCount += mesh.VertexPos.Length;
            }
            vertexPos = null;
        }

        // Cube-type voxels get a solid cube and return early. Every other type with nonzero data,
        // mesh types included, gets a cube in the no-collide lists.
        if (Engine.GenerateColliders) {
            if (Engine.GetSBSVoxelType(voxel).VColliderType == ColliderType.cube) {
                AddCubeMesh(x, y, z, true);
                return;
            }
            if (voxel != 0) {
                AddCubeMesh(x, y, z, false);
            }
        }
    }


    /// <summary>
    /// Appends the cube template at (x, y, z) to the solid or the no-collide lists, offsetting its
    /// indices by that list's running count.
    /// </summary>
    private void AddCubeMesh(int x, int y, int z, bool solid)
    {
        if (solid) {
            foreach (Vector3 newVert in m_CubeVertices) {
                SolidColliderVertices.Add(newVert + new Vector3(x, y, z));
            }
            foreach (int newTri in m_CubeTriangles) {
                SolidColliderFaces.Add(SolidFaceCount + newTri);
            }
            SolidFaceCount += m_CubeVertexCount;
        }
        else
        {
            foreach (Vector3 newVert in m_CubeVertices) {
                NoCollideVertices.Add(newVert + new Vector3(x, y, z));
            }
            foreach (int newTri in m_CubeTriangles) {
                NoCollideFaces.Add(NoCollideFaceCount + newTri);
            }
            NoCollideFaceCount += m_CubeVertexCount;
        }
    }
}
