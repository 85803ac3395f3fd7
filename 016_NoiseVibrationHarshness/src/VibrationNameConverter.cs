/*
 * Json.NET converter that only reads. It takes the JSON string token as a key into
 * VibrationManager's name table and returns the localized name. A key missing from the table
 * throws KeyNotFoundException, and writing throws NotSupportedException.
 */
using System;
using Newtonsoft.Json;

internal class VibrationNameConverter : JsonConverter
{
    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => objectType == typeof(string[]);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var vibrationName = (string)reader.Value;
        return NoiseVibrationHarshness.Vibrations.EngineSpeed.VibrationManager.Current.VibrationNames[vibrationName];
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
}
