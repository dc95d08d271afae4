// Stand-in for the JsonFx.Json plug-in's JsonWriter: writes dictionaries, lists, arrays, strings, numbers, bools and null as JSON text (through System.Text.Json).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonFx.Json
{
    public class JsonWriter
    {
        /// <summary>
        /// Dictionaries become objects (keys as text), other collections arrays, enums their name. Float and double
        /// values always carry a fraction or exponent ("1.0"), so JsonReader reads them back as double, not int.
        /// Other objects are written with their public fields.
        /// </summary>
        public static string Serialize(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = true };
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    Write(writer, value);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else if (value is string || value is char || value is Enum)
            {
                writer.WriteStringValue(value.ToString());
            }
            else if (value is bool)
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (value is float || value is double || value is decimal)
            {
                double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(number) || double.IsInfinity(number))
                {
                    writer.WriteStringValue(number.ToString(CultureInfo.InvariantCulture));
                    return;
                }
                string text = value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture)
                    : ((IFormattable)value).ToString(value is decimal ? null : "R", CultureInfo.InvariantCulture);
                writer.WriteRawValue(text.IndexOfAny(new char[] { '.', 'E', 'e' }) < 0 ? text + ".0" : text, true);
            }
            else if (value is IConvertible && value.GetType().IsPrimitive)
            {
                writer.WriteRawValue(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture), true);
            }
            else if (value is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                {
                    Write(writer, item);
                }
                writer.WriteEndArray();
            }
            else
            {
                writer.WriteStartObject();
                // Only public fields are written. JsonFx's writer also writes an object's public
                // readable properties.
                foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    writer.WritePropertyName(field.Name);
                    Write(writer, field.GetValue(value));
                }
                writer.WriteEndObject();
            }
        }
    }
}
