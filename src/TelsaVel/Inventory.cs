using UnityEngine;
using TelsaVel;

namespace TelsaVel
{
    /// <summary>
    /// Holds the id of the block being held 
    /// </summary>
    public class Inventory : MonoBehaviour
    {
        /// <summary>
        /// Static, so every instance and caller shares one held block.
        /// </summary>
        public static ushort HeldBlock; //index of block
        public void SetHeldBlock(ushort index)
        {
            HeldBlock = index;
            // The player controller is kept in step with the held block.
            Global.playerController.SetCurrentBlock(index);
            Debug.Log("Held block is now:" + index.ToString());
        }
    }
}
