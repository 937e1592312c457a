/*
 * A cloneable group response header that also exposes its string encoder.
 */
using System;
using MessageHeaders;

namespace StringCoding
{
    internal interface MessageHeader : GroupResponseHeader, ICloneable
    {
        TokenCoding.IMessageEncoder StringEncoder { get; }
    }
}
