/*
 * Maps platform flag values to GameObjects and picks the first entry whose key shares any flag bit
 * with a requested platform.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TinyDictionary;

namespace TinyDictionary
{
 [System.Serializable]
 public class PlatformGameObject: TinyDictionary<PlatformEnumFlags, GameObject, PlatformGameObjectPair>
    {
        public PlatformGameObject()
        :base()
        {
        }

        public PlatformGameObject(PlatformGameObject instance)
        :base(instance)
        {
        }

        public GameObject GetForPlatform (PlatformEnumFlags plat, GameObject defaultObject = null)
        {
            List<PlatformEnumFlags> keys = Keys();
            for (int iii = 0; iii < keys.Count; iii++)
            {
                // A key with several flags matches any one of them; when several keys overlap, the
                // order returned by Keys() decides which wins.
                if ((keys[iii] & plat) != 0) //  if any platform matches
                {
                    return this[keys[iii]];
                }
            }
            // Also reached when the dictionary is empty.
            return defaultObject;
        }

        public static PlatformEnumFlags GetCurrentPlatform()
        {
            // Returns Windows on every platform.
            return PlatformEnumFlags.Windows;
        }

    }
}
