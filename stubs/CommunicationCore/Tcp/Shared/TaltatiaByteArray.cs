// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
using System.Buffers.Binary;
using System.Text;

namespace ISTaltatia.Loader.CommunicationCore.Tcp.Shared;

/// <summary>
/// A growable byte buffer with a read position; every method returns null or an error text.
/// var-int: 7 bits a byte, low group first, high bit = more follows (negative ints take 5 bytes);
/// int: 4 bytes little-endian; bool: one byte 0 or 1; string: var-int (UTF-8 byte count + 1,
/// 0 = null) then the bytes; string list: var-int (count + 1, 0 = null) then the strings;
/// serializable: a bool presence flag, then the value's own data.
/// </summary>
public class TaltatiaByteArray
{
    private byte[] buffer;
    private int length;
    private int position;

    private TaltatiaByteArray(byte[] buffer, int length)
    {
        this.buffer = buffer;
        this.length = length;
    }

    // A capacity of -1 (or below 1) takes the default of 256.
    public static TaltatiaByteArray GetTaltatiaByteArray(int capacity) => new(new byte[capacity > 0 ? capacity : 256], 0);

    // A buffer holding a copy of bytes, to be read from the start.
    public static TaltatiaByteArray FromArray(byte[] bytes) => new(bytes?.ToArray() ?? [], bytes?.Length ?? 0);

    // All written bytes, whatever the read position.
    public byte[] ToArray() => buffer.AsSpan(0, length).ToArray();

    public string WriteVarInt(int value)
    {
        uint v = (uint)value;
        for (; v >= 0x80; v >>= 7)
        {
            WriteBytes([(byte)(v | 0x80)]);
        }
        return WriteBytes([(byte)v]);
    }

    public string WriteInt(int value)
    {
        Span<byte> bytes = stackalloc byte[4];
        BinaryPrimitives.WriteInt32LittleEndian(bytes, value);
        return WriteBytes(bytes);
    }

    public string WriteBool(bool value) => WriteBytes([value ? (byte)1 : (byte)0]);

    public string WriteString(string value)
    {
        if (value == null)
        {
            return WriteVarInt(0);
        }
        byte[] bytes = Encoding.UTF8.GetBytes(value);
        WriteVarInt(bytes.Length + 1);
        return WriteBytes(bytes);
    }

    public string WriteListString(List<string> value)
    {
        WriteVarInt(value == null ? 0 : value.Count + 1);
        foreach (string item in value ?? [])
        {
            WriteString(item);
        }
        return null;
    }

    public string WriteTaltatiaByteArraySerializable(ITaltatiaByteArraySerializable value)
    {
        WriteBool(value != null);
        return value?.ToTaltatiaByteArray(this);
    }

    public string ReadVarInt(out int value)
    {
        value = 0;
        uint result = 0;
        for (int shift = 0; ; shift += 7)
        {
            if (position >= length)
            {
                return "ReadVarInt: unexpected end of data";
            }
            byte b = buffer[position++];
            if (shift == 28 && b > 0x0F) // a fifth byte holds only the top 4 bits
            {
                return "ReadVarInt: value too long";
            }
            result |= (uint)(b & 0x7F) << shift;
            if (b < 0x80)
            {
                value = (int)result;
                return null;
            }
        }
    }

    public string ReadInt(out int value)
    {
        value = 0;
        string err = Take(4, "ReadInt", out int start);
        if (err == null)
        {
            value = BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(start, 4));
        }
        return err;
    }

    public string ReadBool(out bool value)
    {
        value = false;
        string err = Take(1, "ReadBool", out int start);
        if (err != null || buffer[start] > 1)
        {
            return err ?? "ReadBool: invalid value " + buffer[start];
        }
        value = buffer[start] == 1;
        return null;
    }

    public string ReadString(out string value)
    {
        value = null;
        string err = ReadCount("ReadString", out int size);
        if (err != null || size < 0 || (err = Take(size, "ReadString", out int start)) != null)
        {
            return err;
        }
        value = Encoding.UTF8.GetString(buffer, start, size);
        return null;
    }

    public string ReadListString(out List<string> value)
    {
        value = null;
        string err = ReadCount("ReadListString", out int count);
        if (err != null || count < 0)
        {
            return err;
        }
        var list = new List<string>();
        for (int i = 0; i < count; i++)
        {
            if ((err = ReadString(out string item)) != null)
            {
                return TaltatiaTcpShared.FailExt(err, "ReadListString: item " + i);
            }
            list.Add(item);
        }
        value = list;
        return null;
    }

    // Reads the presence flag, then a new T; value stays default when absent or on error.
    public string ReadTaltatiaByteArraySerializable<T>(out T value) where T : ITaltatiaByteArraySerializable, new()
    {
        value = default;
        string err = ReadBool(out bool present);
        if (err != null || !present)
        {
            return err;
        }
        var item = new T();
        if ((err = item.FromTaltatiaByteArray(this)) == null)
        {
            value = item;
        }
        return err;
    }

    // Reads a var-int holding count + 1; count is -1 for null.
    private string ReadCount(string what, out int count)
    {
        string err = ReadVarInt(out int raw);
        count = raw - 1;
        if (err == null && raw < 0)
        {
            err = "invalid length " + raw;
        }
        return err == null ? null : what + ": " + err;
    }

    private string Take(int count, string what, out int start)
    {
        start = position;
        if (length - position < count)
        {
            return what + ": unexpected end of data";
        }
        position += count;
        return null;
    }

    private string WriteBytes(ReadOnlySpan<byte> bytes)
    {
        if (length + bytes.Length > buffer.Length)
        {
            Array.Resize(ref buffer, Math.Max(buffer.Length * 2, length + bytes.Length));
        }
        bytes.CopyTo(buffer.AsSpan(length));
        length += bytes.Length;
        return null;
    }
}
