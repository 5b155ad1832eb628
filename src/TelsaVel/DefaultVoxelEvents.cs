/*
 * Defines how a block type reacts to clicks, looking, placement, change, destruction and objects
 * touching it. An add click checks the target with the held block's own component, then replaces a
 * plant or water cell or places into the empty neighbour, and spends one block from the current
 * inventory slot. A delete click spawns a particle effect and destroys the voxel. Placing,
 * changing or simply setting the block instantiates the optional SpawnableItem and records it in
 * the chunk under its voxel index, so the change-away and destroy paths can find and remove it
 * along with any plant above.
 */
using UnityEngine;
using TelsaVel;
using UnityEngine.UI;
namespace TelsaVel
{
    /// <summary>
    /// Subclasses in this namespace override CanPlace, the placement hooks or OnButtonClick, and
    /// the toggle-based ones call base.OnButtonClick before their own handling.
    /// </summary>
    public class DefaultVoxelEvents : VoxelEvents
    {
        /// <summary>
        /// Optional prefab created next to this block; when it is null, place, change and simple
        /// set create no extra object.
        /// </summary>
        public GameObject SpawnableItem;
        /// <summary>
        /// Block id whose mesh the delete particles use; 0 removes the ParticleSystem component
        /// from the spawned effect instead.
        /// </summary>
        public int particleBlockId;
        /// <summary>
        /// Minimum distance from the player's camera to the target cell; it is read from the held
        /// block's component, so each placeable block type sets its own.
        /// </summary>
        public float spawnDistansNearLimit = 1.2f;
        public SpawnType m_SpawnType = SpawnType.GroundAndWater;
        /// <summary>
        /// Add returns early without spending a block whenever a check fails; a block is spent only
        /// after a ChangeBlock or PlaceBlock call. Other button types, such as toggle, do nothing
        /// here.
        /// </summary>
        public override void OnButtonClick(ButtonTypes buttonType, VoxelInfo voxelInfo)
        {
            // The add path checks the cell the block goes into against the upper limit and the near
            // limit; the delete path checks the voxel that was hit against the lower limit.
            Vector3 worldAddPosition = voxelInfo.chunk.VoxelIndexToPosition(buttonType == ButtonTypes.add ? voxelInfo.adjacentIndex : voxelInfo.index);
            // Add button
            if (buttonType == ButtonTypes.add)
            {
                // The plant branch below passes this same voxelInfo on, so this flag is what makes
                // that path play the add sound; the other branches build their own VoxelInfo with
                // the flag set.
                voxelInfo.bPlaySound = true;
                if (worldAddPosition.y <= Engine.highLimit)
                {
                    // The near limit, CanPlace and GetDiraction all come from the held block's
                    // prefab, not from the clicked block, so the block being placed decides its
                    // own rules and orientation.
                    DefaultVoxelEvents placebleBlokEvents = Engine.GetVoxelGameObject(Inventory.HeldBlock).GetComponent<DefaultVoxelEvents>();
                    // Example: with the default 1.2, a target cell whose centre is 1 unit from the
                    // camera is rejected.
                    if (Vector3.Distance(worldAddPosition, Global.playerController.firstPerson.camera.transform.position) < placebleBlokEvents.spawnDistansNearLimit) return;
                    if (!placebleBlokEvents.CanPlace(voxelInfo)) return;
                    UI_Controller.InventoryBlock currentBlock = Global.uiController.GetCurrentInventoryBlock();
                    // Nothing is placed when no slot is selected or the selected slot is empty.
                    if (currentBlock == null || currentBlock.Count == 0) return;
                    ushort dir = placebleBlokEvents.GetDiraction(voxelInfo);
                    // Character blocks skip the plant and water branches and always go through
                    // PlaceBlock into the adjacent cell.
                    bool character = Engine.GetVoxelGameObject(Inventory.HeldBlock).GetComponent<VoxelCharacterEvents>() != null;
                    // Clicking a plant replaces the plant itself with the held block; if the held
                    // block is also a plant, nothing happens and nothing is spent.
                    if (voxelInfo.GetVoxelType().VPlant && !character)
                    {
                        if (!Engine.GetVoxelType(Inventory.HeldBlock).VPlant)
                        {
                            Voxel.ChangeBlock(voxelInfo, Inventory.HeldBlock, dir);
                        }
                        else return;
                    }
                    else if (voxelInfo.GetAdjacentVoxelType().GetComponent<VoxelWaterEvents>() != null && !character)
                    {
                        // Water in the target cell is swapped for the held block instead of having
                        // a block placed on top of it.
                        Voxel.ChangeBlock(new VoxelInfo(voxelInfo.adjacentIndex, voxelInfo.chunk) { bPlaySound = true }, Inventory.HeldBlock, dir);
                    }
                    else
                    {
                        // Usual case: a new block goes into the neighbouring cell on the clicked
                        // face.
                        Voxel.PlaceBlock(new VoxelInfo(voxelInfo.adjacentIndex, voxelInfo.chunk) { bPlaySound = true }, Inventory.HeldBlock, dir);
                    }
                    // Passing -1 spends one of the block shown in the current slot.
                    if (currentBlock.Count > 0) Global.uiController.AddPremiumBlockCount(currentBlock.blockIndex, -1);
                }
            } // Delete button
            else if (buttonType == ButtonTypes.delete)
            {
                if (worldAddPosition.y >= Engine.lowLimit)
                {
                    // The effect is spawned at the centre of the hit voxel before it is destroyed,
                    // with the prefab's own rotation.
                    GameObject particle = Instantiate(Global.playerController.ps_DeleteBlock, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Global.playerController.ps_DeleteBlock.transform.rotation);
                    if (particleBlockId == 0)
                    {
                        // Only the ParticleSystem component is removed; the instantiated object
                        // itself stays.
                        Destroy(particle.GetComponent<ParticleSystem>());
                    }
                    else
                    {
                        // Particles are drawn with the mesh of the configured block type.
                        particle.GetComponent<ParticleSystemRenderer>().mesh = Engine.GetVoxelType((ushort)particleBlockId).VMesh;
                    }
                    Voxel.DestroyBlock(voxelInfo);
                }
            }
        }
        /// <summary>
        /// Snaps the selection object onto the looked-at voxel, shows it and aligns it with the
        /// chunk's rotation; does nothing without a selection object.
        /// </summary>
        public override void OnLook(VoxelInfo voxelInfo, GameObject blockSelection)
        {
            // selection block 
            if (blockSelection != null)
            {
                blockSelection.transform.position = voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index);
                blockSelection.GetComponent<Renderer>().enabled = true;
                blockSelection.transform.rotation = voxelInfo.chunk.transform.rotation;
            }
        }
        /// <summary>
        /// After placement, spawns SpawnableItem at the voxel plus the prefab's local offset,
        /// unparents it and stores it in the chunk with the voxel index so OnBlockChange and
        /// OnBlockDestroy can find it later.
        /// </summary>
        public override void OnBlockPlace(VoxelInfo voxelInfo)
        {
            if (SpawnableItem != null)
            {
                Vector3 pos = voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index) + SpawnableItem.transform.localPosition;

                // Instantiate spawnable object
                AdditionalInformation additionalInf = new AdditionalInformation();
                additionalInf.spawnedObj = Instantiate(SpawnableItem, pos, SpawnableItem.transform.rotation);
                // The stored dir is cast to MeshRotation, and its angle is added to the prefab's
                // own rotation rather than replacing it.
                additionalInf.spawnedObj.transform.localEulerAngles += Engine.GetRotatioAngle((MeshRotation)voxelInfo.GetVoxel().dir);
                additionalInf.spawnedObj.transform.parent = null;
                additionalInf.index = voxelInfo.index;
                voxelInfo.chunk.SetSpawnedObject(additionalInf);
            }
            // Sound plays only when the caller flagged it, as the add-button paths do.
            if (voxelInfo.bPlaySound)
            {
                Instantiate(Global.playerController.audioSrc_AddBlock, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Quaternion.identity);
            }
        }
        /// <summary>
        /// Same spawn as OnBlockPlace for blocks set from a chunk and index without a VoxelInfo;
        /// the direction comes in directly and no sound is played.
        /// </summary>
        public override void OnBlockSetSimple(Chunk chunk, Index voxelIndex, ushort dir)
        {
            if (SpawnableItem != null)
            {
                Vector3 pos = chunk.VoxelIndexToPosition(voxelIndex) + SpawnableItem.transform.localPosition;

                // Instantiate spawnable object
                AdditionalInformation additionalInf = new AdditionalInformation();
                additionalInf.spawnedObj = Instantiate(SpawnableItem, pos, SpawnableItem.transform.rotation);
                additionalInf.spawnedObj.transform.localEulerAngles += Engine.GetRotatioAngle((MeshRotation)dir);
                additionalInf.spawnedObj.transform.parent = null;
                additionalInf.index = voxelIndex;
                chunk.SetSpawnedObject(additionalInf);
            }
        }
        /// <summary>
        /// With changed true this does what OnBlockPlace does; with false it does the same cleanup
        /// as OnBlockDestroy, minus the water check: a plant above is cleared and the recorded
        /// spawned object destroyed.
        /// </summary>
        public override void OnBlockChange(VoxelInfo voxelInfo, bool changed)
        {
            if (changed)
            {
                if (SpawnableItem != null)
                {
                    Vector3 pos = voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index) + SpawnableItem.transform.localPosition;

                    // Instantiate spawnable object
                    AdditionalInformation additionalInf = new AdditionalInformation();
                    additionalInf.spawnedObj = Instantiate(SpawnableItem, pos, SpawnableItem.transform.rotation);
                    additionalInf.spawnedObj.transform.localEulerAngles += Engine.GetRotatioAngle((MeshRotation)voxelInfo.GetVoxel().dir);
                    additionalInf.spawnedObj.transform.parent = null;
                    additionalInf.index = voxelInfo.index;
                    voxelInfo.chunk.SetSpawnedObject(additionalInf);
                }
                if (voxelInfo.bPlaySound)
                {
                    Instantiate(Global.playerController.audioSrc_AddBlock, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Quaternion.identity);
                }
            }
            else
            {
                // Destroy plant block above and spawned object
                Index adjacentUpIndex = new Index(voxelInfo.index.x, voxelInfo.index.y + 1, voxelInfo.index.z);

                // The data != 0 test comes first, so an empty cell above is never looked up as a
                // voxel type; only plant types are cleared.
                if (voxelInfo.chunk.GetVoxel(adjacentUpIndex).data != 0 && Engine.GetVoxelType(voxelInfo.chunk.GetVoxel(adjacentUpIndex).data).VPlant)
                {
                    voxelInfo.chunk.SetVoxel(adjacentUpIndex, 0, 0, true);
                }

                GameObject spawnedObject = voxelInfo.chunk.GetSpawnedObject(voxelInfo.index);
                if (spawnedObject != null)
                {
                    Destroy(spawnedObject);
                }
            }
        }
        /// <summary>
        /// Starts a water update for at most one adjacent water cell and at most one adjacent
        /// bubble water cell, then clears a plant above and the recorded spawned object.
        /// </summary>
        public override void OnBlockDestroy(VoxelInfo voxelInfo)
        {
            // check for water adjacent block
            for (int i = 0; i < 6; i++)//all directions
            {
                Index idx = voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, (Direction)i);
                ushort blockData = voxelInfo.chunk.GetVoxel(idx).data;
                // Because of the break, only the first matching neighbour in Direction order
                // starts an update; ids 95 and 201 are the ones this loop checks.
                if (blockData == 95 || blockData == 201)
                {
                    // A new instance of that block's prefab hosts the coroutine, since
                    // StartCoroutine runs on a MonoBehaviour; the instance is not destroyed here.
                    GameObject flowObj = GameObject.Instantiate(Engine.GetVoxelGameObject(blockData));
                    VoxelWaterEvents waterEvents = flowObj.GetComponent<VoxelWaterEvents>();
                    if (waterEvents != null)
                    {
                        // The update targets the neighbour's index, not the removed voxel, and
                        // receives this frame's delta time.
                        waterEvents.StartCoroutine(waterEvents.IEUpdateWater(voxelInfo.chunk, idx, Time.deltaTime));
                    }
                    break;

                }
            }
            // check for bubbleWater adjacent block
            for (int i = 0; i < 6; i++)//all directions
            {
                // A separate loop, so one water neighbour and one bubble water neighbour can each
                // start their own update.
                Index idx = voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, (Direction)i);
                ushort blockData = voxelInfo.chunk.GetVoxel(idx).data;
                if (blockData == 203)
                {//bubbleWater id = 203
                    GameObject flowObj = GameObject.Instantiate(Engine.GetVoxelGameObject(blockData));
                    VoxelWaterEvents waterEvents = flowObj.GetComponent<VoxelWaterEvents>();
                    if (waterEvents != null)
                    {
                        waterEvents.StartCoroutine(waterEvents.IEUpdateWater(voxelInfo.chunk, idx, Time.deltaTime));
                    }
                    break;

                }
            }
            // Destroy the plant block above
            Index adjacentUpIndex = new Index(voxelInfo.index.x, voxelInfo.index.y + 1, voxelInfo.index.z);

            // Same plant cleanup as the changed-false branch of OnBlockChange.
            if (voxelInfo.chunk.GetVoxel(adjacentUpIndex).data != 0 && Engine.GetVoxelType(voxelInfo.chunk.GetVoxel(adjacentUpIndex).data).VPlant)
            {
                voxelInfo.chunk.SetVoxel(adjacentUpIndex, 0, 0, true);
            }
            // Destroy added object 
            GameObject spawnedObj = voxelInfo.chunk.GetSpawnedObject(voxelInfo.index);
            if (spawnedObj != null)
            {
                Destroy(spawnedObj);
            }
        }
        /// <summary>
        /// A player entering the block starts JumpOver(10); other objects are ignored.
        /// </summary>
        public override void OnBlockEnter(GameObject enteringObject, VoxelInfo voxelInfo)
        {
            if (enteringObject.GetComponent<PlayerController>())
            {
                enteringObject.GetComponent<PlayerController>().StartCoroutine(enteringObject.GetComponent<PlayerController>().JumpOver(10));
            }
        }
        /// <summary>
        /// Players get JumpOver(5) and birds JumpOver(1); a new coroutine starts on every call.
        /// </summary>
        public override void OnBlockStay(GameObject stayingObject, VoxelInfo voxelInfo)
        {
            if (stayingObject.GetComponent<PlayerController>())
            {
                stayingObject.GetComponent<PlayerController>().StartCoroutine(stayingObject.GetComponent<PlayerController>().JumpOver(5));
            }
            else if (stayingObject.GetComponent<Bird_AI>())
            {
                stayingObject.GetComponent<Bird_AI>().StartCoroutine(stayingObject.GetComponent<Bird_AI>().JumpOver(1));
            }
        }
        /// <summary>
        /// Moves a copy of the voxel index one step against the player's dominant facing axis and
        /// returns a code for the neighbour it lands on: back 1, forward 0, left 2, right 3, and 0
        /// when it matches none of them.
        /// </summary>
        public override ushort GetDiraction(VoxelInfo voxelInfo)
        {
            Index forwardDirIndex = new Index(voxelInfo.index.x, voxelInfo.index.y, voxelInfo.index.z);
            // x wins ties against y and z, and y wins ties against z.
            if (Mathf.Abs(Global.playerController.transform.forward.x) >= Mathf.Abs(Global.playerController.transform.forward.y)
                && Mathf.Abs(Global.playerController.transform.forward.x) >= Mathf.Abs(Global.playerController.transform.forward.z))
            {
                // transform.forward is a unit vector, so its largest component is at least about
                // 0.577 in size and rounds to +1 or -1. Example: forward (0.8, 0.1, 0.59) picks x
                // and moves the index to x - 1.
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
            if (forwardDirIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.back)))
            {
                return 1;
            }
            else if (forwardDirIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.forward)))
            {
                return 0;
            }
            else if (forwardDirIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.left)))
            {
                return 2;
            }
            else if (forwardDirIndex.IsEqual(voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, Direction.right)))
            {
                return 3;
            }
            else
            {
                return 0;
            }
        }
    }
}
