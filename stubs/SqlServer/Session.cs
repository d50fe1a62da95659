// Stand-in for SQL Server: one client connection of the small TDS server that hands calls to
// MariaDB. Login (no TLS), RPC calls of stored procedures, transactions and the reset of a reused
// pooled connection; each request goes on to this session's own MariaDB connection.
using System.Data;
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn;

sealed class Session(TcpClient client, string mariaDbSettings)
{
    const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
    const int CmdSelect = 0xC1, CmdUpdate = 0xC5, CmdExecute = 0xE0;
    const int PreLoginPacketSize = 4096;

    static long lastTransactionId;
    readonly NetworkStream net = client.GetStream();
    int packetSize = PreLoginPacketSize;
    MySqlConnection? db;
    MySqlTransaction? tx;
    byte[] txDescriptor = new byte[8];

    public void Run()
    {
        try
        {
            while (ReadMessage() is var (type, status, body))
            {
                // SQL Server's connection reset also clears session state such as SET options and
                // temporary tables. Here it only rolls back an open transaction, unless the reset
                // asks to keep it.
                if ((status & 0x18) != 0) Reset(keepTransaction: (status & 0x10) != 0);
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: if (!Login(body)) return; break;
                    case 0x03: Rpc(body); break;
                    case 0x0E: TransactionManager(body); break;
                    case 0x06: Reply(w => DoneToken(w, Done, DoneAttention, 0, 0)); break;
                    // SQL Server runs SQL batches. Here every batch fails with error 50000, and
                    // the message quotes at most 200 characters of the batch.
                    case 0x01: Reply(w => Fail(w, Done, 50000, "The SQL Server stand-in carries stored-procedure calls only, not SQL batches: "
                        + Truncate(Batch(body)))); break;
                    default: Reply(w => Fail(w, Done, 50000, $"The SQL Server stand-in does not carry TDS packet type {type}.")); break;
                }
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine($"stand-in session ended: {e}"); }
        finally
        {
            try { db?.Dispose(); } catch (Exception) { }
            client.Dispose();
        }
    }

