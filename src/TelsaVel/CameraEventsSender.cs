/*
 * Sends the view to the blocks. Each frame it raycasts from the main camera along its view up to
 * Range against the chunk colliders, finds the voxel hit and the one in front of the face hit,
 * and calls that block's OnLook with the selection box, which is hidden when nothing is hit. The
 * toggle button is enabled while a toggle block is looked at, or while the player lies or sits.
 */
using UnityEngine;

namespace TelsaVel
{
    public class CameraEventsSender : MonoBehaviour
    {
        public float Range = 6;
        public GameObject blockSelection;

        private VoxelInfo m_VoxelInfo;

        void Update()
        {
            m_VoxelInfo = null;
            RaycastHit hit;
            int mask = ~(1 << LayerMask.NameToLayer("Ignore Raycast"));
            if (Camera.main != null && Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, Range, mask))
            {
                // The NoCollide trigger collider sits on a child of the chunk.
                Chunk chunk = hit.collider.GetComponent<Chunk>();
                if (chunk == null && hit.transform.parent != null)
                    chunk = hit.transform.parent.GetComponent<Chunk>();

                if (chunk != null)
                {
                    m_VoxelInfo = new VoxelInfo(chunk.PositionToVoxelIndex(hit.point - hit.normal * 0.5f), chunk);
                    m_VoxelInfo.adjacentIndex = chunk.PositionToVoxelIndex(hit.point + hit.normal * 0.5f);
                    if (m_VoxelInfo.GetVoxel().data == 0)
                        m_VoxelInfo = null;
                }
            }

            bool standing = Global.playerController.currentCondition == PlayerController.Condition.Stand;
            if (m_VoxelInfo == null)
            {
                blockSelection.GetComponent<Renderer>().enabled = false;
                Global.uiController.EnableToggle(!standing);
                return;
            }

            GameObject block = Engine.GetVoxelGameObject(m_VoxelInfo.GetVoxel().data);
            block.GetComponent<VoxelEvents>().OnLook(m_VoxelInfo, blockSelection);

            VoxelToggleEvents toggle = block.GetComponent<VoxelToggleEvents>();
            Global.uiController.EnableToggle(toggle != null || !standing);
            if (toggle != null)
                Global.uiController.TurnOnToggle(toggle.m_ToggleOn);
        }

        /// <summary>
        /// Passes a button to the block looked at: 1 adds, 2 deletes, 3 toggles. Toggling while
        /// lying or sitting stands the player up instead.
        /// </summary>
        public void OnClickButton(int buttonType)
        {
            if ((ButtonTypes)buttonType == ButtonTypes.toggle && Global.playerController.currentCondition != PlayerController.Condition.Stand)
            {
                Global.playerController.ChangeCondition(PlayerController.Condition.Stand, Vector3.zero, Vector3.zero);
                return;
            }

            if (m_VoxelInfo != null)
                Engine.GetVoxelGameObject(m_VoxelInfo.GetVoxel().data).GetComponent<VoxelEvents>().OnButtonClick((ButtonTypes)buttonType, m_VoxelInfo);
        }
    }
}
