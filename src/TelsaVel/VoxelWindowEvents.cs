/*
 * Window blocks may be placed only when the voxel's type is a plant or its adjacentIndex is the
 * index directly above its index.
 */
using UnityEngine;
namespace TelsaVel
{
      public class VoxelWindowEvents : DefaultVoxelEvents
      {
        public override bool CanPlace(VoxelInfo voxelInfo)
        {
            if (voxelInfo.GetVoxelType().VPlant || voxelInfo.adjacentIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.up))) // check if window is on a plant voxel or top
            {
                return true;
            }
            return false;
        }
    }
}
