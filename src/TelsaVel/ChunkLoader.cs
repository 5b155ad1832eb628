/*
 * Loads the world around whatever object carries this component. Once Engine and ChunkManager are
 * initialized, each frame converts the position to a chunk index and calls
 * ChunkManager.SpawnChunks only when that index differs from the previous frame's.
 */
using UnityEngine;

namespace TelsaVel
{
      public class ChunkLoader : MonoBehaviour
      {
            private Index LastPos;
            private Index currentPos;
     
            private void Awake()
            {
            }
            public void Update()
            {
                  if (!Engine.Initialized || !ChunkManager.Initialized)
                  {
                        return;
                  }
      
                  currentPos = Engine.PositionToChunkIndex(transform.position);
                  if(!currentPos.IsEqual(LastPos))
                  {
                        ChunkManager.SpawnChunks(currentPos.x, currentPos.y, currentPos.z);
                  }
                  LastPos = currentPos;
            }
      }
}
