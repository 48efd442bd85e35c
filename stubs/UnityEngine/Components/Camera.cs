// Stand-in for Unity's UnityEngine.Camera: keeps its settings and projects points with a plain perspective model, nothing is rendered.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField]
        private float m_FieldOfView = 60f;

        [SerializeField]
        private float m_NearClipPlane = 0.3f;

        [SerializeField]
        private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        [SerializeField]
        private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;

        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public float nearClipPlane => m_NearClipPlane;

        public Rect rect
        {
            get { return m_Rect; }
            set { m_Rect = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return m_ClearFlags; }
            set { m_ClearFlags = value; }
        }

        public float aspect => PixelWidth / PixelHeight;

        private float PixelWidth => Screen.width * m_Rect.width;

        private float PixelHeight => Screen.height * m_Rect.height;

        private float TanHalfFov => Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = TanHalfFov * local.z;
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float vx = (position.x - m_Rect.x * Screen.width) / PixelWidth;
            float vy = (position.y - m_Rect.y * Screen.height) / PixelHeight;
            var local = new Vector3((vx * 2f - 1f) * TanHalfFov * aspect, (vy * 2f - 1f) * TanHalfFov, 1f);
            Vector3 origin = transform.position + transform.rotation * (local * m_NearClipPlane);
            return new Ray(origin, transform.rotation * local);
        }
    }
}
