/*
 * Checks that fields marked Configurable are filled from the configuration when a component is
 * added, including a private field on an abstract base class. A key the configuration lacks shows
 * up as a logged exception that names it. A developer overwrite entry swaps the whole
 * configuration for the aliased file. The overwrite test writes its own resource files and clears
 * the cached default configuration before and after, so other tests read the normal one again.
 */
using System.IO;
using System.Reflection;
using Ixvalin.ComponentModel.Configuration;
using UnityEngine;
using Xunit;

namespace Ixvalin.Tests
{
    public class ConfigurationTests : EngineTest
    {
        public enum Mode { None, Local, Remote, Cloud }

        public abstract class ConfiguredBase : ConfigurableBehaviour
        {
            /// <summary>
            /// Private and declared on the base class, so filling has to reach the base type's
            /// private fields; the test reads it back through Duration.
            /// </summary>
            [Configurable("interface.transition.in.duration")]
            private float _duration;

            public float Duration { get { return _duration; } }
        }

        public class Configured : ConfiguredBase
        {
            [Configurable("server.host")] public string host;
            /// <summary>
            /// The initializer says true but the test expects false, so the configured value must
            /// replace field initializers.
            /// </summary>
            [Configurable("developer.debug.enabled")] public bool debug = true;
            [Configurable("vuforia.mode")] public Mode mode;
            [Configurable("interface.toast.background")] public Color background;
            [Configurable("overlay.2d.rotation")] public Vector3 rotation;
        }

        public class Broken : ConfigurableBehaviour
        {
            [Configurable("no.such.key")] public string missing;
        }

        [Fact]
        public void AwakeFillsConfigurableFieldsFromDefaultConfig()
        {
            var c = Add<Configured>();

            Assert.Equal("http://127.0.0.1:8765/", c.host);
            Assert.False(c.debug);
            Assert.Equal(Mode.Cloud, c.mode);
            Assert.Equal(new Color(0, 0, 0, 176 / 255f), c.background);
            Assert.Equal(new Vector3(90, 0, 0), c.rotation);
            Assert.Equal(0.25f, c.Duration);
        }

        [Fact]
        public void MissingKeyThrowsNamingTheKey()
        {
            Add<Broken>();

            // The test checks the log, not a thrown exception: some line must start with
            // "Exception" and carry the missing key.
            Assert.Contains(Log, l => l.StartsWith("Exception") && l.Contains("no.such.key"));
        }

        [Fact]
        public void DeveloperOverwriteReplacesTheWholeConfig()
        {
            var resources = Path.Combine(DataFolder, "Resources");
            Directory.CreateDirectory(Path.Combine(resources, "Config"));
            File.WriteAllText(Path.Combine(resources, "Config", "default.config"),
                "{\"developer\":{\"overwrite\":{\"enabled\":true,\"alias\":\"Config/alias\"}},\"server\":{\"host\":\"default\"}}");
            File.WriteAllText(Path.Combine(resources, "Config", "alias.json"), "{\"server\":{\"host\":\"alias\"}}");
            // The cached default configuration is a static non-public field; nulling it is what
            // lets the swapped ResourcesPath take effect in this test.
            var cache = typeof(ConfigurationManager).GetField("_default", BindingFlags.NonPublic | BindingFlags.Static);
            var resourcesPath = EngineHost.ResourcesPath;
            try
            {
                EngineHost.ResourcesPath = resources;
                cache.SetValue(null, null);
                var target = new Overwritten();
                target.Config(true);

                Assert.Equal("alias", target.host);
                // alias.json has no developer section, so after the whole-config swap this key is
                // absent; with the false flag the field ends up null instead of being logged like
                // Broken's missing key.
                Assert.Null(target.alias);
            }
            finally
            {
                EngineHost.ResourcesPath = resourcesPath;
                // Cleared again so later tests load the configuration from the restored path.
                cache.SetValue(null, null);
            }
        }

        public class Overwritten
        {
            [Configurable("server.host")] public string host;
            [Configurable("developer.overwrite.alias", false)] public string alias;
        }
    }
}
