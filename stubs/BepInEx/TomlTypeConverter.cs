// Stand-in for BepInEx's TomlTypeConverter: turns a setting's value into the text the config file
// holds, and that text back into a value of the setting's type.
using System;

namespace BepInEx.Configuration
{
    public static class TomlTypeConverter
    {
        public static string ConvertToString(object value, Type valueType) => ConfigEntryBase.Serialize(value);

        public static object ConvertToValue(string value, Type valueType) => ConfigEntryBase.Deserialize(value, valueType);
    }
}
