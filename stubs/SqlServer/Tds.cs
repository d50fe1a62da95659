// Stand-in for SQL Server: TDS encoding for the small TDS server that hands calls to MariaDB.
// Reading of request bodies, writing of response packets, and the few data types carried.
using System.Buffers.Binary;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Reads a request body (little-endian, as TDS data is).</summary>
sealed class TdsReader(byte[] data)
{
    int pos;
    public bool More => pos < data.Length;
    public byte Peek => data[pos];
    public byte Byte() => data[pos++];
    public ushort UShort() { var v = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(pos)); pos += 2; return v; }
    public int Int() { var v = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(pos)); pos += 4; return v; }
    public long Long() { var v = BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(pos)); pos += 8; return v; }
    public byte[] Bytes(int n) { var v = data.AsSpan(pos, n).ToArray(); pos += n; return v; }
    public byte[] Rest() => Bytes(data.Length - pos);
    public string Chars(int n) => Encoding.Unicode.GetString(Bytes(2 * n));
    public string BVarChar() => Chars(Byte());

    /// <summary>ALL_HEADERS (TDS 7.2+): its total length counts itself. The transaction
    /// descriptor in it is not needed: the session keeps its own transaction.</summary>
    public void SkipAllHeaders() { int start = pos; pos = start + Int(); }
}

/// <summary>Buffers a response and sends it as packets, each with one socket write.</summary>
sealed class TdsWriter(Stream net, int packetSize)
{
    readonly MemoryStream buf = new();
    byte packetId = 1;

    public long Mark => buf.Length;
    public void Rewind(long mark) => buf.SetLength(mark);
    public void Byte(byte v) => buf.WriteByte(v);
    public void Bytes(ReadOnlySpan<byte> v) => buf.Write(v);
    public void UShort(int v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v); buf.Write(b); }
    public void Int(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); buf.Write(b); }
    public void Long(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); buf.Write(b); }
    public void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>Starts a token with a USHORT length; EndToken fills the length in.</summary>
    public long BeginToken(byte token) { Byte(token); UShort(0); return buf.Length; }
    public void EndToken(long start)
    {
        BinaryPrimitives.WriteUInt16LittleEndian(buf.GetBuffer().AsSpan((int)start - 2), (ushort)(buf.Length - start));
    }

    /// <summary>Sends the full packets buffered so far (keeping something for the last one), or
    /// with last, everything, the final packet marked end-of-message.</summary>
    public void Flush(bool last)
    {
        int body = packetSize - 8, sent = 0, length = (int)buf.Length;
        byte[] data = buf.GetBuffer();
        while (last || length - sent > body)
        {
            int n = Math.Min(body, length - sent);
            bool eom = last && sent + n == length;
            var packet = new byte[8 + n];
            packet[0] = 0x04; // tabular result
            packet[1] = (byte)(eom ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)(8 + n));
            // Header bytes 4 and 5 stay zero, where SQL Server puts the session's process id.
            packet[6] = packetId++;
            Array.Copy(data, sent, packet, 8, n);
            net.Write(packet);
            sent += n;
            if (eom) break;
        }
        byte[] rest = data.AsSpan(sent, length - sent).ToArray();
        buf.SetLength(0);
        buf.Write(rest);
    }
}

/// <summary>A TDS data type (TYPE_INFO) with its value encoding. Len is the length byte of the
/// fixed-size nullable types, or the USHORT max length of the variable ones (0xFFFF = PLP, max).</summary>
sealed record TdsType(byte Code, int Len = 0, byte Precision = 0, byte Scale = 0)
{
    public const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, DecimalN = 0x6A, NumericN = 0x6C,
        DateTimeN = 0x6F, DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A,
        NVarChar = 0xE7, NChar = 0xEF, VarChar = 0xA7, Char = 0xAF, VarBinary = 0xA5, Binary = 0xAD;
    public const int Max = 0xFFFF;
    /// <summary>
    /// Every character column and parameter type written here carries these same collation bytes.
    /// SQL Server sends each column's own collation.
    /// </summary>
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    static readonly DateTime Base1900 = new(1900, 1, 1);

    bool IsVariable => Code is NVarChar or NChar or VarChar or Char or VarBinary or Binary;

    /// <summary>The type a result column of this .NET type is sent as.</summary>
    public static TdsType ForColumn(Type? t, int? precision, int? scale) => t switch
    {
        _ when t == typeof(bool) => new(BitN, 1),
        _ when t == typeof(byte) => new(IntN, 1),
        _ when t == typeof(sbyte) || t == typeof(short) => new(IntN, 2),
        _ when t == typeof(ushort) || t == typeof(int) => new(IntN, 4),
        _ when t == typeof(uint) || t == typeof(long) => new(IntN, 8),
        _ when t == typeof(ulong) => new(DecimalN, 17, 20, 0),
        _ when t == typeof(decimal) => DecimalOf(precision, scale),
        _ when t == typeof(float) => new(FltN, 4),
        _ when t == typeof(double) => new(FltN, 8),
        _ when t == typeof(DateTime) => new(DateTimeN, 8),
        _ when t == typeof(TimeSpan) => new(TimeN, 0, 0, 7),
        _ when t == typeof(byte[]) => new(VarBinary, Max),
        _ => new(NVarChar, Max),
    };

