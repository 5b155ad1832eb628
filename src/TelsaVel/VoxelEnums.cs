/*
 * The engine's enumerations. Direction follows the order of Chunk.NeighborChunks; MeshRotation
 * holds the dir codes that voxels store (0 forward, 1 back, 2 left, 3 right).
 */
namespace TelsaVel
{
    public enum Direction
    {
        up,
        down,
        right,
        left,
        forward,
        back
    }

    public enum MeshRotation
    {
        none,
        back,
        left,
        right
    }

    public enum Transparency
    {
        solid,
        transparent
    }

    public enum ColliderType
    {
        none,
        cube,
        mesh
    }

    public enum ButtonTypes
    {
        none = 0,
        add = 1,
        delete = 2,
        toggle = 3
    }

    public enum SpawnType
    {
        Ground,
        Water,
        GroundAndWater
    }
}
