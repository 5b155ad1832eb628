/*
 * Stores two 16-bit values, data and dir, set together through the only constructor, which has no
 * parameterless alternative.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TelsaVel
{
    public class CustomVoxelData
    {
        public ushort data;
        public ushort dir;

        public CustomVoxelData(ushort _data, ushort _dir)
        {
            data = _data;
            dir = _dir;
        }
    }
}