    static TdsType DecimalOf(int? precision, int? scale)
    {
        int s = Math.Clamp(scale ?? 0, 0, 38);
        int p = Math.Clamp(precision ?? 38, s + 1, 38);
        return new(DecimalN, 17, (byte)p, (byte)s);
    }

    public static TdsType Read(TdsReader r)
    {
        byte code = r.Byte();
        // Any type code not listed, for example uniqueidentifier, money or datetimeoffset, throws
        // NotSupportedException, while SQL Server accepts them.
        return code switch
        {
            IntN or BitN or FltN or DateTimeN => new(code, r.Byte()),
            DecimalN or NumericN => new(code, r.Byte(), r.Byte(), r.Byte()),
            TimeN or DateTime2N => new(code, 0, 0, r.Byte()),
            DateN => new(code),
            NVarChar or NChar or VarChar or Char => ReadCollated(code, r),
            VarBinary or Binary => new(code, r.UShort()),
            _ => throw new NotSupportedException($"The SQL Server stand-in does not carry TDS type 0x{code:X2}."),
        };
    }

    static TdsType ReadCollated(byte code, TdsReader r) { var t = new TdsType(code, r.UShort()); r.Bytes(5); return t; }

    public void Write(TdsWriter w)
    {
        w.Byte(Code);
        switch (Code)
        {
            case IntN or BitN or FltN or DateTimeN: w.Byte((byte)Len); break;
            case DecimalN or NumericN: w.Byte((byte)Len); w.Byte(Precision); w.Byte(Scale); break;
            case TimeN or DateTime2N: w.Byte(Scale); break;
            case DateN: break;
            default: w.UShort(Len); if (Code is not (VarBinary or Binary)) w.Bytes(Collation); break;
        }
    }

