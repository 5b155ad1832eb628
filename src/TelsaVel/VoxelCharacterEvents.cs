/*
 * SpawnCharacter instantiates the SpawnableItem prefab at a position plus the prefab's local
 * offset. If the new object has a Character_AI, it gets the block id and is added to the global
 * character list. The overload that takes a VoxelInfo also sets the character's starting rotation
 * from the player's facing, choosing the axis the same way as DefaultVoxelEvents.GetDiraction.
 */
using UnityEngine;
using TelsaVel;
using UnityEngine.UI;
namespace TelsaVel
{
    public class VoxelCharacterEvents : DefaultVoxelEvents
    {
        // spawn character
        public void SpawnCharacter(Vector3 pos, ushort id)
        {
            // Without a prefab nothing is spawned or registered.
            if (SpawnableItem != null)
            {
                Vector3 spawnPos = pos + SpawnableItem.transform.localPosition;

                // Instantiate spawnable object
                GameObject spawnObject = Instantiate(SpawnableItem, spawnPos, SpawnableItem.transform.rotation);
                Character_AI charAi = spawnObject.GetComponent<Character_AI>();
                if (charAi != null)
                {
                    // The block id is stored on the character before it is added to the global
                    // list.
                    charAi.voxelID = id;
                    Global.characterData.m_Data.Add(charAi);
                }
            }
        }
        /// <summary>
        /// Same spawn as the two-argument overload, plus a start rotation code taken from where the
        /// player looks relative to voxelInfo's index.
        /// </summary>
        public void SpawnCharacter(Vector3 pos, ushort id, VoxelInfo voxelInfo)
        {
            if (SpawnableItem != null)
            {
                Vector3 spawnPos = pos + SpawnableItem.transform.localPosition;

                // Instantiate spawnable object
                GameObject spawnObject = Instantiate(SpawnableItem, spawnPos, SpawnableItem.transform.rotation);
                Character_AI charAi = spawnObject.GetComponent<Character_AI>();
                if (charAi != null)
                {
                    charAi.voxelID = id;
                    Global.characterData.m_Data.Add(charAi);
                }
                // Steps the index one cell against the player's dominant facing axis; x wins ties,
                // then y.
                Index forwardDirIndex = new Index(voxelInfo.index.x, voxelInfo.index.y, voxelInfo.index.z);
                if (Mathf.Abs(Global.playerController.transform.forward.x) >= Mathf.Abs(Global.playerController.transform.forward.y)
                    && Mathf.Abs(Global.playerController.transform.forward.x) >= Mathf.Abs(Global.playerController.transform.forward.z))
                {
                    forwardDirIndex.x -= Mathf.RoundToInt(Global.playerController.transform.forward.x);
                }
                else if (Mathf.Abs(Global.playerController.transform.forward.y) >= Mathf.Abs(Global.playerController.transform.forward.z))
                {
                    forwardDirIndex.y -= Mathf.RoundToInt(Global.playerController.transform.forward.y);
                }
                else
                {
                    forwardDirIndex.z -= Mathf.RoundToInt(Global.playerController.transform.forward.z);
                }
                // The codes match GetDiraction (forward 0, back 1, left 2, right 3), but no match
                // gives -1 here instead of 0.
                if (forwardDirIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.forward)))
                {
                    charAi.InitStartRotation(0);
                }
                else if (forwardDirIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.back)))
                {
                    charAi.InitStartRotation(1);
                }
                else if (forwardDirIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.left)))
                {
                    charAi.InitStartRotation(2);
                }
                else if (forwardDirIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.right)))
                {
                    charAi.InitStartRotation(3);
                }
                else
                {
                    charAi.InitStartRotation(-1);
                }
            }
        }
    }
}
