using System;
using System.Text.Json;

namespace Serializers
{
    /// <summary>
    /// Serializes an object's public properties as UTF-8 JSON.
    /// </summary>
    internal class CompactPropertySerializer
    {
        public static readonly CompactPropertySerializer Default = new CompactPropertySerializer(new JsonSerializerOptions());

        private JsonSerializerOptions options;

        public CompactPropertySerializer(JsonSerializerOptions options)
        {
            this.options = options;
        }

        public byte[] Serialize<T>(T obj)
        {
            return JsonSerializer.SerializeToUtf8Bytes<T>(obj, this.options);
        }

        public T Deserialize<T>(byte[] data, int offset)
        {
            return JsonSerializer.Deserialize<T>(new ReadOnlySpan<byte>(data, offset, data.Length - offset), this.options);
        }
    }
}
