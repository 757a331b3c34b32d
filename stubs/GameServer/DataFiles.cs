// Stand-in for the game server: reads its data files from GameServerData/.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer
{
    /// <summary>The data files: fields as well as properties, names in any case, enums by name or
    /// number, and byte arrays as lists of numbers.</summary>
    public static class DataFiles
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter(), new ByteArrayConverter() }
        };

        public static T Load<T>(string file)
        {
            return JsonSerializer.Deserialize<T>(Text(file), Options);
        }

        /// <summary>A file of GameServerData/, or the file itself if given a full path.</summary>
        public static string Text(string file)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServerData", file));
        }

        /// <summary>Reads a byte array as a list of numbers, as the data files write it.</summary>
        class ByteArrayConverter : JsonConverter<byte[]>
        {
            public override byte[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                return JsonSerializer.Deserialize<int[]>(ref reader).Select(v => (byte)v).ToArray();
            }

            public override void Write(Utf8JsonWriter writer, byte[] value, JsonSerializerOptions options)
            {
                JsonSerializer.Serialize(writer, value.Select(v => (int)v).ToArray());
            }
        }
    }
}
