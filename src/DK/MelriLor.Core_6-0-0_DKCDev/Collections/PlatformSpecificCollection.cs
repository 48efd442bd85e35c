using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Core.Collections
{
    /// <summary>
    /// The items configured for one platform (the game derives a concrete, serializable class per item type).
    /// </summary>
    [Serializable]
    public class SinglePlatformCollection<T>
    {
        [SerializeField]
        private List<T> m_items = new List<T>();
    }

    /// <summary>
    /// One collection per platform, with a default used on platforms that have none of their own
    /// (this standalone host is one of those).
    /// </summary>
    [Serializable]
    public class PlatformSpecificCollection<TCollection, TItem> where TCollection : SinglePlatformCollection<TItem>
    {
        [SerializeField]
        private TCollection m_default;

        [SerializeField]
        private TCollection m_android;

        [SerializeField]
        private TCollection m_ios;
    }
}
