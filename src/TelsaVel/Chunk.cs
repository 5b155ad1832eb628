/*
 * A cube of SideLength voxels, each a block id and a dir. Indices just outside the chunk read
 * and write the neighbour chunk. Its voxels come from the world's save, else from the terrain
 * generator for Engine.TerrainType. A changed chunk rebuilds its mesh on the thread pool through
 * SBSThread; the next Update applies the result to the MeshFilter, the solid collider and the
 * NoCollide trigger collider.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// Stores a chunk's voxels in two parallel flat arrays, ids in m_Data and dirs in m_Dir, both
    /// at (x * SideLength + y) * SideLength + z. Every coordinate goes through Owner, so one call
    /// serves this chunk or a loaded neighbour. Fill must run first, since it sizes the arrays and
    /// loads or generates them; before that, GetVoxel reads air for this chunk. SetVoxel only flags
    /// m_MeshDirty; Update turns the flag into one SBSThread job and applies its result on a later
    /// frame. Save and Load walk the arrays in the same order, so a chunk reads back what it wrote.
    /// </summary>
    public class Chunk : MonoBehaviour
    {
        /// <summary>
        /// Fill replaces this with Engine.ChunkSideLength. Owner and the index math apply this
        /// chunk's length to its neighbours too, so all chunks must share one length.
        /// </summary>
        public int SideLength = 16;
        /// <summary>
        /// The cube that each collider voxel adds to the collider meshes.
        /// </summary>
        public Mesh m_CubeMesh;
        /// <summary>
        /// Filled in ApplyMesh from the worker's NoCollide lists, apart from the solid MeshCollider
        /// on the chunk itself.
        /// </summary>
        public MeshCollider m_NoCollideCollider;
        /// <summary>
        /// Set by ChunkManager before Fill; it names the save file and offsets the world
        /// coordinates in Generate.
        /// </summary>
        [HideInInspector]
        public Index ChunkIndex;
        /// <summary>
        /// Filled by GetNeighbors in the order of m_DirectionOffsets; an entry is null where no
        /// chunk was loaded at that moment.
        /// </summary>
        [HideInInspector]
        public Chunk[] NeighborChunks = new Chunk[6];
        [HideInInspector]
        public int waterLevel;

        /// <summary>
        /// Both are allocated in Fill with SideLength cubed entries; an id of 0 is an empty voxel.
        /// </summary>
        private ushort[] m_Data, m_Dir;
        /// <summary>
        /// Keyed by the owner's local flat index; Unload destroys the values.
        /// </summary>
        private Dictionary<int, GameObject> m_SpawnedObjects = new Dictionary<int, GameObject>();
        /// <summary>
        /// Set by Fill and SetVoxel, cleared by Update when it starts a job.
        /// </summary>
        private bool m_MeshDirty;
        /// <summary>
        /// A non-null worker means a job was started on an earlier frame and its result is still to
        /// be applied.
        /// </summary>
        private SBSThread m_Worker;
        private ManualResetEventSlim m_WorkDone;
        /// <summary>
        /// Read once on the main thread in Fill and handed to every worker, which cannot read Mesh
        /// properties off the main thread.
        /// </summary>
        private Vector3[] m_CubeVertices;
        private int[] m_CubeTriangles;

        /// <summary>
        /// Looked up by (int)Direction in GetAdjacentIndex and by loop counter elsewhere, so its
        /// order must match Direction and NeighborChunks.
        /// </summary>
        private static readonly Index[] m_DirectionOffsets = new Index[]
        {
            new Index(0, 1, 0), new Index(0, -1, 0), new Index(1, 0, 0), new Index(-1, 0, 0), new Index(0, 0, 1), new Index(0, 0, -1)
        };

        public string SavePath
        {
            // One file per chunk index; Save and Load both use this path.
            get { return Engine.WorldPath + "Chunk_" + ChunkIndex + ".pix"; }
        }

        /// <summary>
        /// Reads the voxels back from the save, or generates them, then lets each block restore its
        /// spawned object through OnBlockSetSimple.
        /// </summary>
        public void Fill()
        {
            m_CubeVertices = m_CubeMesh.vertices;
            m_CubeTriangles = m_CubeMesh.triangles;
            // Taken from Engine so every chunk's arrays and index math agree.
            SideLength = Engine.ChunkSideLength;
            waterLevel = Engine.SeaLevel;
            m_Data = new ushort[SideLength * SideLength * SideLength];
            m_Dir = new ushort[m_Data.Length];

            // A Bonus load never reads a save, and Save writes none for it, so it always starts
            // from Generate.
            if (Global.loadType != Global.LoadType.Bonus && File.Exists(SavePath))
            {
                Load();
            }
            else
            {
                Generate();
            }

            // Caches one VoxelEvents per block id, so each id's GameObject is looked up once per
            // chunk, not once per voxel; every stored id must be below Blocks.Length.
            VoxelEvents[] events = new VoxelEvents[Engine.EngineInstance.Blocks.Length];
            for (int i = 0; i < m_Data.Length; i++)
            {
                if (m_Data[i] == 0)
                    continue;

                if (events[m_Data[i]] == null)
                    events[m_Data[i]] = Engine.GetVoxelGameObject(m_Data[i]).GetComponent<VoxelEvents>();
                if (events[m_Data[i]] != null)
                    events[m_Data[i]].OnBlockSetSimple(this, new Index(i / (SideLength * SideLength), i / SideLength % SideLength, i % SideLength), m_Dir[i]);
            }
            // The first mesh is built by the next Update.
            m_MeshDirty = true;
        }

        /// <summary>
        /// Runs of equal voxels: block id, dir and length, each a 16-bit value.
        /// </summary>
        public void Save()
        {
            if (Global.loadType == Global.LoadType.Bonus)
                return;

            Directory.CreateDirectory(Engine.WorldPath);
            using (BinaryWriter writer = new BinaryWriter(File.Create(SavePath)))
            {
                // A chunk of 16 cubed air voxels saves as one record, 0, 0, 4096, which is six
                // bytes.
                for (int i = 0; i < m_Data.Length;)
                {
                    int run = 1;
                    // The run is capped at ushort.MaxValue so its length fits the 16-bit field.
                    while (i + run < m_Data.Length && run < ushort.MaxValue && m_Data[i + run] == m_Data[i] && m_Dir[i + run] == m_Dir[i])
                        run++;

                    writer.Write(m_Data[i]);
                    writer.Write(m_Dir[i]);
                    writer.Write((ushort)run);
                    i += run;
                }
            }
        }

        private void Load()
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(SavePath)))
            {
                for (int i = 0; i < m_Data.Length;)
                {
                    ushort data = reader.ReadUInt16();
                    ushort dir = reader.ReadUInt16();
                    // Read into an int so that i + run is added without 16-bit wrap.
                    int run = reader.ReadUInt16();
                    for (int end = i + run; i < end; i++)
                    {
                        m_Data[i] = data;
                        m_Dir[i] = dir;
                    }
                }
            }
        }

        /// <summary>
        /// Type 0: hills of grass and dirt over stone, bedrock (140) at the bottom, sand and water
        /// (201 below the sea level, 95 at it) in the hollows, grass (30) and flowers (31) on top.
        /// Type 1: flat grass above the sea level.
        /// </summary>
        private void Generate()
        {
            for (int x = 0; x < SideLength; x++)
            {
                for (int z = 0; z < SideLength; z++)
                {
                    // World coordinates keep the noise and the plant hash continuous across chunk
                    // borders.
                    int worldX = ChunkIndex.x * SideLength + x;
                    int worldZ = ChunkIndex.z * SideLength + z;
                    int height = Engine.SeaLevel + 1;
                    if (Engine.TerrainType == 0)
                    {
                        // The seed shifts the sampled region of the noise; the second, finer layer
                        // adds a quarter of the detail to the broad hills.
                        float offset = Engine.WorldSeed % 1000;
                        float noise = Mathf.PerlinNoise((worldX + offset) * 0.04f, (worldZ - offset) * 0.04f) * 0.75f + Mathf.PerlinNoise((worldX - offset) * 0.13f, (worldZ + offset) * 0.13f) * 0.25f;
                        // Noise near 0 to 1 gives heights of about 4 to 22.
                        height = 4 + (int)(noise * 18);
                    }
                    // Keeps the low five bits, 0 to 31; only 0 and 1 place a plant, so about one
                    // column in 16 gets id 30 or 31.
                    int plant = (worldX * 73856093 ^ worldZ * 19349663 ^ Engine.WorldSeed) & 31;

                    for (int y = 0; y < SideLength; y++)
                    {
                        int worldY = ChunkIndex.y * SideLength + y;
                        ushort data = 0;
                        // The checks run top-down: bedrock at world y 0 wins over all, water only
                        // fills above the ground and up to the sea level, and plants only grow on
                        // dry columns.
                        if (worldY == 0)
                            data = 140;
                        else if (worldY < height - 3)
                            data = 3;
                        else if (worldY < height)
                            data = 2;
                        else if (worldY == height)
                            data = (ushort)(height > Engine.SeaLevel ? 1 : 5);
                        else if (worldY < Engine.SeaLevel)
                            data = 201;
                        else if (worldY == Engine.SeaLevel)
                            data = 95;
                        else if (worldY == height + 1 && Engine.TerrainType == 0 && plant < 2)
                            data = (ushort)(30 + plant);

                        // Same flat layout as GetVoxel and SetVoxel.
                        m_Data[(x * SideLength + y) * SideLength + z] = data;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the chunk that holds the index and makes the index local to it; null where that
        /// chunk is not loaded.
        /// </summary>
        private Chunk Owner(ref int x, ref int y, ref int z)
        {
            if (x >= 0 && y >= 0 && z >= 0 && x < SideLength && y < SideLength && z < SideLength)
                return this;

            // If FloorDiv(-1, 16) is -1, x = -1 becomes 15 in the chunk one step down on x.
            int cx = Engine.FloorDiv(x, SideLength), cy = Engine.FloorDiv(y, SideLength), cz = Engine.FloorDiv(z, SideLength);
            x -= cx * SideLength;
            y -= cy * SideLength;
            z -= cz * SideLength;
            return ChunkManager.GetChunk(ChunkIndex.x + cx, ChunkIndex.y + cy, ChunkIndex.z + cz);
        }

        public CustomVoxelData GetVoxel(int x, int y, int z)
        {
            Chunk owner = Owner(ref x, ref y, ref z);
            // ChunkManager registers a chunk before Fill, so a neighbour can be found while its
            // arrays are still null; both cases read as air.
            if (owner == null || owner.m_Data == null)
                return new CustomVoxelData(0, 0);

            int i = (x * SideLength + y) * SideLength + z;
            return new CustomVoxelData(owner.m_Data[i], owner.m_Dir[i]);
        }

        public CustomVoxelData GetVoxel(Index index)
        {
            return GetVoxel(index.x, index.y, index.z);
        }

        /// <summary>
        /// Reads a flat index from GetAdjacentIndex(x, y, z, direction).
        /// </summary>
        public CustomVoxelData GetVoxel(int flatIndex)
        {
            // Padded by one voxel on each side: with SideLength 16, flat index 325 gives 325 / 324
            // - 1 = 0, 325 / 18 % 18 - 1 = -1, 325 % 18 - 1 = 0.
            int padded = SideLength + 2;
            return GetVoxel(flatIndex / (padded * padded) - 1, flatIndex / padded % padded - 1, flatIndex % padded - 1);
        }

        /// <summary>
        /// With updateMesh the chunk, and a neighbour that shares the voxel's face, rebuild their
        /// meshes.
        /// </summary>
        public void SetVoxel(Index index, ushort data, ushort dir, bool updateMesh)
        {
            int x = index.x, y = index.y, z = index.z;
            Chunk owner = Owner(ref x, ref y, ref z);
            if (owner == null)
                return;

            int i = (x * SideLength + y) * SideLength + z;
            owner.m_Data[i] = data;
            owner.m_Dir[i] = dir;
            if (updateMesh)
            {
                owner.m_MeshDirty = true;
                // A voxel on a border shows faces in the next chunk, so each face neighbour's
                // owner rebuilds too; neighbours inside the same chunk just flag it again.
                for (int d = 0; d < 6; d++)
                {
                    Index offset = m_DirectionOffsets[d];
                    int nx = x + offset.x, ny = y + offset.y, nz = z + offset.z;
                    Chunk neighbor = owner.Owner(ref nx, ref ny, ref nz);
                    if (neighbor != null)
                        neighbor.m_MeshDirty = true;
                }
            }
        }

        public Index GetAdjacentIndex(Index index, Direction direction)
        {
            Index offset = m_DirectionOffsets[(int)direction];
            return new Index(index.x + offset.x, index.y + offset.y, index.z + offset.z);
        }

        /// <summary>
        /// A flat index that also covers the layer of voxels around the chunk, for GetVoxel(int).
        /// </summary>
        public int GetAdjacentIndex(int x, int y, int z, Direction direction)
        {
            Index offset = m_DirectionOffsets[(int)direction];
            int padded = SideLength + 2;
            // With SideLength 16 and the offset (0, -1, 0), voxel (0, 0, 0) gives ((0 + 1) * 18 +
            // 0) * 18 + 1 = 325, which GetVoxel(int) reads as (0, -1, 0).
            return ((x + offset.x + 1) * padded + y + offset.y + 1) * padded + z + offset.z + 1;
        }

        public Index PositionToVoxelIndex(Vector3 position)
        {
            Vector3 local = position - transform.position;
            return new Index(Mathf.FloorToInt(local.x + 0.5f), Mathf.FloorToInt(local.y + 0.5f), Mathf.FloorToInt(local.z + 0.5f));
        }

        public Vector3 VoxelIndexToPosition(Index index)
        {
            return transform.position + new Vector3(index.x, index.y, index.z);
        }

        public VoxelInfo GetVoxelInfo(Index index)
        {
            return new VoxelInfo(index, this);
        }

        public void GetNeighbors()
        {
            for (int d = 0; d < 6; d++)
            {
                Index offset = m_DirectionOffsets[d];
                NeighborChunks[d] = ChunkManager.GetChunk(ChunkIndex.x + offset.x, ChunkIndex.y + offset.y, ChunkIndex.z + offset.z);
            }
        }

        public void SetSpawnedObject(AdditionalInformation info)
        {
            int x = info.index.x, y = info.index.y, z = info.index.z;
            Chunk owner = Owner(ref x, ref y, ref z);
            if (owner != null)
                owner.m_SpawnedObjects[(x * SideLength + y) * SideLength + z] = info.spawnedObj;
        }

        public GameObject GetSpawnedObject(Index index)
        {
            int x = index.x, y = index.y, z = index.z;
            Chunk owner = Owner(ref x, ref y, ref z);
            GameObject spawned = null;
            if (owner != null)
                owner.m_SpawnedObjects.TryGetValue((x * SideLength + y) * SideLength + z, out spawned);
            return spawned;
        }

        /// <summary>
        /// Removes the chunk with the objects its blocks spawned.
        /// </summary>
        public void Unload()
        {
            foreach (GameObject spawned in m_SpawnedObjects.Values)
            {
                if (spawned != null)
                    Destroy(spawned);
            }
            Destroy(gameObject);
        }

        void Update()
        {
            if (m_Worker != null)
            {
                // Blocks the main thread until the job from an earlier frame finishes, then
                // applies its lists.
                m_WorkDone.Wait();
                ApplyMesh(m_Worker);
                m_Worker = null;
            }

            if (m_MeshDirty)
            {
                m_MeshDirty = false;
                // At most one job per chunk runs; changes made while it runs are picked up by the
                // next frame's job.
                m_Worker = new SBSThread(this);
                m_Worker.SideLength = SideLength;
                m_Worker.m_CubeVertices = m_CubeVertices;
                m_Worker.m_CubeTriangles = m_CubeTriangles;
                m_Worker.m_CubeVertexCount = m_CubeVertices.Length;
                // One face list per submesh, added before the worker starts.
                for (int i = 0; i < Engine.SubmeshCount; i++)
                    m_Worker.Faces.Add(new List<int>());

                // The delegate captures this local, so each job sets its own event.
                ManualResetEventSlim workDone = new ManualResetEventSlim();
                m_WorkDone = workDone;
                m_Worker.OnWorkComplete += delegate { workDone.Set(); };
                m_Worker.Start();
            }
        }

        private void ApplyMesh(SBSThread worker)
        {
            Mesh mesh = new Mesh();
            mesh.vertices = worker.Vertices.ToArray();
            mesh.uv = worker.UVs.ToArray();
            mesh.subMeshCount = worker.Faces.Count;
            for (int i = 0; i < worker.Faces.Count; i++)
                mesh.SetTriangles(worker.Faces[i], i);
            // Only the rendered mesh needs normals; the collider meshes take the vertices and
            // triangles alone.
            mesh.RecalculateNormals();
            GetComponent<MeshFilter>().mesh = mesh;

            Mesh solid = new Mesh();
            solid.vertices = worker.SolidColliderVertices.ToArray();
            solid.triangles = worker.SolidColliderFaces.ToArray();
            GetComponent<MeshCollider>().sharedMesh = solid;

            Mesh noCollide = new Mesh();
            noCollide.vertices = worker.NoCollideVertices.ToArray();
            noCollide.triangles = worker.NoCollideFaces.ToArray();
            m_NoCollideCollider.sharedMesh = noCollide;
        }
    }
}
