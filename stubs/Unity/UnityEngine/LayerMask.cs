// Stand-in for the Unity engine: layer masks. Default is layer 0; any other name gets the next free
// user layer on its first use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private const int FirstUserLayer = 6;
        private static readonly List<string> s_userLayers = new();

        [SerializeField]
        private int _mask;

        public int value => _mask;

        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int value) => new LayerMask { _mask = value };

        /// <summary>
        /// A name not seen before gets a new layer here, 6 plus its order of first use (the first
        /// new name gives 6, the second 7), unlike Unity, which returns -1 for an undefined name.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (layerName == "Default")
            {
                return 0;
            }
            int index = s_userLayers.IndexOf(layerName);
            if (index < 0)
            {
                s_userLayers.Add(layerName);
                index = s_userLayers.Count - 1;
            }
            return FirstUserLayer + index;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                mask |= 1 << NameToLayer(layerName);
            }
            return mask;
        }
    }
}
