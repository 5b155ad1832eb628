using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// Base of the block events. The engine calls these on the block prefab of the voxel concerned;
    /// each does nothing until a subclass overrides it.
    /// </summary>
    public class VoxelEvents : MonoBehaviour
    {
        public virtual void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
        }

        public virtual void OnLook(VoxelInfo voxelInfo, GameObject blockSelection)
        {
        }

        public virtual void OnBlockPlace(VoxelInfo voxelInfo)
        {
        }

        /// <summary>
        /// Runs for each voxel of a chunk that was just filled from a save or the generator.
        /// </summary>
        public virtual void OnBlockSetSimple(Chunk chunk, Index voxelIndex, ushort dir)
        {
        }

        public virtual void OnBlockChange(VoxelInfo voxelInfo, bool changed)
        {
        }

        public virtual void OnBlockDestroy(VoxelInfo voxelInfo)
        {
        }

        public virtual void OnBlockEnter(GameObject enteringObject, VoxelInfo voxelInfo)
        {
        }

        public virtual void OnBlockStay(GameObject stayingObject, VoxelInfo voxelInfo)
        {
        }

        public virtual bool CanPlace(VoxelInfo voxelInfo)
        {
            return true;
        }

        public virtual ushort GetDiraction(VoxelInfo voxelInfo)
        {
            return 0;
        }
    }
}
