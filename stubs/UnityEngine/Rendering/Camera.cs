// Stand-in for UnityEngine (not Unity's code): Camera (perspective projection maths for viewport points) and Light -
// state only, nothing is rendered.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    public sealed class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        public RenderTexture targetTexture { get; set; }

        // The view: a 60 degree vertical field of view over the target texture, or else the screen.
        private const float FieldOfView = 60f;

        private float PixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        private float PixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        private float TanHalfFov
        {
            get { return Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / PixelWidth, position.y / PixelHeight, position.z);
        }

        // z of a viewport point is the distance in front of the camera, along its forward axis.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float aspect = PixelWidth / PixelHeight;
            return new Vector3(0.5f + 0.5f * local.x / (local.z * TanHalfFov * aspect), 0.5f + 0.5f * local.y / (local.z * TanHalfFov), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float aspect = PixelWidth / PixelHeight;
            var local = new Vector3((position.x * 2f - 1f) * position.z * TanHalfFov * aspect, (position.y * 2f - 1f) * position.z * TanHalfFov, position.z);
            return transform.position + transform.rotation * local;
        }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.isActiveAndEnabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
