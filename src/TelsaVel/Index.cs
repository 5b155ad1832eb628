/*
 * A voxel's position in its chunk, or a chunk's position in the world. It is a class, so callers
 * compare positions with IsEqual and references with ==.
 */
namespace TelsaVel
{
    public class Index
    {
        public int x, y, z;

        public Index(int setX, int setY, int setZ)
        {
            x = setX;
            y = setY;
            z = setZ;
        }

        /// <summary>
        /// False for null, so a first comparison with an unset index counts as a change.
        /// </summary>
        public bool IsEqual(Index to)
        {
            return to != null && x == to.x && y == to.y && z == to.z;
        }

        public override string ToString()
        {
            return x + "_" + y + "_" + z;
        }
    }
}
