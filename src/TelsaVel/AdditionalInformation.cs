/*
 * Pairs a GameObject reference with an Index value, both set directly by callers.
 */
using System;
using UnityEngine;
using AudioSystem;
using Random = UnityEngine.Random;
using PlayWorlds;

namespace TelsaVel
{
    public class AdditionalInformation
    {
        public GameObject spawnedObj;
        public Index index;
    }
}
