/*
 * Starts the scene with UMeng on or off, sends one analytics event, then pauses and resumes the
 * engine, and compares the Android calls in the order they were recorded.
 */
using Ixvalin.ComponentModel;
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;
using Xunit;

namespace Ixvalin.Tests.Start
{
    public class AnalyticsTests : StartTest
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UMengHearsRegisterEventsAndPausesOnlyWhenEnabled(bool enabled)
        {
            var root = Play(("social.umeng.android.enabled", enabled), ("social.umeng.android.key", "k"));

            root.SendCommand(ApplicationCommand.AddAnalyticsEvent, "scan");
            EngineHost.Pause(true);
            EngineHost.Pause(false);

            const string umeng = "com.ixvalin.libeyesar.UMeng.instance.";
            // When enabled, start-up registers with key k, sets two flags and resumes, and then
            // the event, the pause and the resume follow; when disabled, nothing is called.
            Assert.Equal(enabled ? new[]
            {
                umeng + "register(k, local)", umeng + "setDebugMode(false)", umeng + "enableEncrypt(true)", umeng + "onResume()",
                umeng + "onEvent(scan)", umeng + "onPause()", umeng + "onResume()"
            } : new string[0], EngineHost.AndroidCalls);
        }
    }
}
