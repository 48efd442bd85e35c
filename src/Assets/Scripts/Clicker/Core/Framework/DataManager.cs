using System;
using System.Collections.Generic;
using UnityEngine;

namespace Clicker.Core
{
    /// <summary>
    /// Hands a data loader to every registered IDataLoadable when the game data is (re)loaded.
    /// </summary>
    public class DataManager : MonoBehaviour
    {
        private List<IDataLoadable> m_dataLoadables = new List<IDataLoadable>();

        public void Register(IDataLoadable dataLoadable)
        {
            if (dataLoadable != null && !m_dataLoadables.Contains(dataLoadable))
            {
                m_dataLoadables.Add(dataLoadable);
            }
        }

        public void Deregister(IDataLoadable dataLoadable)
        {
            m_dataLoadables.Remove(dataLoadable);
        }

        public void LoadData(IDataLoader loader)
        {
            IDataLoadable[] dataLoadables = m_dataLoadables.ToArray();
            for (int i = 0; i < dataLoadables.Length; i++)
            {
                try
                {
                    dataLoadables[i].LoadData(loader);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }
    }
}
