using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ELDALIA.PerformanceSeating.Seating.Settings.Json
{
    /// <summary>
    /// Writes a char[] as one string, e.g. { 'I', 'O' } as "IO", the way settings.json keeps the
    /// excluded row characters, and reads it back.
    /// </summary>
    public class CharArrayJsonConverter : JsonConverter<char[]>
    {
        public override char[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            return reader.GetString()?.ToCharArray();
        }

        public override void Write(Utf8JsonWriter writer, char[] value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(new string(value));
        }
    }
}