    /// <summary>Reads the packets of one request up to end-of-message; null at end of stream.</summary>
    (byte Type, byte Status, byte[] Body)? ReadMessage()
    {
        var body = new MemoryStream();
        byte type = 0, firstStatus = 0;
        var header = new byte[8];
        for (bool first = true; ; first = false)
        {
            if (!ReadFully(header)) return null;
            var data = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadFully(data)) return null;
            if (first) { type = header[0]; firstStatus = header[1]; }
            body.Write(data);
            if ((header[1] & 0x01) != 0) return (type, firstStatus, body.ToArray());
        }
    }

    bool ReadFully(byte[] buffer)
    {
        for (int got = 0, n; got < buffer.Length; got += n)
            if ((n = net.Read(buffer, got, buffer.Length - got)) == 0) return false;
        return true;
    }

    void Reply(Action<TdsWriter> write)
    {
        var w = new TdsWriter(net, packetSize);
        write(w);
        w.Flush(last: true);
    }

    /// <summary>The reset a reused pooled connection asks for: what it left open is rolled back.</summary>
    void Reset(bool keepTransaction)
    {
        if (keepTransaction || tx == null) return;
        try { tx.Rollback(); } catch (Exception e) { Console.Error.WriteLine($"stand-in reset: {e.Message}"); }
        tx = null;
    }

    void PreLogin() => Reply(w =>
    {
        // Options VERSION (offset 11, 6 bytes) and ENCRYPTION (offset 17, 1 byte), terminator.
        w.Bytes([0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF]);
        w.Bytes([0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00]); // 15.0.2000
        w.Byte(0x02); // encryption not supported: no TLS
    });

    /// <summary>
    /// Only the packet size and the database name are read from the login. The user name and
    /// password are not checked, unlike SQL Server, which authenticates them.
    /// </summary>
    bool Login(byte[] body)
    {
        int requested = BitConverter.ToInt32(body, 8);
        int dbOffset = BitConverter.ToUInt16(body, 68), dbLength = BitConverter.ToUInt16(body, 70);
        string database = Encoding.Unicode.GetString(body, dbOffset, 2 * dbLength);
        try
        {
            var settings = new MySqlConnectionStringBuilder(mariaDbSettings) { GuidFormat = MySqlGuidFormat.None };
            if (database.Length > 0) settings.Database = database;
            db = new MySqlConnection(settings.ConnectionString);
            db.Open();
        }
        catch (Exception e)
        {
            // MariaDB's number, not SQL Server's 4060, which SqlClient takes as transient and retries.
            Reply(w => Fail(w, Done, ErrorNumber(e), $"Cannot open database \"{database}\" requested by the login: {e.Message}"));
            return false;
        }
        int size = requested == 0 ? PreLoginPacketSize : Math.Clamp(requested, 512, 32767);
        Reply(w =>
        {
            EnvChange(w, 1, Encoding.Unicode.GetBytes(database), Encoding.Unicode.GetBytes("master"), chars: true);
            EnvChange(w, 7, [0x09, 0x04, 0xD0, 0x00, 0x34], [], chars: false); // collation: the client needs one
            long login = w.BeginToken(0xAD); // LOGINACK
            w.Byte(1); w.Bytes([0x74, 0x00, 0x00, 0x04]); w.BVarChar("Microsoft SQL Server"); w.Bytes([0x0F, 0x00, 0x07, 0xD0]);
            w.EndToken(login);
            EnvChange(w, 4, Encoding.Unicode.GetBytes(size.ToString()), Encoding.Unicode.GetBytes(PreLoginPacketSize.ToString()), chars: true);
            DoneToken(w, Done, 0, 0, 0);
        });
        packetSize = size;
        return true;
    }

    /// <summary>Transaction manager request: begin (5), commit (7), rollback (8).</summary>
    void TransactionManager(byte[] body)
    {
        var r = new TdsReader(body);
        r.SkipAllHeaders();
        int request = r.UShort();
        Reply(w =>
        {
            try
            {
                switch (request)
                {
                    case 5:
                        if (tx != null) throw new InvalidOperationException("A transaction is already open on this connection.");
                        tx = db!.BeginTransaction(Isolation(r.Byte()));
                        txDescriptor = BitConverter.GetBytes(Interlocked.Increment(ref lastTransactionId));
                        EnvChange(w, 8, txDescriptor, [], chars: false);
                        break;
                    case 7 or 8:
                        if (tx == null) throw new InvalidOperationException(
                            $"The {(request == 7 ? "COMMIT" : "ROLLBACK")} TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                        try { if (request == 7) tx.Commit(); else tx.Rollback(); }
                        finally { tx = null; }
                        EnvChange(w, (byte)(request == 7 ? 9 : 10), [], txDescriptor, chars: false);
                        break;
                    default:
                        throw new NotSupportedException($"The SQL Server stand-in does not carry transaction request {request}.");
                }
                DoneToken(w, Done, 0, 0, 0);
            }
            catch (Exception e) { Fail(w, Done, ErrorNumber(e), e.Message); }
        });
    }

    static IsolationLevel Isolation(byte level) => level switch
    {
        1 => IsolationLevel.ReadUncommitted,
        2 => IsolationLevel.ReadCommitted,
        3 => IsolationLevel.RepeatableRead,
        4 => IsolationLevel.Serializable,
        _ => IsolationLevel.Unspecified,
    };

    sealed record Param(string Name, bool Output, TdsType Type, object Value);

    /// <summary>RPC request: one or more stored-procedure calls with named parameters.</summary>
    void Rpc(byte[] body)
    {
        var r = new TdsReader(body);
        r.SkipAllHeaders();
        var w = new TdsWriter(net, packetSize);
        while (r.More)
        {
            int nameLength = r.UShort();
            if (nameLength == 0xFFFF)
            {
                // SQL Server accepts procedures called by well-known id, such as sp_executesql.
                // Here such a call ends the whole RPC request with an error.
                Fail(w, DoneProc, 50000, $"The SQL Server stand-in carries stored procedures called by name only (not system procedure {r.UShort()}: use CommandType.StoredProcedure).");
                break;
            }
            string procedure = r.Chars(nameLength);
            r.UShort(); // option flags
            var parameters = new List<Param>();
            try
            {
                while (r.More && r.Peek is not (0x80 or 0xFE or 0xFF))
                {
                    string name = r.BVarChar();
                    bool output = (r.Byte() & 0x01) != 0;
                    var type = TdsType.Read(r);
                    parameters.Add(new Param(name, output, type, type.ReadValue(r)));
                }
            }
            catch (Exception e)
            {
                Fail(w, DoneProc, 50000, e.Message);
                break;
            }
            bool more = r.More;
            if (more) r.Byte(); // batch separator
            Call(w, procedure, parameters, more);
        }
        w.Flush(last: true);
    }

    void Call(TdsWriter w, string procedure, List<Param> parameters, bool more)
    {
        try
        {
            using var cmd = new MySqlCommand(MariaDbName(procedure), db, tx) { CommandType = CommandType.StoredProcedure };
            foreach (var p in parameters) cmd.Parameters.AddWithValue(p.Name.TrimStart('@'), p.Value);
            bool anyResultSet = false;
            int affected;
            using (var reader = cmd.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0) continue;
                    anyResultSet = true;
                    WriteResultSet(w, reader);
                } while (reader.NextResult());
                reader.Close();
                affected = reader.RecordsAffected;
            }
            // A result set and no DML: no count, so ExecuteNonQuery gives -1 as with SQL Server.
            if (affected > 0 || (!anyResultSet && affected == 0))
                DoneToken(w, DoneInProc, DoneMore | DoneCount, CmdUpdate, affected);
            // Always 0, where SQL Server sends the value the procedure returned.
            w.Byte(0x79); w.Int(0); // RETURNSTATUS
            for (int i = 0; i < parameters.Count; i++)
            {
                var p = parameters[i];
                if (!p.Output) continue;
                w.Byte(0xAC); // RETURNVALUE
                w.UShort(i); w.BVarChar(p.Name); w.Byte(0x01); w.Int(0); w.UShort(0x0001);
                p.Type.Write(w);
                p.Type.WriteValue(w, cmd.Parameters[i].Value);
            }
            DoneToken(w, DoneProc, more ? DoneMore : 0, CmdExecute, 0);
        }
        catch (Exception e)
        {
            Fail(w, DoneProc, ErrorNumber(e), e.Message, more);
        }
    }

    static void WriteResultSet(TdsWriter w, MySqlDataReader reader)
    {
        var schema = reader.GetColumnSchema();
        var types = new TdsType[schema.Count];
        w.Byte(0x81); // COLMETADATA
        w.UShort(schema.Count);
        for (int i = 0; i < schema.Count; i++)
        {
            types[i] = TdsType.ForColumn(schema[i].DataType, schema[i].NumericPrecision, schema[i].NumericScale);
            w.Int(0); // user type
            w.UShort(0x0001); // nullable, always: a non-nullable fixed type would need another encoding
            types[i].Write(w);
            w.BVarChar(schema[i].ColumnName);
        }
        long rows = 0;
        while (reader.Read())
        {
            long mark = w.Mark;
            try
            {
                w.Byte(0xD1); // ROW
                for (int i = 0; i < types.Length; i++) types[i].WriteValue(w, reader.GetValue(i));
            }
            catch { w.Rewind(mark); throw; }
            rows++;
            w.Flush(last: false);
        }
        DoneToken(w, DoneInProc, DoneMore | DoneCount, CmdSelect, rows);
    }

    /// <summary>"dbo.Name", "[dbo].[Name]", "Db.dbo.Name" → "Name".</summary>
    // MariaDB names are at most 64 characters; db/ creates longer SQL Server names cut to 64.
    static string MariaDbName(string procedure)
    {
        // Drops schema and database qualifiers, so procedures of the same name in different
        // schemas become one. SQL Server resolves each qualified name on its own.
        var name = procedure.Split('.')[^1].Trim('[', ']', ' ');
        return name.Length > 64 ? name[..64] : name;
    }

    static int ErrorNumber(Exception e) => e is MySqlException { Number: > 0 } m ? m.Number : 50000;

    static string Batch(byte[] body)
    {
        var r = new TdsReader(body);
        r.SkipAllHeaders();
        return Encoding.Unicode.GetString(r.Rest());
    }

    static string Truncate(string s) => s.Length <= 200 ? s : s[..200] + "…";

    static void EnvChange(TdsWriter w, byte type, byte[] newValue, byte[] oldValue, bool chars)
    {
        long token = w.BeginToken(0xE3);
        w.Byte(type);
        w.Byte((byte)(chars ? newValue.Length / 2 : newValue.Length)); w.Bytes(newValue);
        w.Byte((byte)(chars ? oldValue.Length / 2 : oldValue.Length)); w.Bytes(oldValue);
        w.EndToken(token);
    }

    static void DoneToken(TdsWriter w, byte token, int status, int command, long count)
    {
        w.Byte(token); w.UShort(status); w.UShort(command); w.Long(count);
    }

    /// <summary>An ERROR token (class 16, so the client throws SqlException) and the closing DONE.</summary>
    static void Fail(TdsWriter w, byte doneToken, int number, string message, bool more = false)
    {
        long token = w.BeginToken(0xAA);
        w.Int(number); w.Byte(1); w.Byte(16);
        w.UsVarChar(message.Length > 4000 ? message[..4000] : message);
        w.BVarChar("SQLSERVER-STANDIN"); w.BVarChar(""); w.Int(1);
        w.EndToken(token);
        DoneToken(w, doneToken, DoneError | (more ? DoneMore : 0), 0, 0);
    }
}
