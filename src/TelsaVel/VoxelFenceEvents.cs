/*
 * Fence blocks can be placed only by clicking the top face of a block, or onto a plant; otherwise
 * they behave like DefaultVoxelEvents.
 */
using UnityEngine;
using TelsaVel;
using UnityEngine.UI;
namespace TelsaVel
{
    public class VoxelFenceEvents : DefaultVoxelEvents
    {
        public override bool CanPlace(VoxelInfo voxelInfo)
        {
            if (voxelInfo.GetVoxelType().VPlant || voxelInfo.adjacentIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.up)))
            {
                return true;
            }
            else return false;
        }
    }
}
