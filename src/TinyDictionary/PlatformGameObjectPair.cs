/*
 * The concrete pair type TinyDictionary needs, mapping platform flags to GameObjects.
 */
using System;
using UnityEngine;

namespace TinyDictionary
{
    [Serializable]
    public class PlatformGameObjectPair : TinyDictionary<PlatformEnumFlags, GameObject, PlatformGameObjectPair>.Pair
    {
    }
}
