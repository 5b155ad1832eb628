/*
 * Bed block: after the inherited toggle handling, a toggle click puts the player into the Lie
 * condition at the bed's voxel, oriented by the bed's stored direction code.
 */
using UnityEngine;
using TelsaVel;
using UnityEngine.UI;
namespace TelsaVel
{
    public class VoxelBedEvents : VoxelToggleEvents
    {
        public override void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
            base.OnButtonClick(buttonType, voxelInfo);
            if (buttonType == ButtonTypes.toggle)
            {
                Global.playerController.ChangeCondition(PlayerController.Condition.Lie, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), DirectionToVector3(voxelInfo.GetVoxel().dir));
            }
        }
        /// <summary>
        /// Codes 1, 2 and 3 give yaw 270, 0 and 180; any other code, including 0, gives yaw 90.
        /// Every result is tilted 270 on x.
        /// </summary>
        private Vector3 DirectionToVector3(ushort dir)
        {
            if (dir == 1)
            {
                return new Vector3(270, 270, 0);
            }
            else if (dir == 2)
            {
                return new Vector3(270, 0, 0);
            }
            else if (dir == 3)
            {
                return new Vector3(270, 180, 0);
            }
            else
            {
                return new Vector3(270, 90, 0);
            }
        }
    }
}
