// Stand-in plumbing for the PCubed client: a hidden object whose Update answers the stand-in's requests on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.PCubed
{
    internal sealed class PCubedRunner : MonoBehaviour
    {
        private static PCubedRunner s_instance;
        private List<(int frame, Action action)> m_pending = new List<(int, Action)>();

        internal static void Later(Action action)
        {
            if (s_instance == null)
            {
                var go = new GameObject("PCubedRunner");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<PCubedRunner>();
            }
            s_instance.m_pending.Add((Time.frameCount, action));
        }

        private void Update()
        {
            List<(int frame, Action action)> due = m_pending.FindAll(p => p.frame < Time.frameCount);
            if (due.Count == 0)
            {
                return;
            }
            m_pending.RemoveAll(p => p.frame < Time.frameCount);
            foreach ((int _, Action action) in due)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }
    }
}
