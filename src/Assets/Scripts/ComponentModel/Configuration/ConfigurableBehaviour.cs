/*
 * A MonoBehaviour base whose Awake fills the component's [Configurable] fields through
 * ConfigurationManager, walking base classes too. It also supplies string converters for Color and
 * Vector3 fields, which ConfigurationManager uses in place of Json.NET conversion because the
 * scanned type implements the matching converter interface.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Ixvalin.ComponentModel.Configuration
{
    public abstract class ConfigurableBehaviour : MonoBehaviour, IConfigurationConverter<Color>, IConfigurationConverter<Vector3>
    {
        Color IConfigurationConverter<Color>.Convert(string raw)
        {
            Color color;
            // Accepts whatever ColorUtility.TryParseHtmlString accepts; anything else becomes a
            // FormatException naming the raw text.
            if (ColorUtility.TryParseHtmlString(raw, out color))
            {
                return color;
            }
            throw new FormatException("Invalid Color Hex string: " + raw);
        }

        Vector3 IConfigurationConverter<Vector3>.Convert(string raw)
        {
            // Requires parentheses and two or three signed decimal numbers, so "(1, -2.5)" and
            // "(0,1,.5)" pass while "1,2" or "(1,2,3,4)" fail.
            const string FORMAT_VECTOR3 = @"^\(\s*([-+]?[0-9]*\.?[0-9]+)\s*,\s*([-+]?[0-9]*\.?[0-9]+)\s*(,\s*([-+]?[0-9]*\.?[0-9]+)\s*)?\)$";
            if (!Regex.IsMatch(raw, FORMAT_VECTOR3))
            {
                throw new FormatException("Invalid Vector3 string: " + raw);
            }

            // Splitting on the commas and both parentheses and dropping empty entries leaves only
            // the numbers. For "(1, -2.5)" this gives "1" and " -2.5", trimmed and parsed as 1 and
            // -2.5 with the invariant culture, and the two-element case returns Vector3(1, -2.5)
            // with z as 0.
            string[] parts = raw.Split(new char[] { ',', ')', '(' }, StringSplitOptions.RemoveEmptyEntries);
            float[] elements = parts.Select(v => Convert.ToSingle(v.Trim(), CultureInfo.InvariantCulture)).ToArray();
            if (elements.Length == 3)
            {
                return new Vector3(elements[0], elements[1], elements[2]);
            }
            return new Vector3(elements[0], elements[1]);
        }

        protected virtual void Awake()
        {
            // Passing true also configures private fields declared on base classes up to
            // ConfigurableBehaviour.
            ConfigurationManager.Config(this, true);
        }
    }
}
