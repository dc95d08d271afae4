// Stand-in for the JsonFx.Json plug-in's JsonReader: reads JSON text (through System.Text.Json) into dictionaries, typed arrays, numbers and strings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        /// <summary>
        /// Objects become Dictionary&lt;string, object&gt;; an array whose items all have one type becomes an array of
        /// that type (string[], Dictionary&lt;string, object&gt;[], int[], double[]...), any other array object[];
        /// a number without fraction or exponent is an int (a long when it does not fit), else a double.
        /// Empty text gives null.
        /// </summary>
        public static object Deserialize(string value)
        {
            if (value == null || value.Trim().Length == 0)
            {
                return null;
            }
            JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            // Malformed text throws System.Text.Json's JsonException here. The JsonFx reader
            // reports such errors with its own JsonDeserializationException.
            using (JsonDocument document = JsonDocument.Parse(DoubleQuoted(value), options))
            {
                return Read(document.RootElement);
            }
        }

        // JsonFx also reads strings in single quotes (callers send "{'state':'5'}"): they become double-quoted.
        static string DoubleQuoted(string value)
        {
            if (value.IndexOf('\'') < 0)
            {
                return value;
            }
            System.Text.StringBuilder text = new System.Text.StringBuilder(value.Length);
            char quote = '\0';
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (quote != '\0' && c == '\\' && i + 1 < value.Length)
                {
                    i++;
                    text.Append(quote == '\'' && value[i] == '\'' ? "'" : "\\" + value[i]);
                    continue;
                }
                if (quote == '\0' && (c == '"' || c == '\''))
                {
                    quote = c;
                    c = '"';
                }
                else if (quote != '\0' && c == quote)
                {
                    quote = '\0';
                    c = '"';
                }
                else if (quote == '\'' && c == '"')
                {
                    text.Append('\\');
                }
                text.Append(c);
            }
            return text.ToString();
        }

        /// <summary>Reads the text as above, then converts it to T (arrays, string-keyed dictionaries, strings, numbers).</summary>
        public static T Deserialize<T>(string value)
        {
            return (T)Coerce(Deserialize(value), typeof(T));
        }

        static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dictionary[property.Name] = Read(property.Value);
                    }
                    return dictionary;
                case JsonValueKind.Array:
                    List<object> items = new List<object>();
                    Type itemType = null;
                    bool oneType = true, hasNull = false;
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        object read = Read(item);
                        items.Add(read);
                        if (read == null)
                        {
                            hasNull = true;
                        }
                        else if (itemType == null)
                        {
                            itemType = read.GetType();
                        }
                        else if (itemType != read.GetType())
                        {
                            oneType = false;
                        }
                    }
                    if (itemType == null || !oneType || (hasNull && itemType.IsValueType))
                    {
                        itemType = typeof(object);
                    }
                    Array array = Array.CreateInstance(itemType, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    if (element.GetRawText().IndexOfAny(new char[] { '.', 'e', 'E' }) < 0)
                    {
                        int intValue;
                        if (element.TryGetInt32(out intValue))
                        {
                            return intValue;
                        }
                        long longValue;
                        if (element.TryGetInt64(out longValue))
                        {
                            return longValue;
                        }
                    }
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        static object Coerce(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsArray && value is IList)
            {
                IList source = (IList)value;
                Type itemType = type.GetElementType();
                Array array = Array.CreateInstance(itemType, source.Count);
                for (int i = 0; i < source.Count; i++)
                {
                    array.SetValue(Coerce(source[i], itemType), i);
                }
                return array;
            }
            if (type.IsGenericType && value is IDictionary)
            {
                Type[] arguments = type.GetGenericArguments();
                Type dictionaryType = type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(arguments) : type;
                IDictionary result = (IDictionary)Activator.CreateInstance(dictionaryType);
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    result[Coerce(entry.Key, arguments[0])] = Coerce(entry.Value, arguments[1]);
                }
                return result;
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value.ToString(), true);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
