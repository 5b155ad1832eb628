/*
 * Keeps the loaded chunks by chunk index. SpawnChunks makes the chunks within the spawn distance
 * of a chunk index from the chunk prefab and removes, after saving, those beyond it. The mesh
 * thread looks chunks up too, so the table is locked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// All members are static and share one scene instance, set in Awake, which supplies the chunk
    /// prefab. The table is static too, so Awake empties whatever an earlier scene left in it.
    /// SpawnChunks first saves and unloads the chunks outside a cube of ChunkSpawnDistance around
    /// the given chunk index, then creates and fills the missing ones inside it, with y kept within
    /// the world's chunk rows.
    /// </summary>
    public class ChunkManager : MonoBehaviour
    {
        public GameObject ChunkObject;

        public static bool Initialized;

        private static ChunkManager m_Instance;
        /// <summary>
        /// Keyed by the chunk index as a tuple of x, y, z.
        /// </summary>
        private static Dictionary<(int, int, int), Chunk> m_Chunks = new Dictionary<(int, int, int), Chunk>();

        void Awake()
        {
            m_Instance = this;
            lock (m_Chunks)
            {
                m_Chunks.Clear();
            }
            Initialized = true;
        }

        public static Chunk GetChunk(int x, int y, int z)
        {
            lock (m_Chunks)
            {
                Chunk chunk;
                m_Chunks.TryGetValue((x, y, z), out chunk);
                return chunk;
            }
        }

        public static void SpawnChunks(int x, int y, int z)
        {
            int distance = Engine.ChunkSpawnDistance;
            List<Chunk> loaded;
            lock (m_Chunks)
            {
                // A copy, so the loop below can unload and remove chunks without changing the
                // collection it walks.
                loaded = new List<Chunk>(m_Chunks.Values);
            }

            foreach (Chunk chunk in loaded)
            {
                Index index = chunk.ChunkIndex;
                // A cube test: with distance 2, a chunk three steps away on any one axis is
                // removed.
                if (Mathf.Abs(index.x - x) > distance || Mathf.Abs(index.y - y) > distance || Mathf.Abs(index.z - z) > distance)
                {
                    chunk.Save();
                    chunk.Unload();
                    lock (m_Chunks)
                    {
                        m_Chunks.Remove((index.x, index.y, index.z));
                    }
                }
            }

            for (int cx = x - distance; cx <= x + distance; cx++)
            {
                for (int cz = z - distance; cz <= z + distance; cz++)
                {
                    // Only rows 0 to HeightChunks - 1 exist, so a distance of 2 around y = 0
                    // spawns rows 0 to 2.
                    for (int cy = Mathf.Max(0, y - distance); cy <= Mathf.Min(Engine.HeightChunks - 1, y + distance); cy++)
                    {
                        if (GetChunk(cx, cy, cz) != null)
                            continue;

                        Vector3 position = new Vector3(cx, cy, cz) * Engine.ChunkSideLength;
                        Chunk chunk = Instantiate(m_Instance.ChunkObject, position, Quaternion.identity).GetComponent<Chunk>();
                        chunk.ChunkIndex = new Index(cx, cy, cz);
                        // Registered before Fill, so neighbours filled later can reach it; a chunk
                        // filled earlier reads this one as air.
                        lock (m_Chunks)
                        {
                            m_Chunks[(cx, cy, cz)] = chunk;
                        }
                        chunk.Fill();
                    }
                }
            }
        }

        public static void SaveChunks()
        {
            // Holds the lock for the whole pass, so the mesh thread waits on lookups until every
            // chunk is written.
            lock (m_Chunks)
            {
                foreach (Chunk chunk in m_Chunks.Values)
                {
                    chunk.Save();
                }
            }
        }
    }
}
