/*
 * Sofa block: after the inherited toggle handling, a toggle click seats the player at the sofa's
 * voxel, facing by its stored direction.
 */
using UnityEngine;
using TelsaVel;
using UnityEngine.UI;
namespace TelsaVel
{
    public class VoxelSofaEvents : VoxelToggleEvents
    {
        public override void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
            base.OnButtonClick(buttonType, voxelInfo);
            if (buttonType == ButtonTypes.toggle)
            {
                Global.playerController.ChangeCondition(PlayerController.Condition.Sit, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), DirectionToVector3(voxelInfo.GetVoxel().dir));
            }
        }
        /// <summary>
        /// Codes 1, 2 and 3 give yaw 180, 270 and 90; any other code gives no rotation. This is the
        /// same mapping the dynamite uses.
        /// </summary>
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
