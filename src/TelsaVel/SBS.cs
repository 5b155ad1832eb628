/*
 * Pairs vertex, face and UV lists with three face counters and two extra vertex-and-index list
 * pairs, all lists starting empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TelsaVel
{
    public class SBS
    {
        public List<Vector3> Vertices = new List<Vector3>();
        /// <summary>
        /// Nested: one index list per entry, unlike the flat index lists of the two sets below.
        /// </summary>
        public List<List<int>> Faces = new List<List<int>>();
        public List<Vector2> UVs = new List<Vector2>();
        public int FaceCount;
        public int SolidFaceCount;
        public int NoCollideFaceCount;

        public List<Vector3> SolidColliderVertices = new List<Vector3>();
        public List<int> SolidColliderFaces = new List<int>();

        public List<Vector3> NoCollideVertices = new List<Vector3>();
        public List<int> NoCollideFaces = new List<int>();

    }
}
