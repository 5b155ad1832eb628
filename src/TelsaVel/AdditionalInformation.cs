/*
 * Pairs a GameObject reference with an Index value, both set directly by callers.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TelsaVel
{
    public class AdditionalInformation
    {
        public GameObject spawnedObj;
        public Index index;
    }
}
