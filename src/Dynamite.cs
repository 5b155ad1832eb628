/*
 * Timed explosive. Start schedules Explosion after explosionTime seconds. Explosion spawns the
 * effect and, when voxelInfo has a chunk, visits the 3x3x3 cube of blocks centred on it. It
 * destroys every block except air and bedrock and sets off other dynamite in range through
 * VoxelDynamiteEvents. When an offset leaves the chunk, it switches to a chunk from NeighborChunks
 * and rebases the index. After each cell the column's chunk and the original z are restored.
 */
using UnityEngine;
using TelsaVel;

public class Dynamite : MonoBehaviour
{
    public GameObject ps_Explosion;
    public float explosionTime;
    /// <summary>
    /// If this is null or has no chunk, only the explosion effect plays.
    /// </summary>
    public VoxelInfo voxelInfo = null;

    void Start()
    {
        Invoke("Explosion", explosionTime);
    }

    void Explosion()
    {
        GameObject.Instantiate(ps_Explosion, this.transform.position, ps_Explosion.transform.rotation);

        // Check nearby voxels
        if (voxelInfo != null && voxelInfo.chunk != null)
        {
            TelsaVel.Index index = new TelsaVel.Index(voxelInfo.index.x, voxelInfo.index.y, voxelInfo.index.z);
            TelsaVel.Chunk chunk = voxelInfo.chunk;

            // i, j and k are the x, y and z offsets from -1 to 1.
            for (int i = -1; i <= 1; i++)
            {
                if (index.x + i < 0)
                {
                    chunk = chunk.NeighborChunks[(int)Direction.left];
                    if (chunk != null)
                    {
                        index.x += chunk.SideLength;
                    }
                }
                else if (index.x + i >= chunk.SideLength)
                {
                    chunk = chunk.NeighborChunks[(int)Direction.right];
                    if (chunk != null)
                    {
                        index.x -= chunk.SideLength;
                    }
                }

                for (int j = -1; j <= 1; j++)
                {
                    if (index.y + j < 0)
                    {
                        chunk = chunk.NeighborChunks[(int)Direction.down];
                        if (chunk != null)
                        {
                            index.y += chunk.SideLength;
                        }
                    }
                    else if (index.y + j >= chunk.SideLength)
                    {
                        chunk = chunk.NeighborChunks[(int)Direction.up];
                        if (chunk != null)
                        {
                            index.y -= chunk.SideLength;
                        }
                    }
                    // The chunk after the x and y switches, which every cell of this column starts
                    // from.
                    TelsaVel.Chunk columnChunk = chunk;

                    for (int k = -1; k <= 1; k++)
                    {
                        if (index.z + k < 0)
                        {
                            chunk = chunk.NeighborChunks[(int)Direction.back];
                            if (chunk != null)
                            {
                                index.z += chunk.SideLength;
                            }
                        }
                        else if (index.z + k >= chunk.SideLength)
                        {
                            chunk = chunk.NeighborChunks[(int)Direction.forward];
                            if (chunk != null)
                            {
                                index.z -= chunk.SideLength;
                            }
                        }

                        // A missing neighbour leaves chunk null, so that cell is skipped.
                        if (chunk != null)
                        {
                            VoxelInfo info = new VoxelInfo(new Index(index.x + i, index.y + j, index.z + k), chunk);
                            ushort data = info.GetVoxel().data;

                            if (data == 87)//dynamite
                            {
                                // Chained dynamite goes through its own detonation rather than
                                // being removed as a plain block.
                                info.GetVoxelType().GetComponent<VoxelDynamiteEvents>().Detonate(info, true);
                            }
                            else if (data != 0/*air*/ && data != 140/*bedrock*/)
                            {
                                Voxel.DestroyBlock(info);
                            }
                        }

                        // Restores the column's chunk and the original z so the next cell is not
                        // measured from a z neighbour chosen for this one.
                        index.z = voxelInfo.index.z;
                        chunk = columnChunk;
                    }
                }
            }
        }
        
        // Removes this object after the blast.
        Destroy(this.gameObject);
    }
}
