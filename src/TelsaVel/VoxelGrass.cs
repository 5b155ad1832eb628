/*
 * Grass blocks spawn no item and play no sound when placed.
 */
using UnityEngine;
using TelsaVel;
using UnityEngine.UI;
namespace TelsaVel
{
    public class VoxelGrass : DefaultVoxelEvents
    {
        public override void OnBlockPlace(VoxelInfo voxelInfo)
        {
        }
    }
}
