/*
 * Drives water in a voxel world by reacting to block events and rewriting neighbouring voxels.
 * Place, change and destroy events queue water voxels through
 * Engine.EngineInstance.IEAddWaterVoxelToUpdate, remove nearby side or corner pieces after a short
 * delay, and clean up any object spawned with the block. UpdateWater runs one spreading pass for a
 * single voxel: it fills vertically, turns open horizontal neighbours into side or corner pieces,
 * and then destroys the GameObject it runs on. OnBlockEnter and OnBlockStay are called by
 * ColliderEventsSender and switch the player to swimming or tell animals they are in water.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace TelsaVel
{
      public class VoxelWaterEvents : DefaultVoxelEvents
      {
     
            public Type m_type; // tag type for the voxel
            /// <summary>
            /// Block ids for the three water variants, set per prefab. Elsewhere data 0 is treated
            /// as no voxel, so these must be nonzero and distinct; left at 0, every air voxel would
            /// match emptyID, sideID and cornerID.
            /// </summary>
            public int emptyID = 0;
            public int cornerID = 0;
            public int sideID = 0;
            public enum Type : int
            {
                  Empty = 0,
                  Corner = 1,
                  Side = 2,
                  Full = 3,
            }
            /// <summary>
            /// When water is placed, it queues this voxel for a water update, then may spawn the
            /// block's decoration item and a placement sound.
            /// </summary>
            public override void OnBlockPlace(VoxelInfo voxelInfo)
            {
                  // The coroutine is hosted by the engine instance, not by this component, so it
                  // keeps running whatever happens to this component's GameObject.
                  Engine.EngineInstance.StartCoroutine(Engine.EngineInstance.IEAddWaterVoxelToUpdate(voxelInfo));

                  // Only prefabs with a SpawnableItem create an object; the object is left
                  // unparented and tracked by the chunk instead.
                  if (SpawnableItem != null)
                  {
                        Vector3 pos = voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index); // get block voxel position in world space
                        // The item is placed at the voxel position plus the prefab's local offset,
                        // e.g. a voxel at (4,2,7) with an item offset of (0,0.5,0) gives
                        // (4,2.5,7).
                        pos += SpawnableItem.transform.localPosition; // get item position in world space
                        AdditionalInformation info = new AdditionalInformation();
                        info.spawnedObj = GameObject.Instantiate(SpawnableItem, pos, SpawnableItem.transform.rotation);
                        // Adds the block's facing, the voxel's dir read as a MeshRotation, on top
                        // of the prefab's own rotation.
                        info.spawnedObj.transform.localEulerAngles += Engine.GetRotatioAngle((MeshRotation)voxelInfo.GetVoxel().dir);
                        info.spawnedObj.transform.parent = null;
                        info.index = voxelInfo.index;
                        // The index is stored with the object so that OnBlockChange and
                        // OnBlockDestroy can find it with GetSpawnedObject and destroy it.
                        voxelInfo.chunk.SetSpawnedObject(info);
                  }
                  //Sound
                  if (voxelInfo.bPlaySound)
                  {
                        // A sound prefab is created at the voxel position, but only when the
                        // caller set bPlaySound.
                        GameObject.Instantiate(Global.playerController.audioSrc_AddBlock, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Quaternion.identity);
                  }
                  //End Sound         
            }

            /// <summary>
            /// When changed is true, this repeats the placement path. When changed is false, the
            /// water is treated as leaving this voxel: its horizontal neighbours react and the
            /// spawned item is removed.
            /// </summary>
            public override void OnBlockChange(VoxelInfo voxelInfo, bool changed)
            {
                  if (changed)
                  {
                        Engine.EngineInstance.StartCoroutine(Engine.EngineInstance.IEAddWaterVoxelToUpdate(voxelInfo));

                        if (SpawnableItem != null)
                        {
                              Vector3 pos = voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index); // get block voxel position in world space
                              pos += SpawnableItem.transform.localPosition; // get item position in world space
                              AdditionalInformation info = new AdditionalInformation();
                              info.spawnedObj = GameObject.Instantiate(SpawnableItem, pos, SpawnableItem.transform.rotation);
                              info.spawnedObj.transform.localEulerAngles += Engine.GetRotatioAngle((MeshRotation)voxelInfo.GetVoxel().dir);
                              info.spawnedObj.transform.parent = null;
                              info.index = voxelInfo.index;
                              voxelInfo.chunk.SetSpawnedObject(info);
                        }
                        //Sound
                        if (voxelInfo.bPlaySound)
                        {
                              GameObject.Instantiate(Global.playerController.audioSrc_AddBlock, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Quaternion.identity);
                        }
                        //End Sound
                  }
                  else
                  {
                        // Unlike OnBlockDestroy, this does not check the two vertical directions 0
                        // and 1.
                        for (int i = 2; i < 6; i++) // check the 4 side directions to see water will flow from voxelInfo
                        {
                              Index outIndex = voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, (Direction)i);
                              ushort data = voxelInfo.chunk.GetVoxel(outIndex).data;
                              // Neighbours holding id 95 or emptyID are queued to run their own
                              // UpdateWater pass.
                              if (data == 95 || data == emptyID)// if the adjacent block the empty water
                              {
                                    Engine.EngineInstance.StartCoroutine(Engine.EngineInstance.IEAddWaterVoxelToUpdate(voxelInfo.chunk.GetVoxelInfo(outIndex)));  // add the block to update list
                              }
                              else if (data == sideID || data == cornerID) // if the adjacent block is a side or corner water
                              {
                                    VoxelInfo voxel = new VoxelInfo(outIndex, voxelInfo.chunk); // create voxel info for side/corner block
                                    // A new instance of the id 95 prefab is created only to host
                                    // the delayed destroy; IEVoxelDestroy destroys that instance
                                    // when it finishes.
                                    GameObject waterVoxel = GameObject.Instantiate(Engine.GetVoxelGameObject(95)); // spawn temporary empty water
                                    VoxelWaterEvents voxelWaterEvents = waterVoxel.GetComponent<VoxelWaterEvents>();
                                    // The coroutine runs on the new instance, so it does not
                                    // depend on the component handling this event.
                                    voxelWaterEvents.StartCoroutine(voxelWaterEvents.IEVoxelDestroy(voxel));
                              }
                        }
                        //destroy spawnObject
                        GameObject spawnObect = voxelInfo.chunk.GetSpawnedObject(voxelInfo.index);
                        // The spawned item is removed whether or not any neighbour reacted.
                        if (spawnObect != null)
                        {
                              Destroy(spawnObect);
                        }
                  }
            }
            /// <summary>
            /// Waits for one frame's worth of time, destroys the given block through
            /// Voxel.DestroyBlock, then destroys the GameObject running the coroutine. It must
            /// therefore be started on a throwaway instance, as the callers here do.
            /// </summary>
            public IEnumerator IEVoxelDestroy(VoxelInfo voxelInfo)
            {
                  // Time.deltaTime is read once when the coroutine starts, so the wait equals the
                  // length of the frame in which it was started.
                  yield return new WaitForSeconds(Time.deltaTime);
                  Voxel.DestroyBlock(voxelInfo);
                  Destroy(this.gameObject);
            }
            /// <summary>
            /// Runs when a water block is removed and checks all six neighbours so that nearby
            /// water can react to the gap.
            /// </summary>
            public override void OnBlockDestroy(VoxelInfo voxelInfo)
            {
                  for (int i = 0; i < 6; i++)//check 6 directions to see if voxelInfo destroyed
                  {
                        Index adjacentIndex = voxelInfo.chunk.GetAdjacentIndex(voxelInfo.index, (Direction)i);
                        ushort data = voxelInfo.chunk.GetVoxel(adjacentIndex).data;
                        // The down check comes first in the chain, so an emptyID voxel below is
                        // rewritten to id 95 rather than queued. An emptyID voxel in any other
                        // direction falls through to the queueing branch.
                        if (i == (int)Direction.down && data == emptyID) // check below
                        {
                              voxelInfo.chunk.SetVoxel(adjacentIndex, 95, 0, true);
                        }
                        else if (data == 95 || data == emptyID)//check adjacent blocks. If they are empty water then add them to update list
                        {
                              Engine.EngineInstance.StartCoroutine(Engine.EngineInstance.IEAddWaterVoxelToUpdate(voxelInfo.chunk.GetVoxelInfo(adjacentIndex)));
                        }
                        else if (data == sideID || data == cornerID) // if they are side or corner water then keep their position and Destroy them
                        {
                              // Side and corner neighbours are not kept: each one is removed
                              // through IEVoxelDestroy, hosted on a newly spawned id 95 instance.
                              VoxelInfo voxel = new VoxelInfo(adjacentIndex, voxelInfo.chunk); // create new voxel information
                              GameObject waterVoxel = GameObject.Instantiate(Engine.GetVoxelGameObject(95)); // instantiate empty water
                              VoxelWaterEvents voxelWaterEvents = waterVoxel.GetComponent<VoxelWaterEvents>();
                              voxelWaterEvents.StartCoroutine(voxelWaterEvents.IEVoxelDestroy(voxel));// Start Destroy coroutine to destory corner/side voxel
                        }
                  }
                  //destroy spawnObject
                  GameObject spawnObect = voxelInfo.chunk.GetSpawnedObject(voxelInfo.index);
                  if (spawnObect != null)
                  {
                        Destroy(spawnObect);
                  }
            }

            /// <summary>
            /// Called by ColliderEventsSender on the first frame an object is in this voxel. The
            /// player always swims; whether the underwater camera effect shows depends on the water
            /// variant.
            /// </summary>
            public override void OnBlockEnter(GameObject enteringObject, VoxelInfo voxelInfo)
            {
                  if (enteringObject == Global.playerController.gameObject)//if the player entered
                  {
                        // In an emptyID voxel the effect is always on. In any other variant it is
                        // on only while the player's pivot is below the voxel's position: with the
                        // voxel at y 5, a player at y 4.6 sees it and a player at y 5.2 does not.
                        if (voxelInfo.GetVoxel().data == emptyID)
                        {
                              Global.playerController.Swim(true); // thell player controller to swim
                              Global.playerController.ShowCameraEffect(true); // tell player controller to show under water camera effect
                        }
                        else
                        {
                              Global.playerController.Swim(true); // thell player controller to swim
                              if (Global.playerController.transform.position.y < voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index).y) // if player  lower than water level
                              {
                                    Global.playerController.ShowCameraEffect(true); // tell player controller to show under water camera effect
                              }
                              else
                              {

                                    Global.playerController.ShowCameraEffect(false);
                              }
                        }

                  }
                  else // if an animal entered
                  {
                        // Animal_AI is tried first; an object with neither Animal_AI nor
                        // Animal_Enemy_AI is ignored.
                        Animal_AI animalController = enteringObject.GetComponent<Animal_AI>(); // access animal AI controller
                        if (animalController != null)
                        {
                              animalController.EnterWater();
                        }
                        else
                        {
                              Animal_Enemy_AI enemyController = enteringObject.GetComponent<Animal_Enemy_AI>(); // access enemy AI controller
                              if (enemyController != null)
                              {
                                    enemyController.EnterWater();
                              }
                        }
                  }
            }
            /// <summary>
            /// Handles objects the same way as OnBlockEnter, but runs on every later frame the
            /// object stays in the voxel. The swim state and camera effect are therefore refreshed
            /// continuously, and animals get EnterWater every frame.
            /// </summary>
            public override void OnBlockStay(GameObject stayingObject, VoxelInfo voxelInfo)
            {
                  if (stayingObject == Global.playerController.gameObject)
                  {
                        if (voxelInfo.GetVoxel().data == emptyID)
                        {
                              Global.playerController.Swim(true);
                              Global.playerController.ShowCameraEffect(true);
                        }
                        else
                        {
                              Global.playerController.Swim(true);
                              if (Global.playerController.transform.position.y < voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index).y)
                              {
                                    Global.playerController.ShowCameraEffect(true);
                              }
                              else
                              {
                                    Global.playerController.ShowCameraEffect(false);
                              }
                        }
                  }
                  else
                  {
                        Animal_AI animalController = stayingObject.GetComponent<Animal_AI>();
                        if (animalController != null)
                        {
                              animalController.EnterWater();
                        }
                        else
                        {
                              Animal_Enemy_AI enemyController = stayingObject.GetComponent<Animal_Enemy_AI>();
                              if (enemyController != null)
                              {
                                    enemyController.EnterWater();
                              }
                        }
                  }

            }
            /// <summary>
            /// Maps a horizontal offset from a water source to the voxel to write there. An offset
            /// along one axis gives sideID and a diagonal offset gives cornerID, each with a dir
            /// chosen per offset; for example (-1,0) gives sideID with dir 2, and (1,1) gives
            /// cornerID with dir 0.
            /// </summary>
            private CustomVoxelData GetWaterInfo(int x, int z)
            {
                  CustomVoxelData data = new CustomVoxelData(0, 0);
                  // Offset (0,0) returns data 0 and dir 0, the no-voxel value.
                  if (x == 0 && z == 0) return data;
                  if (x == 0 || z == 0)
                  {
                        data.data = (ushort)sideID;
                        if (x == -1)
                        {
                              data.dir = 2;
                              return data;
                        }
                        else if (x == 1)
                        {
                              data.dir = 3;
                              return data;
                        }
                        else if (z == -1)

                        {
                              data.dir = 1;
                              return data;
                        }
                        else if (z == 1)

                        {
                              data.dir = 0;
                              return data;
                        }
                  }
                  else
                  {
                        data.data = (ushort)cornerID;
                        if (x == -1 && z == -1)
                        {
                              data.dir = 1;
                        }
                        else if (x == -1 && z == 1)
                        {
                              data.dir = 2;
                        }
                        else if (x == 1 && z == 1)
                        {
                              data.dir = 0;
                        }
                        else if (x == 1 && z == -1)
                        {
                              data.dir = 3;
                        }
                        return data;
                  }
                  // Reached only when one coordinate is 0 and the other lies outside -1..1, e.g.
                  // (2,0), which returns sideID with dir 0.
                  return data;
            }
            // delay updating for a few seconds
            public IEnumerator IEUpdateWater(Chunk chunk, Index voxelIndex, float delay)
            {
                  // Waits for delay seconds, then runs one UpdateWater pass. UpdateWater destroys
                  // this GameObject at the end, so start this on an instance meant to be used
                  // once.
                  yield return new WaitForSeconds(delay);
                  UpdateWater(chunk, voxelIndex);
            }

            /// <summary>
            /// Runs one spreading pass for the water voxel at voxelIndex. It first fills the two
            /// vertical neighbours, then acts by this voxel's variant: id 95 or emptyID spreads
            /// side pieces to the four axis neighbours, a side piece either takes a neighbour's
            /// water id or adds a corner, and a corner piece queues a nearby water voxel.
            /// </summary>
            public void UpdateWater(Chunk chunk, Index voxelIndex)
            {

                  // Read once before the vertical step, so writes made there do not change which
                  // branch runs below.
                  CustomVoxelData thisVoxel = chunk.GetVoxel(voxelIndex);// get this voxel in voxel index
                  // check up and down first
                  for (int i = 0; i < 2; i++)
                  {
                        Index outIndex = chunk.GetAdjacentIndex(voxelIndex, (Direction)i);
                        CustomVoxelData outVoxel = chunk.GetVoxel(outIndex);
                        Vector3 outVoxPos = chunk.VoxelIndexToPosition(outIndex);
                        // Direction 0 is filled only from emptyID water and only up to
                        // chunk.waterLevel. With waterLevel 10, an open neighbour at y 9 becomes
                        // emptyID, one at y 10 becomes id 95, and one at y 11 is left alone.
                        if (i == 0 && thisVoxel.data == emptyID) // if empty water check if needed to update
                        {

                              if (outVoxel.data == 0 || Engine.GetVoxelType(outVoxel.data).VPlant) // If there is no voxel present
                              {
                                    if (outVoxPos.y < chunk.waterLevel)
                                    {
                                          chunk.SetVoxel(outIndex, (ushort)emptyID, 0, true);
                                    }
                                    else if (outVoxPos.y == chunk.waterLevel)
                                    {
                                          chunk.SetVoxel(outIndex, 95, 0, true);
                                    }
                              }
                        }
                        else if (i == 1)
                        {
                              // Direction 1 is filled from every water variant. Open space,
                              // plants, and id 95, side or corner pieces there are all overwritten
                              // with emptyID.
                              if (outVoxel.data == 0 || Engine.GetVoxelType(outVoxel.data).VPlant || outVoxel.data == 95 || outVoxel.data == sideID || outVoxel.data == cornerID) // If there is no voxel present or another empty water present or corner/side water
                              {

                                    chunk.SetVoxel(outIndex, (ushort)emptyID, 0, true); // set empty water
                              }

                        }
                  }
                  // check up and down were done

                  if (thisVoxel.data == 95 || thisVoxel.data == emptyID)// check sides if this voxel is empty water
                  {
                        // The nested loop visits offsets -1..1 in x and z, but the two skips leave
                        // only the four axis neighbours (-1,0), (1,0), (0,-1) and (0,1).
                        // GetWaterInfo is therefore asked only for side pieces here.
                        for (int i = -1; i <= 1; i++)
                        {
                              for (int j = -1; j <= 1; j++)
                              {
                                    if (i == 0 && j == 0) continue; // skip cenvter
                                    if (i != 0 && j != 0) continue; // skip outerZone
                                    // The neighbour index is built by adding raw offsets in this
                                    // chunk's index space, not through GetAdjacentIndex.
                                    Index outIndex = new Index(voxelIndex.x, voxelIndex.y, voxelIndex.z);
                                    outIndex.x = voxelIndex.x + i;
                                    outIndex.z = voxelIndex.z + j;
                                    ushort data = chunk.GetVoxel(outIndex).data;
                                    // Open space, plants and corner pieces are overwritten with
                                    // the side piece for this offset; for example, the neighbour
                                    // at x+1 gets sideID with dir 3.
                                    if (data == 0 || Engine.GetVoxelType(data).VPlant || data == cornerID) // if empty set side water
                                    {
                                          CustomVoxelData corSidVoxel = GetWaterInfo(i, j);
                                          chunk.SetVoxel(outIndex, corSidVoxel.data, corSidVoxel.dir, true);
                                    }
                                    else if (data == sideID)
                                    {
                                          CustomVoxelData corSidVoxel = GetWaterInfo(i, j);
                                          // If a side piece's dir differs from the one this offset
                                          // would give, it is turned into id 95; if the dir
                                          // matches, it is left unchanged.
                                          if (chunk.GetVoxel(outIndex).dir != corSidVoxel.dir) // if direction is different
                                          {
                                                chunk.SetVoxel(outIndex, 95, 0, true); // set empty water
                                          }
                                    }
                              }
                        }
                  }
                  else if (thisVoxel.data == sideID)// if this voxel side water
                  {
                        //Check other directions  2,3,4,5
                        for (int j = 2; j < 6; j++)
                        {
                              // Directions 2 to 5 are read relative to the side piece's facing;
                              // GetIndexForSide turns each one into the actual neighbour index
                              // using the piece's dir.
                              Index outIndex = GetIndexForSide(chunk, voxelIndex, Engine.MeshRotationToDirection((MeshRotation)thisVoxel.dir), (Direction)j);
                              ushort data = chunk.GetVoxel(outIndex).data;
                              // Skips the case where GetIndexForSide found no mapping and returned
                              // voxelIndex itself.
                              if (outIndex != voxelIndex)
                              {
                                    if (j == (int)Direction.forward || j == (int)Direction.back)
                                    {
                                          if (data == 95 || data == emptyID) // check for two adjacent side or corner or empty water near this side water
                                          {
                                                // A water neighbour in front of or behind the piece
                                                // makes this voxel take that neighbour's id with dir
                                                // 0. The loop then stops, because this voxel is no
                                                // longer a side piece.
                                                chunk.SetVoxel(voxelIndex, data, 0, true); // set to empty water
                                                break;
                                          }
                                          else if (data == 0 || Engine.GetVoxelType(data).VPlant) // if nothing exist in j direction
                                          {
                                                // Open space or a plant there receives a corner
                                                // piece, with the dir that GetWaterInfo gives its
                                                // offset from the water this piece comes from, on
                                                // the piece's relative right.
                                                Index source = GetIndexForSide(chunk, voxelIndex, Engine.MeshRotationToDirection((MeshRotation)thisVoxel.dir), Direction.right);
                                                ushort corSidVoxel = GetWaterInfo(outIndex.x - source.x, outIndex.z - source.z).dir;
                                                chunk.SetVoxel(outIndex, (ushort)cornerID, corSidVoxel, true); // set as corner
                                          }
                                    }
                                    else if (j == (int)Direction.left)
                                    {
                                          // A solid, non-plant block on the piece's relative left
                                          // turns this voxel into id 95 and stops the loop.
                                          if (data != 0 && !Engine.GetVoxelType(data).VPlant) // if there is voxel in side direction
                                          {
                                                chunk.SetVoxel(voxelIndex, 95, 0, true); // set to empty water
                                                break;
                                          }
                                    }

                              }
                        }
                  }
                  else if (thisVoxel.data == cornerID) // if corner water
                  {

                        for (int j = 2; j < 6; j++) // check corver on other directions from 2 to 5
                        {
                              Index outIndex = chunk.GetAdjacentIndex(voxelIndex, (Direction)j);
                              ushort data = chunk.GetVoxel(outIndex).data;
                              // Only the first horizontal neighbour holding id 95 or emptyID is
                              // queued; the corner piece itself is not changed.
                              if (data == 95 || data == emptyID)
                              {
                                    Engine.EngineInstance.StartCoroutine(Engine.EngineInstance.IEAddWaterVoxelToUpdate(chunk.GetVoxelInfo(outIndex)));
                                    break;
                              }
                        }
                  }
                  // Runs on every path, so each UpdateWater call consumes the GameObject it runs
                  // on; call it only on an instance spawned for that purpose.
                  Destroy(this.gameObject); // destroy this object
            }
            /// <summary>
            /// Turns a direction relative to a side piece's facing into the world neighbour index.
            /// Facing forward leaves directions unchanged and facing back mirrors all four. Facing
            /// left maps forward, back, left and right to left, right, back and forward; facing
            /// right maps them to right, left, forward and back.
            /// </summary>
            private Index GetIndexForSide(Chunk chunk, Index voxelIndex, Direction voxelDir, Direction outDirection)
            {
                  if (voxelDir == Direction.forward)
                  {
                        if (outDirection == Direction.forward)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.forward);
                        }
                        else if (outDirection == Direction.back)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.back);
                        }
                        else if (outDirection == Direction.left)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.left);
                        }
                        else if (outDirection == Direction.right)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.right);
                        }
                  }
                  else if (voxelDir == Direction.back)
                  {
                        if (outDirection == Direction.forward)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.back);
                        }
                        else if (outDirection == Direction.back)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.forward);
                        }
                        else if (outDirection == Direction.left)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.right);
                        }
                        else if (outDirection == Direction.right)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.left);
                        }
                  }
                  else if (voxelDir == Direction.left)
                  {
                        if (outDirection == Direction.forward)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.left);
                        }
                        else if (outDirection == Direction.back)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.right);
                        }
                        else if (outDirection == Direction.left)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.back);
                        }
                        else if (outDirection == Direction.right)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.forward);
                        }
                  }
                  else if (voxelDir == Direction.right)
                  {
                        if (outDirection == Direction.forward)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.right);
                        }
                        else if (outDirection == Direction.back)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.left);
                        }
                        else if (outDirection == Direction.left)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.forward);
                        }
                        else if (outDirection == Direction.right)
                        {
                              return chunk.GetAdjacentIndex(voxelIndex, Direction.back);
                        }
                  }
                  // Any other facing or relative direction, such as up or down, returns voxelIndex
                  // unchanged, which UpdateWater treats as having no neighbour.
                  return voxelIndex;

            }
            /// <summary>
            /// Picks a corner rotation from a side piece's facing and a relative left or right; for
            /// example, facing back with right gives MeshRotation.back.
            /// </summary>
            private MeshRotation GetCornerMeshRotationForSide(Direction voxelDir, Direction outDirection)
            {
                  if (voxelDir == Direction.forward)
                  {
                        if (outDirection == Direction.left)
                        {
                              return MeshRotation.left;
                        }
                        else if (outDirection == Direction.right)
                        {
                              return MeshRotation.none;
                        }
                  }
                  else if (voxelDir == Direction.back)
                  {
                        if (outDirection == Direction.left)
                        {
                              return MeshRotation.right;
                        }
                        else if (outDirection == Direction.right)
                        {
                              return MeshRotation.back;
                        }
                  }
                  else if (voxelDir == Direction.left)
                  {
                        if (outDirection == Direction.left)
                        {
                              return MeshRotation.back;
                        }
                        else if (outDirection == Direction.right)
                        {
                              return MeshRotation.left;
                        }
                  }
                  else if (voxelDir == Direction.right)
                  {
                        if (outDirection == Direction.left)
                        {
                              return MeshRotation.none;
                        }
                        else if (outDirection == Direction.right)
                        {
                              return MeshRotation.right;
                        }
                  }
                  // Any pair not listed above, including a relative forward or back, gives
                  // MeshRotation.none.
                  return MeshRotation.none;
            }
            /// <summary>
            /// Returns the lowercase name of a direction, or an empty string for any value not
            /// listed.
            /// </summary>
            private string DirectionToString(Direction dir)
            {
                  if (dir == Direction.back)
                  {
                        return "back";
                  }
                  else if (dir == Direction.forward)
                  {
                        return "forward";
                  }
                  else if (dir == Direction.down)
                  {
                        return "down";
                  }
                  else if (dir == Direction.up)
                  {
                        return "up";
                  }
                  else if (dir == Direction.left)
                  {
                        return "left";
                  }
                  else if (dir == Direction.right)
                  {
                        return "right";
                  }
                  return string.Empty;
            }


      }
}
