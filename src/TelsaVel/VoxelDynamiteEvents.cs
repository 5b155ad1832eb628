/*
 * Dynamite block: a toggle click runs the inherited toggle and then detonates. Detonate spawns
 * SpawnableItem, which carries a Dynamite component, at the voxel, rotated by the stored
 * direction, hands it the VoxelInfo and clears the voxel. Placing only plays the sound, and simple
 * sets spawn nothing.
 */
using UnityEngine;
using TelsaVel;
using UnityEngine.UI;
namespace TelsaVel
{
    public class VoxelDynamiteEvents : VoxelToggleEvents
    {
        public override void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
            base.OnButtonClick(buttonType, voxelInfo);
            if (buttonType == ButtonTypes.toggle)
            {
                Detonate(voxelInfo, false);
            }
        }
        /// <summary>
        /// Overrides the base so placing never spawns SpawnableItem; that prefab is used only by
        /// Detonate.
        /// </summary>
        public override void OnBlockPlace(VoxelInfo voxelInfo)
        {
            if (voxelInfo.bPlaySound)
            {
                Instantiate(Global.playerController.audioSrc_AddBlock, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Quaternion.identity);
            }
        }
        public void Detonate(VoxelInfo voxelInfo, bool instantly)
        {
            if (SpawnableItem != null)
            {
                GameObject dynamiteObj = Instantiate(SpawnableItem, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Quaternion.Euler(DirectionToVector3(voxelInfo.GetVoxel().dir)));
                dynamiteObj.GetComponent<Dynamite>().voxelInfo = voxelInfo;
                // When instantly is true, the fuse becomes a single fixed timestep.
                if (instantly) dynamiteObj.GetComponent<Dynamite>().explosionTime = Time.fixedDeltaTime;
            }
            // The voxel is cleared even when there is no prefab.
            voxelInfo.SetVoxel(0, 0, true);
        }
        /// <summary>
        /// Empty override, so blocks set without a VoxelInfo create no spawned object.
        /// </summary>
        public override void OnBlockSetSimple(Chunk chunk, Index voxelIndex, ushort dir)
        {
        }
        private Vector3 DirectionToVector3(ushort dir)
        {
            if (dir == 1)
            {
                return new Vector3(0, 180, 0);
            }
            else if (dir == 2)
            {
                return new Vector3(0, 270, 0);
            }
            else if (dir == 3)
            {
                return new Vector3(0, 90, 0);
            }
            else
            {
                return new Vector3(0, 0, 0);
            }
        }
    }
}
