/*
 * Converts DateTime values to and from JSON strings for the properties that name it. Writing uses
 * the fixed day-first pattern below, but reading ignores that pattern and parses with tr-TR
 * culture rules.
 */
using System;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Globalization;

namespace MELLATEC.Offline.LMSIntegration
{
    public class CustomDateConverter : DateTimeConverterBase
    {
        /// <summary>
        /// In a .NET format string, '/' stands for the current culture's date separator.
        /// </summary>
        private const string Format = "dd/MM/yyyy HH:mm";

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((DateTime)value).ToString(Format));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields null, so nullable DateTime properties stay unset.
            if (reader.Value == null) { return null; }

            return DateTime.Parse(reader.Value.ToString(), CultureInfo.GetCultureInfo("tr-TR"));
        }
    }
}
