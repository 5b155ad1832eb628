/*
 * Ladder blocks can be placed only on a side face of a block that is not transparent, that is when
 * the target cell is its back, forward, left or right neighbour. Any other face, or a transparent
 * clicked block, is rejected.
 */
using UnityEngine;
using TelsaVel;
using UnityEngine.UI;
namespace TelsaVel
{
    public class VoxelLadderEvents : DefaultVoxelEvents
    {
        public override bool CanPlace(VoxelInfo voxelInfo)
        {
            if (voxelInfo.GetVoxelType().VTransparency != Transparency.transparent)
            {
                if (voxelInfo.adjacentIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.back)))
                {
                    return true;
                }
                else if (voxelInfo.adjacentIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.forward)))
                {
                    return true;
                }
                else if (voxelInfo.adjacentIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.left)))
                {
                    return true;
                }
                else if (voxelInfo.adjacentIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.right)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
