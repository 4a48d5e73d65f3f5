/*
 * Deflate block kinds: stored uncompressed, fixed Huffman codes and dynamic Huffman codes.
 */
namespace Unity.IO.Compression
{
    internal enum BlockType
    {
        Uncompressed = 0,
        Static = 1,
        Dynamic = 2
    }
}
