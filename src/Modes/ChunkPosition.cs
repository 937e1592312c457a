/*
 * Lists four byte-backed options, numbered zero to three.
 */
namespace Modes
{
    internal enum ChunkPosition : byte
    {
        Ignore = 0,
        Wait = 1,
        Disconnect = 2,
        Queue = 3
    }
}
