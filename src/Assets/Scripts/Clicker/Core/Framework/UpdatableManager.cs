using System;
using System.Collections.Generic;
using UnityEngine;

namespace Clicker.Core
{
    /// <summary>
    /// Drives every registered IUpdatable: each frame once updating has started (and while enabled),
    /// and with the time spent away from the game.
    /// </summary>
    public class UpdatableManager : SingletonInstance<UpdatableManager>
    {
        private List<IUpdatable> m_updatables = new List<IUpdatable>();
        private bool m_isUpdating = false;

        public void Register(IUpdatable updatable)
        {
            if (updatable != null && !m_updatables.Contains(updatable))
            {
                m_updatables.Add(updatable);
            }
        }

        public void Deregister(IUpdatable updatable)
        {
            m_updatables.Remove(updatable);
        }

        public void StartUpdating()
        {
            m_isUpdating = true;
        }

        public void AddTime(double seconds)
        {
            IUpdatable[] updatables = m_updatables.ToArray();
            for (int i = 0; i < updatables.Length; i++)
            {
                if (!m_updatables.Contains(updatables[i]))
                {
                    continue;
                }

                try
                {
                    updatables[i].AddTime(seconds);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        private void Update()
        {
            if (!m_isUpdating)
            {
                return;
            }

            double deltaTime = Time.deltaTime;
            IUpdatable[] updatables = m_updatables.ToArray();
            for (int i = 0; i < updatables.Length; i++)
            {
                if (!m_updatables.Contains(updatables[i]))
                {
                    continue;
                }

                try
                {
                    updatables[i].UpdateTime(deltaTime);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }
    }
}
