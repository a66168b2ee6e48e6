using System.Collections.Generic;
using System.Globalization;
using Ixvalin.Graphical;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Vuforia;

namespace Ixvalin.Player
{
    // Stand-in only, the host's part: with --content URL a stand-in target stands in view in front of the camera and
    // gets that asset bundle's scene through the app's SceneFactory (category Unity), as a recognised target would;
    // every half second the host prints what the content shows (renderers on, with their alpha and scale) and plays.
    public static class ContentHost
    {
        private static ImageTargetBehaviour s_target;
        private static float s_next;

        public static void Place(string url)
        {
            s_target = new GameObject("Target").AddComponent<ImageTargetBehaviour>();
            s_target.transform.position = new Vector3(0, 0, 5);
            s_target.StartCoroutine(SceneFactory.Build(JObject.FromObject(new { category = "Unity", assetbundle = url }), s_target));
        }

        public static void Report()
        {
            if (!s_target || Time.time < s_next)
            {
                return;
            }
            s_next = Time.time + 0.5f;
            var shown = new List<string>();
            var playing = new List<string>();
            foreach (Transform t in s_target.GetComponentsInChildren<Transform>())
            {
                Renderer renderer = t.GetComponent<Renderer>();
                if (renderer && renderer.enabled)
                {
                    shown.Add(t.name + string.Format(CultureInfo.InvariantCulture, "(a={0:0.0}, scale={1:0.0})", renderer.material.color.a, t.localScale.x));
                }
                AudioSource audio = t.GetComponent<AudioSource>();
                ParticleSystem particles = t.GetComponent<ParticleSystem>();
                if ((audio && audio.isPlaying) || (particles && particles.isPlaying))
                {
                    playing.Add(t.name);
                }
            }
            System.Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "content t={0:0.0}s shown: {1} | playing: {2}",
                Time.time, string.Join(" ", shown), string.Join(" ", playing)));
        }
    }
}
