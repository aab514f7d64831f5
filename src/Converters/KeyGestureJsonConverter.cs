/*
 * Stores key gestures in JSON as their text form, such as "Ctrl+Shift+C", using the WPF
 * KeyGestureConverter in both directions.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Input;

namespace CapCap.Converters
{
    public class KeyGestureJsonConverter : JsonConverter<KeyGesture>
    {
        public override KeyGesture Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Text the converter rejects throws, as does a key without modifiers that KeyGesture
            // itself refuses.
            return (KeyGesture)new KeyGestureConverter().ConvertFromString(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, KeyGesture value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(new KeyGestureConverter().ConvertToString(value));
        }
    }

}
