/*
 * Supplies the JSON converter that turns each descriptor's stored description key into the format
 * text held in VibrationManager.Current.VibrationDescriptions while engine data is read; writing
 * is not supported.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NoiseVibrationHarshness.Vibrations.EngineSpeed;
using System;

internal class VibrationDescriptionConverter : JsonConverter
{
    public override bool CanWrite => false;
    public override bool CanConvert(Type objectType) => objectType == typeof(string[]);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var resourceKey = (string)reader.Value;
        return VibrationManager.Current.VibrationDescriptions[resourceKey];
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
}

namespace NoiseVibrationHarshness.Vibrations.EngineSpeed
{
    /// <summary>
    /// Description holds a format string that GetVibrationForOrder fills with Name as {0} and the
    /// engine name as {1}.
    /// </summary>
    public class VibrationDescriptor
    {
        [JsonConverter(typeof(VibrationNameConverter))]
        public string Name { get; set; }
        [JsonConverter(typeof(VibrationDescriptionConverter))]
        public string Description { get; set; }
    }
}
