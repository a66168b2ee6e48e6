/*
 * Checks the Run components, which act on their targets on every tick instead of easing between
 * two values. Each is added to an inactive GameObject and configured by field name. Most share a
 * setup that counts four calls and starts on Start; the rotation runs until stopped, and the
 * method is started by calling Run. After enough frames for every counter to finish, the test
 * checks each target and the shared Receiver.
 */
using IxbeNix.Tween;
using IxbeNix.Tween.Components;
using UnityEngine;
using Xunit;

namespace Ixvalin.Tests
{
    public class RunComponentTests : TweenTest
    {
        /// <summary>
        /// Tags the ValueObject with type and fills only the slot that matches value's runtime
        /// type. Any other value leaves every slot at its default.
        /// </summary>
        static RunMember.ValueObject Value(RunMember.ValueType type, object value)
        {
            var v = new RunMember.ValueObject { type = type };
            if (value is float f) v.@float = f;
            if (value is Color c) v.color = c;
            if (value is Vector3 p) v.vector3 = p;
            return v;
        }

        [Fact]
        public void RunComponentsActEveryTickUntilCountedOrStopped()
        {
            var go = Inactive("runs");
            Transform T(string name, Vector3 at) { var t = new GameObject(name).transform; t.position = at; return t; }
            Transform moved = T("moved", Vector3.zero), spun = T("spun", Vector3.zero), orbit = T("orbit", Vector3.zero),
                turned = T("turned", Vector3.zero), looking = T("looking", Vector3.zero), follower = T("follower", Vector3.zero),
                leader = T("leader", new Vector3(10, 0, 0));
            var receiver = go.AddComponent<TweenComponentTests.Receiver>();
            // Shared settings: count calls, stop after four, and start automatically on Start.
            object[] four = { "counter", FlexiTween.CounterType.Calls, "callCount", 4, "auto", AutoTween.Start };
            Set(Make<RunTranslate>(go, "_target", moved, "_translation", new Vector3(4, 0, 0)), four);
            var rotate = Make<RunRotate>(go, "_target", spun, "_eulerAngles", new Vector3(0, 0, 90), "auto", AutoTween.Start);
            // Orbiting from the origin by 90° around the up axis through (1, 0, 0) carries the
            // offset (-1, 0, 0) to (0, 0, 1), so the expected end is (1, 0, 1).
            Set(Make<RunRotateAround>(go, "_target", orbit, "_type", 1, "_pointPosition", new Vector3(1, 0, 0), "_axis", Vector3.up, "_angle", 90f), four);
            Set(Make<RunRotateTowards>(go, "_target", turned, "_type", 1, "_toVector", new Vector3(0, 90, 0), "_maxDegrees", 180f), four);
            Set(Make<RunLookAt>(go, "_target", looking, "_type", 1, "_pointPosition", new Vector3(5, 0, 0), "_worldUp", Vector3.up), four);
            Make<RunFollowPosition>(go, "_target", follower, "_point", leader, "_distance", Vector3.zero, "_smoothTime", 0.1f, "auto", AutoTween.Start);
            Set(Make<RunField>(go, "component", receiver, "member", "level", "_value", Value(RunMember.ValueType.Float, 3f)), four);
            Set(Make<RunProperty>(go, "component", receiver, "member", "Tint", "_value", Value(RunMember.ValueType.Color, Color.red)), four);
            // The signature string names Move with one Vector3 parameter. The counter limits it to
            // two calls, so Moves must hold exactly two entries.
            var method = Make<RunMethod>(go, "component", receiver, "member", "Move", "_signature", "Move:UnityEngine.Vector3",
                "_parameters", new[] { Value(RunMember.ValueType.Vector3, new Vector3(1, 2, 3)) }, "counter", FlexiTween.CounterType.Calls, "callCount", 2);
            go.SetActive(true);
            method.Run();

            EngineHost.RunFrames(4, Dt);
            // The rotation has no counter, so it runs until Stop. Its target is still expected at
            // 90° on z afterwards.
            rotate.Stop();
            EngineHost.RunFrames(20, Dt);

            Near(new Vector3(4, 0, 0), moved.position);
            Near(90, spun.eulerAngles.z);
            Near(new Vector3(1, 0, 1), orbit.position);
            Near(90, turned.eulerAngles.y);
            Near(90, looking.eulerAngles.y);
            Near(new Vector3(10, 0, 0), follower.position);
            Assert.Equal(3f, receiver.level);
            Assert.Equal(Color.red, receiver.Tint);
            Assert.Equal(new[] { new Vector3(1, 2, 3), new Vector3(1, 2, 3) }, receiver.Moves);
        }
    }
}
