// Stand-in for Unity's UnityEngine.Animator and its types: parameters and the last played state are kept, nothing animates.
// A state the host gives behaviours (as the controller asset does) is entered when its bool or trigger is set, and its
// clip takes no time here: it exits on the next frame.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate,
        CullUpdateTransforms,
        CullCompletely
    }

    public struct AnimatorStateInfo
    {
        private int m_FullPath;
        private int m_Name;
        private float m_NormalizedTime;

        internal AnimatorStateInfo(int fullPath, int shortName, float normalizedTime)
        {
            m_FullPath = fullPath;
            m_Name = shortName;
            m_NormalizedTime = normalizedTime;
        }

        public int fullPathHash => m_FullPath;

        public float normalizedTime => m_NormalizedTime;

        public bool loop => false;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        private static uint[] s_CrcTable;

        [SerializeField]
        private RuntimeAnimatorController m_Controller;

        [SerializeField]
        private AnimatorCullingMode m_CullingMode;

        private float m_Speed = 1f;
        private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, int> m_Integers = new Dictionary<int, int>();
        private readonly Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();
        internal readonly Dictionary<int, List<StateMachineBehaviour>> StateBehaviours = new Dictionary<int, List<StateMachineBehaviour>>();
        internal readonly Dictionary<int, float> StateLengths = new Dictionary<int, float>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                Rebind();
            }
        }

        public AnimatorCullingMode cullingMode
        {
            get { return m_CullingMode; }
            set { m_CullingMode = value; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public bool isInitialized => isActiveAndEnabled;

        public static int StringToHash(string name)
        {
            if (s_CrcTable == null)
            {
                var table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[i] = c;
                }
                s_CrcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        public void SetBool(string name, bool value)
        {
            int hash = StringToHash(name);
            m_Bools[hash] = value;
            if (value && StateBehaviours.TryGetValue(hash, out List<StateMachineBehaviour> behaviours))
            {
                Engine.ExitStateNextFrame(this, new AnimatorStateInfo(hash, hash, 1f), behaviours);
            }
        }

        public bool GetBool(string name)
        {
            return m_Bools.TryGetValue(StringToHash(name), out bool value) && value;
        }

        public void SetTrigger(string name)
        {
            SetBool(name, true);
        }

        public void ResetTrigger(string name)
        {
            SetBool(name, false);
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            m_Integers[id] = value;
        }

        public int GetLayerIndex(string layerName)
        {
            return -1;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int index = Mathf.Max(0, layer);
            int dot = stateName.LastIndexOf('.');
            string shortName = dot >= 0 ? stateName.Substring(dot + 1) : stateName;
            string fullPath = dot >= 0 ? stateName : (index == 0 ? "Base Layer" : "Layer " + index) + "." + stateName;
            m_States[index] = new AnimatorStateInfo(StringToHash(fullPath), StringToHash(shortName), 1f);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_States[Mathf.Max(0, layer)] = new AnimatorStateInfo(stateNameHash, stateNameHash, 1f);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return m_States.TryGetValue(layerIndex, out AnimatorStateInfo info) ? info : new AnimatorStateInfo(0, 0, 1f);
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return default(AnimatorStateInfo);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return null;
        }

        public void Rebind()
        {
            m_Bools.Clear();
            m_Integers.Clear();
            m_States.Clear();
        }
    }

    public sealed class Animation : Behaviour
    {
        public bool isPlaying => false;

        public bool Play()
        {
            return false;
        }
    }
}
