// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
using System.Buffers.Binary;

namespace ISTaltatia.Loader.CommunicationCore.Tcp.Shared;

/// <summary>
/// Frames for client and server: a 4-byte little-endian length of what follows, one operation
/// byte, then the payload (TaltatiaByteArray.ToArray()).
/// </summary>
internal static class TaltatiaTcpFrame
{
    private const int MaxFrameLength = 64 * 1024 * 1024;

    public static void Write(Stream stream, byte operation, TaltatiaByteArray payload)
    {
        byte[] body = payload?.ToArray() ?? Array.Empty<byte>();
        byte[] frame = new byte[5 + body.Length];
        BinaryPrimitives.WriteInt32LittleEndian(frame, body.Length + 1);
        frame[4] = operation;
        body.CopyTo(frame, 5);
        stream.Write(frame, 0, frame.Length);
    }

    /// <summary>
    /// Reads one frame; false when the peer closed before a frame began. Throws IOException
    /// (also EndOfStreamException) or InvalidDataException otherwise.
    /// </summary>
    public static bool Read(Stream stream, out byte operation, out TaltatiaByteArray payload)
    {
        operation = 0;
        payload = null;
        byte[] header = new byte[4];
        int first = stream.Read(header, 0, 4);
        if (first == 0)
        {
            return false;
        }
        stream.ReadExactly(header, first, 4 - first);
        int size = BinaryPrimitives.ReadInt32LittleEndian(header);
        if (size < 1 || size > MaxFrameLength)
        {
            throw new InvalidDataException("Invalid frame length " + size);
        }
        byte[] body = new byte[size];
        stream.ReadExactly(body);
        operation = body[0];
        payload = TaltatiaByteArray.FromArray(body[1..]);
        return true;
    }
}