    /// <summary>Reads a value of this type; NULL comes back as DBNull.</summary>
    public object ReadValue(TdsReader r)
    {
        if (IsVariable)
        {
            byte[]? data = Len == Max ? ReadPlp(r) : ReadShort(r);
            if (data == null) return DBNull.Value;
            // VarChar and Char are decoded as Latin1 whatever collation came with the parameter,
            // because ReadCollated skips it. SQL Server uses the collation's code page.
            return Code switch
            {
                NVarChar or NChar => Encoding.Unicode.GetString(data),
                VarChar or Char => Encoding.Latin1.GetString(data),
                _ => data,
            };
        }
        int n = r.Byte();
        if (n == 0) return DBNull.Value;
        byte[] v = r.Bytes(n);
        switch (Code)
        {
            case IntN: return n switch { 1 => v[0], 2 => BitConverter.ToInt16(v), 4 => BitConverter.ToInt32(v), _ => (object)BitConverter.ToInt64(v) };
            case BitN: return v[0] != 0;
            case FltN: return n == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v);
            case DecimalN or NumericN:
                var magnitude = new BigInteger(v.AsSpan(1), isUnsigned: true);
                // A magnitude above 96 bits is refused, although SQL Server's decimal(38) takes
                // values up to 38 digits.
                if (magnitude.GetByteCount(isUnsigned: true) > 12) throw new OverflowException("Decimal parameter too large.");
                var bits = new byte[12];
                magnitude.TryWriteBytes(bits, out _, isUnsigned: true);
                return new decimal(BitConverter.ToInt32(bits, 0), BitConverter.ToInt32(bits, 4), BitConverter.ToInt32(bits, 8), v[0] == 0, Scale);
            case DateTimeN when n == 4:
                return Base1900.AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2));
            case DateTimeN:
                return Base1900.AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds((long)(BitConverter.ToUInt32(v, 4) / 0.3 + 0.5));
            case TimeN: return new TimeSpan(Unsigned(v, 0, n) * Pow10(7 - Scale));
            case DateN: return DateTime.MinValue.AddDays(Unsigned(v, 0, 3));
            case DateTime2N: return DateTime.MinValue.AddDays(Unsigned(v, n - 3, 3)).AddTicks(Unsigned(v, 0, n - 3) * Pow10(7 - Scale));
        }
        throw new NotSupportedException($"TDS type 0x{Code:X2}");
    }

    static byte[]? ReadShort(TdsReader r) { int n = r.UShort(); return n == 0xFFFF ? null : r.Bytes(n); }

    static byte[]? ReadPlp(TdsReader r)
    {
        if (r.Long() == -1) return null; // PLP NULL
        var data = new MemoryStream();
        for (int n; (n = r.Int()) != 0;) data.Write(r.Bytes(n));
        return data.ToArray();
    }

    /// <summary>Writes a value of this type (null or DBNull as NULL).</summary>
    public void WriteValue(TdsWriter w, object? value)
    {
        bool isNull = value is null or DBNull;
        if (IsVariable)
        {
            byte[]? data = isNull ? null : Code switch
            {
                NVarChar or NChar => Encoding.Unicode.GetBytes(Text(value!)),
                VarChar or Char => Encoding.Latin1.GetBytes(Text(value!)),
                _ => value as byte[] ?? Encoding.UTF8.GetBytes(Text(value!)),
            };
            if (Len != Max) { w.UShort(data?.Length ?? 0xFFFF); if (data != null) w.Bytes(data); return; }
            if (data == null) { w.Long(-1); return; }
            w.Long(data.Length);
            if (data.Length > 0) { w.Int(data.Length); w.Bytes(data); }
            w.Int(0);
            return;
        }
        if (isNull) { w.Byte(0); return; }
        var inv = CultureInfo.InvariantCulture;
        switch (Code)
        {
            case IntN: w.Byte((byte)Len); WriteUnsigned(w, Convert.ToInt64(value, inv), Len); break;
            case BitN: w.Byte(1); w.Byte((byte)(Convert.ToBoolean(value, inv) ? 1 : 0)); break;
            case FltN when Len == 4: w.Byte(4); w.Int(BitConverter.SingleToInt32Bits(Convert.ToSingle(value, inv))); break;
            case FltN: w.Byte(8); w.Long(BitConverter.DoubleToInt64Bits(Convert.ToDouble(value, inv))); break;
            case DecimalN or NumericN: WriteDecimal(w, Convert.ToDecimal(value, inv)); break;
            case DateTimeN when Len == 4:
                var sd = Convert.ToDateTime(value, inv).AddSeconds(30);
                w.Byte(4); w.UShort((sd.Date - Base1900).Days); w.UShort((int)sd.TimeOfDay.TotalMinutes); break;
            case DateTimeN:
                var d = Convert.ToDateTime(value, inv);
                long ticks300 = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                int days = (d.Date - Base1900).Days;
                if (ticks300 >= 300L * 86400) { days++; ticks300 = 0; }
                w.Byte(8); w.Int(days); w.Int((int)ticks300); break;
            case TimeN:
                int tn = TimeBytes();
                w.Byte((byte)tn); WriteUnsigned(w, Time(value!).Ticks / Pow10(7 - Scale), tn); break;
            case DateN:
                w.Byte(3); WriteUnsigned(w, Convert.ToDateTime(value, inv).Date.Ticks / TimeSpan.TicksPerDay, 3); break;
            case DateTime2N:
                var d2 = Convert.ToDateTime(value, inv); int t2 = TimeBytes();
                w.Byte((byte)(t2 + 3)); WriteUnsigned(w, d2.TimeOfDay.Ticks / Pow10(7 - Scale), t2);
                WriteUnsigned(w, d2.Date.Ticks / TimeSpan.TicksPerDay, 3); break;
            default: throw new NotSupportedException($"TDS type 0x{Code:X2}");
        }
    }

    void WriteDecimal(TdsWriter w, decimal value)
    {
        value = decimal.Round(value, Math.Min((int)Scale, 28), MidpointRounding.AwayFromZero);
        int[] parts = decimal.GetBits(value);
        int scale = (parts[3] >> 16) & 0xFF;
        var bits = new byte[12];
        for (int i = 0; i < 3; i++) BinaryPrimitives.WriteInt32LittleEndian(bits.AsSpan(4 * i), parts[i]);
        var magnitude = new BigInteger(bits, isUnsigned: true) * BigInteger.Pow(10, Scale - scale);
        var mag = new byte[Len - 1];
        if (!magnitude.TryWriteBytes(mag, out _, isUnsigned: true))
            throw new OverflowException($"{value} does not fit decimal({Precision},{Scale}).");
        w.Byte((byte)Len); w.Byte((byte)(value < 0 ? 0 : 1)); w.Bytes(mag);
    }

    int TimeBytes() => Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;
    static long Pow10(int n) { long v = 1; while (n-- > 0) v *= 10; return v; }
    static long Unsigned(byte[] v, int start, int n) { long x = 0; for (int i = n - 1; i >= 0; i--) x = (x << 8) | v[start + i]; return x; }
    static void WriteUnsigned(TdsWriter w, long x, int n) { for (int i = 0; i < n; i++) w.Byte((byte)(x >> (8 * i))); }
    static string Text(object v) => v switch
    {
        string s => s,
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture),
        _ => Convert.ToString(v, CultureInfo.InvariantCulture) ?? "",
    };
    static TimeSpan Time(object v) => v is TimeSpan t ? t : TimeSpan.Parse(Text(v), CultureInfo.InvariantCulture);
}
