// Stand-in of Lextm.SharpSnmpLib: the SNMPv1 values 004 uses, each written as BER.
using System.Text;

namespace Lextm.SharpSnmpLib;

/// <summary>
/// Only V1 here; SharpSnmpLib's VersionCode also has V2 and V3.
/// </summary>
public enum VersionCode
{
    V1 = 0,
}

public interface ISnmpData
{
    /// <summary>The value as a BER TLV.</summary>
    byte[] ToBytes();
}

public sealed class OctetString : ISnmpData
{
    private readonly byte[] _raw;

    public OctetString(string text) : this(Encoding.UTF8.GetBytes(text)) { }

    /// <summary>
    /// Internal here, while SharpSnmpLib's OctetString(byte[]) constructor is public.
    /// </summary>
    internal OctetString(byte[] raw) => _raw = raw;

    public byte[] ToBytes() => Ber.Tlv(Ber.OctetStringTag, _raw);

    public override string ToString() => Encoding.UTF8.GetString(_raw);
}

public sealed class Integer32 : ISnmpData
{
    private readonly int _value;

    /// <summary>
    /// Internal here, while SharpSnmpLib's Integer32(int) constructor is public.
    /// </summary>
    internal Integer32(int value) => _value = value;

    public int ToInt32() => _value;

    public byte[] ToBytes() => Ber.Int(_value);

    public override string ToString() => _value.ToString();
}

public sealed class ObjectIdentifier : ISnmpData
{
    private readonly uint[] _arcs;

    public ObjectIdentifier(string dotted) => _arcs = dotted.Split('.').Select(uint.Parse).ToArray();

    internal ObjectIdentifier(byte[] content)
    {
        var arcs = new List<uint>();
        uint arc = 0;
        foreach (var b in content)
        {
            arc = (arc << 7) | (uint)(b & 0x7F);
            if ((b & 0x80) == 0)
            {
                arcs.Add(arc);
                arc = 0;
            }
        }

        _arcs = [arcs[0] / 40, arcs[0] % 40, .. arcs.Skip(1)];
    }

    public byte[] ToBytes()
    {
        var content = new List<byte>();
        foreach (var arc in _arcs.Skip(2).Prepend(_arcs[0] * 40 + _arcs[1]))
        {
            var septets = new List<byte> { (byte)(arc & 0x7F) };
            for (var rest = arc >> 7; rest != 0; rest >>= 7)
            {
                septets.Insert(0, (byte)(0x80 | (rest & 0x7F)));
            }

            content.AddRange(septets);
        }

        return Ber.Tlv(Ber.OidTag, content.ToArray());
    }

    public override string ToString() => string.Join(".", _arcs);
}

/// <summary>NULL, and any other value kept as it came.</summary>
internal sealed class RawData(byte tag, byte[] content) : ISnmpData
{
    public byte[] ToBytes() => Ber.Tlv(tag, content);

    public override string ToString() => Encoding.UTF8.GetString(content);
}

public sealed class Variable
{
    public Variable(ObjectIdentifier id) : this(id, new RawData(Ber.NullTag, [])) { }

    internal Variable(ObjectIdentifier id, ISnmpData data)
    {
        Id = id;
        Data = data;
    }

    /// <summary>
    /// Internal here, unlike SharpSnmpLib, where Variable.Id is public; code outside this assembly
    /// can read only Data.
    /// </summary>
    internal ObjectIdentifier Id { get; }

    public ISnmpData Data { get; }
}

/// <summary>
/// Only ErrorStatus and Variables here; SharpSnmpLib's ISnmpPdu also has RequestId, ErrorIndex and
/// TypeCode.
/// </summary>
public interface ISnmpPdu
{
    Integer32 ErrorStatus { get; }

    IList<Variable> Variables { get; }
}

/// <summary>BER encoding and decoding of the few types SNMPv1 needs.</summary>
internal static class Ber
{
    internal const byte IntegerTag = 0x02, OctetStringTag = 0x04, NullTag = 0x05, OidTag = 0x06, SequenceTag = 0x30;

    internal static byte[] Tlv(byte tag, params byte[][] parts)
    {
        var content = parts.SelectMany(p => p).ToArray();
        var length = BitConverter.GetBytes(content.Length).Reverse().SkipWhile(b => b == 0).ToArray();
        byte[] head = content.Length < 0x80 ? [tag, (byte)content.Length] : [tag, (byte)(0x80 | length.Length), .. length];
        return [.. head, .. content];
    }

    internal static byte[] Int(int value)
    {
        var bytes = BitConverter.GetBytes(value).Reverse().ToList();
        while (bytes.Count > 1 && ((bytes[0] == 0 && bytes[1] < 0x80) || (bytes[0] == 0xFF && bytes[1] >= 0x80)))
        {
            bytes.RemoveAt(0);
        }

        return Tlv(IntegerTag, bytes.ToArray());
    }

    internal static int ToInt(byte[] content) => content.Aggregate((content[0] & 0x80) != 0 ? -1 : 0, (v, b) => (v << 8) | b);

    /// <summary>The TLVs one after another in content.</summary>
    internal static List<(byte Tag, byte[] Content)> Children(byte[] content)
    {
        var result = new List<(byte, byte[])>();
        for (var pos = 0; pos < content.Length;)
        {
            var tag = content[pos++];
            var length = (int)content[pos++];
            if (length >= 0x80)
            {
                var count = length & 0x7F;
                length = content.Skip(pos).Take(count).Aggregate(0, (v, b) => (v << 8) | b);
                pos += count;
            }

            result.Add((tag, content[pos..(pos + length)]));
            pos += length;
        }

        return result;
    }

    internal static ISnmpData Data(byte tag, byte[] content) => tag switch
    {
        IntegerTag => new Integer32(ToInt(content)),
        OctetStringTag => new OctetString(content),
        OidTag => new ObjectIdentifier(content),
        _ => new RawData(tag, content),
    };
}
