// Stand-in for UnityEngine (not Unity's code): WebCamTexture.devices lists the cameras the host gives (EngineHost.Cameras).
namespace UnityEngine
{
    public struct WebCamDevice
    {
        internal string _name;

        public string name
        {
            get { return _name; }
        }
    }

    public class WebCamTexture
    {
        public static WebCamDevice[] devices
        {
            get { return System.Array.ConvertAll(EngineHost.Cameras, n => new WebCamDevice { _name = n }); }
        }
    }
}
