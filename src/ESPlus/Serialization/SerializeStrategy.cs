using System;

namespace ESPlus.Serialization
{
    /// <summary>
    /// Property writes public properties only; Field writes public fields as well.
    /// </summary>
    internal enum SerializeStrategy
    {
        Property = 0,
        Field = 1
    }

    /// <summary>
    /// Chooses how a contract type's body is serialized.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    internal class StreamContratAttribute : Attribute
    {
        public StreamContratAttribute(SerializeStrategy serializeStrategy)
        {
            this.SerializeStrategy = serializeStrategy;
        }

        public SerializeStrategy SerializeStrategy { get; private set; }
    }
}
