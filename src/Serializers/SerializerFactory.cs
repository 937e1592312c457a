using System.Text.Json;

namespace Serializers
{
    /// <summary>
    /// The serializer for contracts marked SerializeStrategy.Field: public fields are written too.
    /// </summary>
    internal static class SerializerFactory
    {
        private static readonly CompactPropertySerializer serializer = new CompactPropertySerializer(new JsonSerializerOptions { IncludeFields = true });

        public static CompactPropertySerializer GetSerializer()
        {
            return serializer;
        }
    }
}
