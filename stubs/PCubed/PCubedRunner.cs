// Stand-in plumbing for the PCubed client: a hidden object whose Update answers the stand-in's requests after a
// network round trip of game time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.PCubed
{
    internal sealed class PCubedRunner : MonoBehaviour
    {
        private static PCubedRunner s_instance;
        private const float RoundTripSeconds = 0.5f;

        private List<(float due, Action action)> m_pending = new List<(float, Action)>();

        internal static void Later(Action action)
        {
            if (s_instance == null)
            {
                var go = new GameObject("PCubedRunner");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<PCubedRunner>();
            }
            s_instance.m_pending.Add((Time.time + RoundTripSeconds, action));
        }

        private void Update()
        {
            List<(float due, Action action)> due = m_pending.FindAll(p => p.due <= Time.time);
            if (due.Count == 0)
            {
                return;
            }
            m_pending.RemoveAll(p => p.due <= Time.time);
            foreach ((float _, Action action) in due)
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
