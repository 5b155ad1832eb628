/*
 * One voxel of a chunk as the block events see it: its index, the voxel in front of the face
 * looked at, and the chunk. Indices just outside the chunk reach the neighbour chunk.
 */
namespace TelsaVel
{
    public class VoxelInfo
    {
        public Index index;
        public Index adjacentIndex;
        public Chunk chunk;
        public bool bPlaySound;

        public VoxelInfo(Index setIndex, Chunk setChunk)
        {
            index = setIndex;
            chunk = setChunk;
        }

        public CustomVoxelData GetVoxel()
        {
            return chunk.GetVoxel(index);
        }

        public Voxel GetVoxelType()
        {
            return Engine.GetVoxelType(GetVoxel().data);
        }

        public Voxel GetAdjacentVoxelType()
        {
            return Engine.GetVoxelType(chunk.GetVoxel(adjacentIndex).data);
        }

        public void SetVoxel(ushort data, ushort dir, bool updateMesh)
        {
            chunk.SetVoxel(index, data, dir, updateMesh);
        }
    }
}
