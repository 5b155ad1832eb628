/*
 * Raises voxel enter and stay events for the GameObject carrying it. Each frame it samples the
 * voxel at its position raised by height and looks up that voxel's block prefab. If the prefab has
 * VoxelEvents and either a collider type other than none or VoxelWaterEvents, it calls
 * OnBlockEnter when the chunk or index changed since the last frame, and OnBlockStay otherwise.
 */
using UnityEngine;
namespace TelsaVel
{
      public class ColliderEventsSender : MonoBehaviour
      {
            private Index LastIndex;
            private Chunk LastChunk;
            private GameObject voxelObject;
            private Vector3 pos;
            /// <summary>
            /// Vertical offset of the sample point; for example, 1.5 samples the voxel 1.5 units
            /// above the pivot.
            /// </summary>
            public float height = 0;
            public void Update()
            {
                  GameObject chunkObject = Engine.PositionToChunk(transform.position);
                  if (chunkObject == null)
                  {
                        return;
                  }
                  pos = transform.position;
                  pos.y += height;
                  Chunk chunkController = chunkObject.GetComponent<Chunk>();
                  Index voxelIndex = chunkController.PositionToVoxelIndex(pos);
                  VoxelInfo voxelInfo = new VoxelInfo(voxelIndex, chunkController);
                  voxelObject = Engine.GetVoxelGameObject(voxelInfo.GetVoxel().data);
                  VoxelEvents events = voxelObject.GetComponent<VoxelEvents>();
                  // check if in voxel
                  if (events != null)
                  {
                        if (voxelObject.GetComponent<Voxel>().VColliderType != ColliderType.none || voxelObject.GetComponent<VoxelWaterEvents>() != null)
                        {
                              if (chunkController != LastChunk || !voxelIndex.IsEqual(LastIndex))// new index?
                              {
                                    events.OnBlockEnter(gameObject, voxelInfo); // tell object inside the voxel
                              }
                              else
                              {
                                    events.OnBlockStay(gameObject, voxelInfo); // tell object inside the voxel
                              }
                        }
                  }
                  // These are not updated when PositionToChunk returns null, because of the early
                  // return above; the next comparison then uses the last voxel seen inside a
                  // chunk.
                  LastChunk = chunkController;
                  LastIndex = voxelIndex;
            }
      
      }
}
