// Stand-in for Unity's UnityEngine.Renderer, SpriteRenderer, ParticleSystem, Sprite and Material: keep their state, nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }

    public class Material : Object
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            m_Color = source.m_Color;
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        [SerializeField]
        private int m_SortingOrder;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            private float m_Constant;

            public MinMaxCurve(float constant)
            {
                m_Constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public MinMaxCurve rateOverTime
            {
                get { return m_ParticleSystem.m_RateOverTime; }
                set { m_ParticleSystem.m_RateOverTime = value; }
            }
        }

        [SerializeField]
        private MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);

        private bool m_Emitting;

        public EmissionModule emission => new EmissionModule(this);

        public bool isEmitting => m_Emitting;

        public void Play()
        {
            m_Emitting = true;
        }

        public void Stop()
        {
            m_Emitting = false;
        }

        public void Clear()
        {
        }

        public void Emit(int count)
        {
        }
    }
}
