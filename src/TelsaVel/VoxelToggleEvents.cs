/*
 * Toggle blocks run the default click handling, then on a toggle click swap themselves for
 * ToggleBlockIndex and keep the same direction; an index of 0 turns the swap off.
 */
using UnityEngine;
using TelsaVel;
using UnityEngine.UI;
namespace TelsaVel
{
    public class VoxelToggleEvents : DefaultVoxelEvents
    {
        public int ToggleBlockIndex;
        public bool m_ToggleOn;
        public override void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
            base.OnButtonClick(buttonType, voxelInfo);
            if (buttonType == ButtonTypes.toggle && ToggleBlockIndex != 0)
            {
                Voxel.ChangeBlock(voxelInfo, (ushort)ToggleBlockIndex, voxelInfo.GetVoxel().dir);
            }
        }
    }
}
