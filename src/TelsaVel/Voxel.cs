using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// The block type on each block prefab, and the calls that put blocks into the world while
    /// telling the old and new blocks' events.
    /// </summary>
    public class Voxel : MonoBehaviour
    {
        public Mesh VMesh;
        /// <summary>
        /// Taken from VMesh when the engine wakes, so the mesh thread reads plain arrays.
        /// </summary>
        [HideInInspector]
        public Vector3[] VertexPos;
        [HideInInspector]
        public Vector2[] UV;
        [HideInInspector]
        public int[] Triangles;
        public MeshRotation VRotation;
        public int VSubmeshIndex;
        public Transparency VTransparency;
        public ColliderType VColliderType = ColliderType.cube;
        public bool VPlant;

        /// <summary>
        /// Sets the block and calls its OnBlockPlace; a character block spawns its creature there
        /// instead of a voxel.
        /// </summary>
        public static void PlaceBlock(VoxelInfo voxelInfo, ushort data, ushort dir)
        {
            GameObject block = Engine.GetVoxelGameObject(data);
            VoxelCharacterEvents character = block.GetComponent<VoxelCharacterEvents>();
            if (character != null)
            {
                character.SpawnCharacter(voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), data, voxelInfo);
                return;
            }

            voxelInfo.SetVoxel(data, dir, true);
            VoxelEvents events = block.GetComponent<VoxelEvents>();
            if (events != null)
            {
                events.OnBlockPlace(voxelInfo);
            }
        }

        /// <summary>
        /// The old block hears OnBlockChange(false) before the swap, the new one
        /// OnBlockChange(true) after it.
        /// </summary>
        public static void ChangeBlock(VoxelInfo voxelInfo, ushort data, ushort dir)
        {
            VoxelEvents oldEvents = Engine.GetVoxelGameObject(voxelInfo.GetVoxel().data).GetComponent<VoxelEvents>();
            if (oldEvents != null)
            {
                oldEvents.OnBlockChange(voxelInfo, false);
            }

            voxelInfo.SetVoxel(data, dir, true);
            VoxelEvents newEvents = Engine.GetVoxelGameObject(data).GetComponent<VoxelEvents>();
            if (newEvents != null)
            {
                newEvents.OnBlockChange(voxelInfo, true);
            }
        }

        /// <summary>
        /// Clears the voxel, then tells the removed block, so its neighbours see the gap.
        /// </summary>
        public static void DestroyBlock(VoxelInfo voxelInfo)
        {
            VoxelEvents events = Engine.GetVoxelGameObject(voxelInfo.GetVoxel().data).GetComponent<VoxelEvents>();

            voxelInfo.SetVoxel(0, 0, true);
            if (events != null)
            {
                events.OnBlockDestroy(voxelInfo);
            }
        }
    }
}
