/*
 * The scene's voxel engine. It holds the block prefabs by id (0 is air) and the world settings,
 * which the rest of the game reads through statics copied from the inspector when it wakes. A
 * world lives in its own folder under DataPath; World.pix keeps its terrain type and seed, and
 * the engine saves the world when the app pauses or quits. The bonus level's world is never
 * saved.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace TelsaVel
{
    public class Engine : MonoBehaviour
    {
        public GameObject[] Blocks;
        public int lChunkSpawnDistance = 2;
        public int lChunkSideLength = 16;
        /// <summary>
        /// Chunks stacked from y 0 up; none are made above or below.
        /// </summary>
        public int lHeightChunks = 4;
        public int lHighLimit = 60;
        public int lLowLimit = 1;
        public int lSeaLevel = 12;
        public bool lGenerateColliders = true;
        public string lDefaultWorldName = "World";

        public static Engine EngineInstance;
        public static bool Initialized;
        public static int ChunkSpawnDistance, ChunkSideLength, HeightChunks, SubmeshCount;
        public static int highLimit, lowLimit, SeaLevel;
        public static bool GenerateColliders;
        /// <summary>
        /// The new-world dropdown's index: 0 natural ground, 1 flat ground.
        /// </summary>
        public static int TerrainType;
        public static int WorldSeed;
        public static bool m_CanSendPush;
        public static string WorldName, DataPath, WorldPath;

        private static Voxel[] m_VoxelTypes;

        void Awake()
        {
            EngineInstance = this;
            ChunkSpawnDistance = lChunkSpawnDistance;
            ChunkSideLength = lChunkSideLength;
            HeightChunks = lHeightChunks;
            highLimit = lHighLimit;
            lowLimit = lLowLimit;
            SeaLevel = lSeaLevel;
            GenerateColliders = lGenerateColliders;

            WorldName = PlayerPrefs.GetString("WorldName", lDefaultWorldName);
            DataPath = Application.persistentDataPath + "/Worlds";
            WorldPath = DataPath + "/" + WorldName + "/";

            // The mesh thread reads these plain copies instead of the prefabs.
            m_VoxelTypes = new Voxel[Blocks.Length];
            SubmeshCount = 1;
            for (int i = 0; i < Blocks.Length; i++)
            {
                if (Blocks[i] == null)
                    continue;

                Voxel voxel = Blocks[i].GetComponent<Voxel>();
                if (voxel.VMesh != null)
                {
                    voxel.VertexPos = voxel.VMesh.vertices;
                    voxel.UV = voxel.VMesh.uv;
                    voxel.Triangles = voxel.VMesh.triangles;
                }
                SubmeshCount = Mathf.Max(SubmeshCount, voxel.VSubmeshIndex + 1);
                m_VoxelTypes[i] = voxel;
            }

            if (Global.loadType == Global.LoadType.New && Directory.Exists(WorldPath))
            {
                // A new world of an existing name starts over.
                Directory.Delete(WorldPath, true);
            }

            string settings = Global.ReadFile(WorldPath + "World.pix");
            if (Global.loadType != Global.LoadType.Bonus && settings.Length > 0)
            {
                string[] values = settings.Split(',');
                TerrainType = int.Parse(values[0]);
                WorldSeed = int.Parse(values[1]);
            }
            else
            {
                WorldSeed = Random.Range(0, 100000);
            }
            Initialized = true;
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
                SaveWorldInstant();
        }

        void OnApplicationQuit()
        {
            SaveWorldInstant();
        }

        /// <summary>
        /// Writes the loaded chunks, the player, the creatures and the hotbar under WorldPath.
        /// </summary>
        public static void SaveWorldInstant()
        {
            if (Global.loadType == Global.LoadType.Bonus)
                return;

            Directory.CreateDirectory(WorldPath);
            Global.WriteFile(WorldPath + "World.pix", TerrainType + "," + WorldSeed);
            ChunkManager.SaveChunks();

            Global.playerController.SavePlayerData();
            Global.characterData.SaveData();
            Global.uiController.SaveInventory();
            Global.uiController.SaveBoughtPremiumBlocks();
            Debug.Log("World saved: " + WorldName);
        }

        public static GameObject GetVoxelGameObject(ushort data)
        {
            return EngineInstance.Blocks[data];
        }

        public static Voxel GetVoxelType(ushort data)
        {
            return EngineInstance.Blocks[data].GetComponent<Voxel>();
        }

        /// <summary>
        /// For the mesh thread: reads the copies made when the engine woke.
        /// </summary>
        public static Voxel GetSBSVoxelType(ushort data)
        {
            return m_VoxelTypes[data];
        }

        public static Index PositionToChunkIndex(Vector3 position)
        {
            return new Index(FloorDiv(Mathf.FloorToInt(position.x + 0.5f), ChunkSideLength),
                FloorDiv(Mathf.FloorToInt(position.y + 0.5f), ChunkSideLength),
                FloorDiv(Mathf.FloorToInt(position.z + 0.5f), ChunkSideLength));
        }

        /// <summary>
        /// The chunk object that holds the position, or null where none is loaded.
        /// </summary>
        public static GameObject PositionToChunk(Vector3 position)
        {
            Index index = PositionToChunkIndex(position);
            Chunk chunk = ChunkManager.GetChunk(index.x, index.y, index.z);
            return chunk != null ? chunk.gameObject : null;
        }

        public static int FloorDiv(int value, int divisor)
        {
            return value >= 0 ? value / divisor : (value + 1) / divisor - 1;
        }

        /// <summary>
        /// The turn about y that a voxel's dir gives its spawned object.
        /// </summary>
        public static Vector3 GetRotatioAngle(MeshRotation rotation)
        {
            if (rotation == MeshRotation.back)
                return new Vector3(0, 180, 0);
            if (rotation == MeshRotation.left)
                return new Vector3(0, 270, 0);
            if (rotation == MeshRotation.right)
                return new Vector3(0, 90, 0);
            return Vector3.zero;
        }

        /// <summary>
        /// The direction that a water piece's dir stands for: along its edge, with the water it
        /// came from on its right, so a side piece's forward and back are where its corners go and
        /// its left is the open side.
        /// </summary>
        public static Direction MeshRotationToDirection(MeshRotation rotation)
        {
            if (rotation == MeshRotation.back)
                return Direction.left;
            if (rotation == MeshRotation.left)
                return Direction.forward;
            if (rotation == MeshRotation.right)
                return Direction.back;
            return Direction.right;
        }

        /// <summary>
        /// After a frame, runs one UpdateWater pass for the voxel on a throwaway instance of its
        /// block, while it still holds water. The pass writes only next to its voxel: each voxel
        /// there that it turns into water is queued for a pass of its own, so water spreads until
        /// a pass changes nothing.
        /// </summary>
        public IEnumerator IEAddWaterVoxelToUpdate(VoxelInfo voxelInfo)
        {
            yield return new WaitForSeconds(Time.deltaTime);

            GameObject block = GetVoxelGameObject(voxelInfo.GetVoxel().data);
            if (block.GetComponent<VoxelWaterEvents>() != null)
            {
                Index[] around = new Index[27];
                CustomVoxelData[] before = new CustomVoxelData[27];
                for (int i = 0; i < 27; i++)
                {
                    around[i] = new Index(voxelInfo.index.x + i % 3 - 1, voxelInfo.index.y + i / 3 % 3 - 1, voxelInfo.index.z + i / 9 - 1);
                    before[i] = voxelInfo.chunk.GetVoxel(around[i]);
                }

                GameObject flowObj = Instantiate(block);
                flowObj.GetComponent<VoxelWaterEvents>().UpdateWater(voxelInfo.chunk, voxelInfo.index);

                for (int i = 0; i < 27; i++)
                {
                    CustomVoxelData after = voxelInfo.chunk.GetVoxel(around[i]);
                    if ((after.data != before[i].data || after.dir != before[i].dir) && GetVoxelGameObject(after.data).GetComponent<VoxelWaterEvents>() != null)
                        StartCoroutine(IEAddWaterVoxelToUpdate(voxelInfo.chunk.GetVoxelInfo(around[i])));
                }
            }
        }
    }
}
