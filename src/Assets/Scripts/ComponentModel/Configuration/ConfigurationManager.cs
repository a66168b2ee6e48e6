/*
 * Fills fields marked with ConfigurableAttribute from a JSON tree chosen per type. A default tree
 * is loaded lazily from the Resources asset Config/default.config and cached; when its
 * developer.overwrite.enabled flag is true, it is replaced by the tree found at
 * developer.overwrite.alias, a URL or another Resources asset. Config picks the tree in this
 * order: JSON text from IConfigurationSourceProvider, then a ConfigurationSourceAttribute asset,
 * else the default. It then assigns each marked field from the token at its path, through the
 * scanned type's own IConfigurationConverter<T> when it implements one, otherwise by Json.NET
 * conversion.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Ixvalin.ComponentModel.Configuration
{
    public static class ConfigurationManager
    {
        /// <summary>
        /// Cached tree; once non-null it is returned as is, and the setter can replace it.
        /// </summary>
        private static JToken _default;
        private static JToken Default
        {
            [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
            get
            {
                if (_default != null) return _default;
                TextAsset asset = Resources.Load<TextAsset>("Config/default.config");
                if (asset && !String.IsNullOrEmpty(asset.text))
                {
                    _default = JToken.Parse(asset.text);
                }
                else
                {
                    // A missing or empty default asset throws and caches nothing, so the next
                    // access tries again.
                    throw new FileNotFoundException("Default configuration not found: Config/default.config");
                }

                // Reads a section shaped like
                // {"developer":{"overwrite":{"enabled":true,"alias":"..."}}} from the default tree
                // just loaded.
                var overwrite = _default.SelectToken("developer.overwrite");
                if (overwrite != null && overwrite.SelectToken("enabled").Value<bool>())
                {
                    string alias = overwrite.SelectToken("alias").Value<string>();
                    if (Regex.IsMatch(alias, @"^http(s)?://|^file://"))
                    {
                        using (WebClient webClient = new WebClient())
                        {
                            try
                            {
                                webClient.Encoding = Encoding.UTF8;
                                string jsonString = webClient.DownloadString(alias);
                                _default = JToken.Parse(jsonString);
                            }
                            catch (WebException e)
                            {
                                // Only a WebException is caught; _default then keeps the tree from
                                // default.config.
                                Debug.LogException(e);
                            }
                        }
                    }
                    else
                    {
                        TextAsset aliasAsset = Resources.Load<TextAsset>(alias);
                        if (aliasAsset && !String.IsNullOrEmpty(aliasAsset.text))
                        {
                            _default = JToken.Parse(aliasAsset.text);
                        }
                        else
                        {
                            // The default.config tree stays in use when the alias asset is missing
                            // or empty.
                            Debug.LogError("Alias configuration not found: " + alias);
                        }
                    }
                }
                return _default;
            }
            set { _default = value; }
        }

        /// <summary>
        /// target is filled in place. With flattenHierachy set, base classes that are T or derive
        /// from T are also scanned for private fields.
        /// </summary>
        public static void Config<T>(this T target, bool flattenHierachy) where T : class
        {
            if (target == null)
            {
                throw new ArgumentNullException();
            }

            // The runtime type is used, not T, so fields of the concrete class are found. Default
            // is read on the next line even when a provider or attribute replaces it, so a missing
            // default.config throws here in every case.
            var type = target.GetType();

            // load from default first
            var configToken = Default;

            // load from provider if exists
            if (typeof(IConfigurationSourceProvider).IsAssignableFrom(type))
            {
                // A provider takes precedence over ConfigurationSourceAttribute; its ConfigSource
                // must be JSON text, since it is parsed directly.
                string configSource = ((IConfigurationSourceProvider)target).ConfigSource;
                configToken = JToken.Parse(configSource);
            }
            // load from custom path
            else if (type.IsDefined(typeof(ConfigurationSourceAttribute), true))
            {
                var attribute = (ConfigurationSourceAttribute)Attribute.GetCustomAttribute(type, typeof(ConfigurationSourceAttribute));
                TextAsset asset = Resources.Load<TextAsset>(attribute.path);
                // When the asset is missing or empty and useDefaultOnNotFound is true, configToken
                // keeps the default tree.
                if (asset && !String.IsNullOrEmpty(asset.text))
                {
                    configToken = JToken.Parse(asset.text);
                }
                else if (!attribute.useDefaultOnNotFound)
                {
                    throw new FileNotFoundException(attribute.path);
                }
            }

            // GetFields on the runtime type returns its own fields and the non-private fields it
            // inherits, but not private fields declared on base classes, which the loop below
            // covers.
            Config(target, type, configToken, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (!flattenHierachy) return;

            // resolve non-public fields declared by base types (T)
            type = type.BaseType;
            // For a subclass of ConfigurableBehaviour configured from its Awake, T is
            // ConfigurableBehaviour. The loop scans ConfigurableBehaviour itself and then stops at
            // MonoBehaviour, which is not assignable to T.
            while (type != null && typeof(T).IsAssignableFrom(type))
            {
                Config(target, type, configToken, BindingFlags.NonPublic | BindingFlags.Instance);
                type = type.BaseType;
            }
        }

        /// <summary>
        /// Applies one tree to the fields that one type declares or returns for the given flags;
        /// called once per type level by the public Config.
        /// </summary>
        static void Config(object target, Type type, JToken configToken, BindingFlags flags)
        {
            if (configToken == null)
            {
                throw new InvalidOperationException("Config file is invalid");
            }
            var fields = type.GetFields(flags);
            foreach (var field in fields)
            {
                // The attribute is looked up on the field itself, without inheritance.
                if (!field.IsDefined(typeof(ConfigurableAttribute), false)) continue;
                var attribute = (ConfigurableAttribute)Attribute.GetCustomAttribute(field, typeof(ConfigurableAttribute));
                // Passing false makes SelectToken return null on no match instead of throwing.
                var token = configToken.SelectToken(attribute.path, false);
                if (token != null)
                {
                    // The converter is looked up on the type being scanned rather than the field's
                    // type. A Vector3 field on a ConfigurableBehaviour subclass therefore goes
                    // through IConfigurationConverter<Vector3>.
                    var converterType = typeof(IConfigurationConverter<>).MakeGenericType(field.FieldType);
                    object value;
                    if (!converterType.IsAssignableFrom(type))
                    {
                        value = token.ToObject(field.FieldType);
                    }
                    else
                    {
                        // Takes the first method of the closed converter interface. Invoking it on
                        // target reaches the target's implementation, explicit ones included, and
                        // passes the token's text.
                        var converterMethod = type.GetInterfaceMap(converterType).InterfaceMethods[0];
                        value = converterMethod.Invoke(target, new object[] { token.ToString() });
                    }
                    field.SetValue(target, value);
                }
                else if (attribute.throwOnNotfound)
                {
                    // With throwOnNotfound false, a missing path leaves the field's current value
                    // untouched.
                    throw new ArgumentException(String.Format("config path '{0}' not found on type {1}", attribute.path, type));
                }
            }
        }
    }
}
