/*
 * Creates the Scene subclass that matches a JSON scene's "category" value. It returns null when
 * the key is missing and throws for any category other than TwoD, Unity or ThreeJs. The two
 * overloads differ only in the parent they pass on. The Transform overload gives that transform to
 * every scene. The MonoBehaviour overload gives the behaviour itself to TwoDScene and its
 * transform to the others.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Ixvalin.Graphical
{
    public static class SceneFactory
    {
        public static Scene Build(JToken scene, Transform parent)
        {
            JToken category = scene.SelectToken("category");

            if (category == null)
            {
                // A null result means the scene has no category, so callers must check for it
                // before enumerating.
                return null;
            }

            SceneCategory sceneCategory = category.ToObject<SceneCategory>();

            switch (sceneCategory)
            {
                case SceneCategory.TwoD:
                    return new TwoDScene(scene, parent);

                case SceneCategory.Unity:
                    return new UnityScene(scene, parent);

                case SceneCategory.ThreeJs:
                    return new ThreeJsScene(scene, parent);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static Scene Build(JToken scene, MonoBehaviour parent)
        {
            var category = scene.SelectToken("category");

            if (category == null)
            {
                return null;
            }

            SceneCategory sceneCategory = category.ToObject<SceneCategory>();

            switch (sceneCategory)
            {
                case SceneCategory.TwoD:
                    return new TwoDScene(scene, parent);

                case SceneCategory.Unity:
                    return new UnityScene(scene, parent.transform);

                case SceneCategory.ThreeJs:
                    return new ThreeJsScene(scene, parent.transform);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
