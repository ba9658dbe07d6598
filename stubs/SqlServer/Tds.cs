// Stand-in for a SQL Server instance: the TDS side (MS-TDS 7.4, MS-SMP). One connection reads
// PRELOGIN and LOGIN7, then SQL batches, RPC requests and attentions, either as plain TDS packets
// or inside SMP sessions when the client turns MARS on. Requests run one after another on the
// connection's worker thread; their answers are token streams written by TokenWriter.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    class TdsConnection
    {
        const byte SmpId = 0x53, SmpSyn = 0x01, SmpAck = 0x02, SmpFin = 0x04, SmpData = 0x08;
        const byte Batch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, Login7 = 0x10, TransactionManager = 0x0E, PreLogin = 0x12;

        readonly Stream stream;
        readonly Instance instance;
        readonly object writeLock = new object();
        readonly Dictionary<ushort, SmpSession> sessions = new Dictionary<ushort, SmpSession>();
        readonly BlockingCollection<Tuple<SmpSession, byte, byte[]>> requests = new BlockingCollection<Tuple<SmpSession, byte, byte[]>>();
        readonly SmpSession plain = new SmpSession { Id = ushort.MaxValue };
        int packetSize = 4096;
        Session session;

        class SmpSession
        {
            public ushort Id;
            public uint SentSeq, ReceivedSeq, ClientWindow = 4;
            public MemoryStream Message = new MemoryStream();
            public byte MessageType;
        }

        public TdsConnection(Stream stream, Instance instance)
        {
            this.stream = stream;
            this.instance = instance;
        }

        public void Run()
        {
            Thread worker = new Thread(Work) { IsBackground = true };
            worker.Start();
            try
            {
                while (true)
                {
                    int first = stream.ReadByte();
                    if (first < 0)
                        break;
                    if (first == SmpId)
                        ReadSmpPacket();
                    else
                        ReadPlainPacket((byte)first);
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                requests.CompleteAdding();
                lock (writeLock)
                    Monitor.PulseAll(writeLock);
                stream.Dispose();
            }
        }

        byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int done = 0;
            while (done < count)
            {
                int read = stream.Read(buffer, done, count - done);
                if (read <= 0)
                    throw new IOException("The client closed the connection.");
                done += read;
            }
            return buffer;
        }

        void ReadSmpPacket()
        {
            byte[] header = ReadExactly(15);
            byte flags = header[0];
            ushort sid = BitConverter.ToUInt16(header, 1);
            int length = BitConverter.ToInt32(header, 3);
            uint seq = BitConverter.ToUInt32(header, 7), window = BitConverter.ToUInt32(header, 11);
            byte[] data = ReadExactly(length - 16);
            SmpSession smp;
            lock (writeLock)
            {
                if ((flags & SmpSyn) != 0)
                    sessions[sid] = new SmpSession { Id = sid };
                if (!sessions.TryGetValue(sid, out smp))
                    return;
                smp.ClientWindow = window;
                Monitor.PulseAll(writeLock);
                if ((flags & SmpFin) != 0)
                {
                    sessions.Remove(sid);
                    return;
                }
            }
            if ((flags & SmpData) != 0)
            {
                smp.ReceivedSeq = seq;
                OnTdsPacket(smp, data);
            }
        }

        void ReadPlainPacket(byte type)
        {
            byte[] header = ReadExactly(7);
            int length = (header[1] << 8) | header[2];
            byte[] packet = new byte[length];
            packet[0] = type;
            Array.Copy(header, 0, packet, 1, 7);
            Array.Copy(ReadExactly(length - 8), 0, packet, 8, length - 8);
            OnTdsPacket(plain, packet);
        }

        void OnTdsPacket(SmpSession smp, byte[] packet)
        {
            byte type = packet[0];
            // Only the end-of-message bit of the status byte is read here, so a client's
            // reset-connection bit changes nothing in this stub, while SQL Server resets the
            // session state before running the next request.
            bool last = (packet[1] & 0x01) != 0;
            int length = (packet[2] << 8) | packet[3];
            smp.MessageType = type;
            smp.Message.Write(packet, 8, length - 8);
            if (!last)
            {
                if (smp != plain)
                    SendSmp(smp, SmpAck, null);
                return;
            }
            byte[] message = smp.Message.ToArray();
            smp.Message = new MemoryStream();
            if (type == PreLogin && session == null)
                Send(smp, Reply, PreLoginReply());
            else
                requests.Add(Tuple.Create(smp, type, message));
        }

        void Work()
        {
            foreach (Tuple<SmpSession, byte, byte[]> request in requests.GetConsumingEnumerable())
            {
                TokenWriter reply = new TokenWriter();
                try
                {
                    switch (request.Item2)
                    {
                        case Login7:
                            Login(new TdsReader(request.Item3), reply);
                            break;
                        case Batch:
                        case Rpc:
                        // A transaction manager request only gets a bare DONE in this stub and
                        // starts, commits or rolls back nothing, whereas SQL Server performs the
                        // requested transaction operation.
                        case TransactionManager:
                            if (session == null)
                                return;
                            TdsReader reader = new TdsReader(request.Item3);
                            reader.Skip(reader.Int32() - 4);
                            if (request.Item2 == Batch)
                                session.ExecuteBatch(reader.Chars((request.Item3.Length - reader.Position) / 2), new Dictionary<string, object>(), reply, false);
                            else if (request.Item2 == Rpc)
                                ExecuteRpc(reader, reply);
                            else
                                reply.Done(0, false, false, false);
                            break;
                        // Requests run strictly one after another, so an attention is answered
                        // only after the request ahead of it has finished and cancels nothing,
                        // unlike SQL Server, which stops the running request when an attention
                        // arrives.
                        case Attention:
                            reply.Done(0, false, false, false, true);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    // Every failure is reported as error 50000 at severity 16 in this stub,
                    // whatever its kind, while SQL Server sends the number and severity of the
                    // actual error.
                    reply.Error(50000, 16, e.Message, instance.Name);
                    reply.Done(0, false, true, false);
                }
                Send(request.Item1, Reply, reply.ToArray());
                if (session == null)
                    break;
            }
        }

        byte[] PreLoginReply()
        {
            // VERSION 15.0.2000, ENCRYPTION not supported, INSTOPT, THREADID, MARS on.
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 1 } };
            MemoryStream reply = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                reply.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length }, 0, 5);
                offset += options[i].Length;
            }
            reply.WriteByte(0xFF);
            foreach (byte[] option in options)
                reply.Write(option, 0, option.Length);
            return reply.ToArray();
        }

        void Login(TdsReader reader, TokenWriter reply)
        {
            reader.Skip(4);
            uint tdsVersion = reader.UInt32();
            packetSize = Math.Max(512, Math.Min(32767, reader.Int32()));
            string user = LoginField(reader, 40), password = LoginField(reader, 44), database = LoginField(reader, 68);
            char[] plainPassword = password.ToCharArray();
            for (int i = 0; i < plainPassword.Length; i++)
            {
                int low = plainPassword[i] & 0xFF ^ 0xA5, high = plainPassword[i] >> 8 ^ 0xA5;
                plainPassword[i] = (char)((((high & 0x0F) << 4 | high >> 4) << 8) | ((low & 0x0F) << 4 | low >> 4));
            }
            if (!string.Equals(user, instance.Login, StringComparison.OrdinalIgnoreCase) || new string(plainPassword) != instance.Password)
            {
                reply.Error(18456, 14, "Login failed for user '" + user + "'.", instance.Name);
                reply.Done(0, false, true, false);
                return;
            }
            Session opened = new Session(instance);
            try
            {
                opened.Use(string.IsNullOrEmpty(database) ? "master" : database, null);
            }
            catch (SqlError)
            {
                reply.Error(4060, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.", instance.Name);
                reply.Error(18456, 14, "Login failed for user '" + user + "'.", instance.Name);
                reply.Done(0, false, true, false);
                return;
            }
            reply.EnvChange(1, opened.Database, "master");
            reply.Collation();
            reply.EnvChange(2, "us_english", "");
            reply.EnvChange(4, packetSize.ToString(), "4096");
            reply.LoginAck(tdsVersion, instance.Name);
            reply.Done(0, false, false, false);
            session = opened;
        }

        static string LoginField(TdsReader reader, int at)
        {
            int offset = reader.UInt16At(at), length = reader.UInt16At(at + 2);
            return reader.CharsAt(offset, length);
        }

        void ExecuteRpc(TdsReader reader, TokenWriter reply)
        {
            int nameLength = reader.UInt16();
            // Of the well-known procedure IDs only 10 is given a name here; every other ID becomes
            // "sp_?", whereas SQL Server runs each special procedure its ID stands for.
            string procedure = nameLength == 0xFFFF ? (reader.UInt16() == 10 ? "sp_executesql" : "sp_?") : reader.Chars(nameLength);
            reader.Skip(2);
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            while (reader.Position < reader.Length)
            {
                string name = reader.Chars(reader.Byte());
                // The parameter status flags are skipped, so a parameter marked for output is read
                // like an input in this stub and no value is sent back for it, unlike SQL Server.
                reader.Skip(1);
                parameters.Add(new KeyValuePair<string, object>(name, reader.TypedValue()));
            }
            session.ExecuteProcedure(procedure, parameters, reply);
        }

        void Send(SmpSession smp, byte type, byte[] payload)
        {
            int chunk = packetSize - 8, offset = 0;
            byte id = 1;
            do
            {
                int length = Math.Min(chunk, payload.Length - offset);
                byte[] packet = new byte[length + 8];
                packet[0] = type;
                packet[1] = (byte)(offset + length >= payload.Length ? 1 : 0);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = id++;
                Array.Copy(payload, offset, packet, 8, length);
                if (smp == plain)
                    lock (writeLock)
                        stream.Write(packet, 0, packet.Length);
                else
                    SendSmp(smp, SmpData, packet);
                offset += length;
            }
            while (offset < payload.Length);
            stream.Flush();
        }

        void SendSmp(SmpSession smp, byte flags, byte[] data)
        {
            lock (writeLock)
            {
                if (flags == SmpData)
                {
                    while (smp.SentSeq >= smp.ClientWindow && !requests.IsAddingCompleted)
                        Monitor.Wait(writeLock);
                    smp.SentSeq++;
                }
                byte[] header = new byte[16];
                header[0] = SmpId;
                header[1] = flags;
                BitConverter.GetBytes(smp.Id).CopyTo(header, 2);
                BitConverter.GetBytes(16 + (data == null ? 0 : data.Length)).CopyTo(header, 4);
                BitConverter.GetBytes(smp.SentSeq).CopyTo(header, 8);
                BitConverter.GetBytes(smp.ReceivedSeq + 4).CopyTo(header, 12);
                stream.Write(header, 0, 16);
                if (data != null)
                    stream.Write(data, 0, data.Length);
            }
        }
    }

    /// <summary>Reads the little-endian fields of a TDS message.</summary>
    class TdsReader
    {
        readonly byte[] data;
        public int Position;

        public TdsReader(byte[] data)
        {
            this.data = data;
        }

        public int Length { get { return data.Length; } }
        public void Skip(int count) { Position += count; }
        public byte Byte() { return data[Position++]; }
        public ushort UInt16() { Position += 2; return BitConverter.ToUInt16(data, Position - 2); }
        public int Int32() { Position += 4; return BitConverter.ToInt32(data, Position - 4); }
        public uint UInt32() { Position += 4; return BitConverter.ToUInt32(data, Position - 4); }
        public long Int64() { Position += 8; return BitConverter.ToInt64(data, Position - 8); }
        public ushort UInt16At(int at) { return BitConverter.ToUInt16(data, at); }
        public string CharsAt(int at, int count) { return Encoding.Unicode.GetString(data, at, count * 2); }
        public string Chars(int count) { Position += count * 2; return CharsAt(Position - count * 2, count); }

        public byte[] Bytes(int count)
        {
            byte[] bytes = new byte[count];
            Array.Copy(data, Position, bytes, 0, count);
            Position += count;
            return bytes;
        }

        /// <summary>A TYPE_INFO and its value, as an RPC parameter carries them.</summary>
        public object TypedValue()
        {
            byte type = Byte();
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6D: // FLTN
                case 0x6F: // DATETIMN
                case 0x6E: // MONEYN
                    {
                        Byte();
                        int length = Byte();
                        if (length == 0)
                            return DBNull.Value;
                        if (type == 0x68)
                            return Byte() != 0;
                        if (type == 0x6D)
                            return length == 4 ? BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
                        if (type == 0x6F)
                            return length == 4 ? new DateTime(1900, 1, 1).AddDays(UInt16()).AddMinutes(UInt16())
                                : new DateTime(1900, 1, 1).AddDays(Int32()).AddMilliseconds(UInt32() * 10 / 3.0);
                        if (type == 0x6E)
                            return length == 4 ? Int32() / 10000m : ((long)Int32() << 32 | UInt32()) / 10000m;
                        return length == 1 ? Byte() : length == 2 ? (short)UInt16() : length == 4 ? Int32() : (object)Int64();
                    }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    {
                        Skip(1);
                        Byte();
                        int scale = Byte(), length = Byte();
                        if (length == 0)
                            return DBNull.Value;
                        bool positive = Byte() == 1;
                        byte[] magnitude = Bytes(length - 1);
                        decimal value = 0;
                        for (int i = magnitude.Length - 1; i >= 0; i--)
                            value = value * 256 + magnitude[i];
                        for (int i = 0; i < scale; i++)
                            value /= 10;
                        return positive ? value : -value;
                    }
                case 0x24: // GUID
                    {
                        Byte();
                        int length = Byte();
                        return length == 0 ? DBNull.Value : (object)new Guid(Bytes(16));
                    }
                case 0x2A: // DATETIME2N
                    {
                        int scale = Byte(), length = Byte();
                        if (length == 0)
                            return DBNull.Value;
                        byte[] time = Bytes(length - 3);
                        long ticks = 0;
                        for (int i = time.Length - 1; i >= 0; i--)
                            ticks = ticks * 256 + time[i];
                        for (int i = scale; i < 7; i++)
                            ticks *= 10;
                        int days = Byte() | Byte() << 8 | Byte() << 16;
                        return new DateTime(1, 1, 1).AddDays(days).AddTicks(ticks);
                    }
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // VARCHAR
                case 0xAF: // CHAR
                case 0xA5: // VARBINARY
                case 0xAD: // BINARY
                    {
                        bool max = UInt16() == 0xFFFF, text = type != 0xA5 && type != 0xAD;
                        if (text)
                            Skip(5);
                        byte[] bytes = max ? PartiallyLengthPrefixed() : ShortLengthPrefixed();
                        if (bytes == null)
                            return DBNull.Value;
                        if (!text)
                            return bytes;
                        // VARCHAR and CHAR text is decoded with the process default encoding; the
                        // five collation bytes skipped above are ignored, while SQL Server uses
                        // the code page of the parameter's collation.
                        return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Default.GetString(bytes);
                    }
                case 0x63: // NTEXT
                case 0x23: // TEXT
                case 0x22: // IMAGE
                    {
                        Skip(4);
                        if (type != 0x22)
                            Skip(5);
                        int length = Int32();
                        if (length < 0)
                            return DBNull.Value;
                        byte[] bytes = Bytes(length);
                        return type == 0x63 ? Encoding.Unicode.GetString(bytes) : type == 0x23 ? Encoding.Default.GetString(bytes) : (object)bytes;
                    }
                default:
                    // Any parameter type not listed above, such as DATE, TIME, DATETIMEOFFSET or a
                    // table-valued parameter, is refused here, although SQL Server accepts these
                    // types.
                    throw new SqlError(8016, "The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Parameter type 0x" + type.ToString("X2") + " is not supported here.");
            }
        }

        byte[] ShortLengthPrefixed()
        {
            int length = UInt16();
            return length == 0xFFFF ? null : Bytes(length);
        }

        byte[] PartiallyLengthPrefixed()
        {
            if ((ulong)Int64() == ulong.MaxValue)
                return null;
            MemoryStream value = new MemoryStream();
            for (int chunk = Int32(); chunk != 0; chunk = Int32())
                value.Write(Bytes(chunk), 0, chunk);
            return value.ToArray();
        }
    }

    /// <summary>Writes the tokens of a server reply.</summary>
    class TokenWriter
    {
        readonly MemoryStream buffer = new MemoryStream();
        readonly BinaryWriter writer;

        public TokenWriter()
        {
            writer = new BinaryWriter(buffer, Encoding.Unicode);
        }

        public byte[] ToArray() { return buffer.ToArray(); }

        void ShortChars(string text)
        {
            writer.Write((byte)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }

        void Token(byte type, Action<BinaryWriter> body)
        {
            MemoryStream content = new MemoryStream();
            body(new BinaryWriter(content, Encoding.Unicode));
            writer.Write(type);
            writer.Write((ushort)content.Length);
            writer.Write(content.ToArray());
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Token(0xE3, w =>
            {
                w.Write(type);
                w.Write((byte)newValue.Length);
                w.Write(Encoding.Unicode.GetBytes(newValue));
                w.Write((byte)oldValue.Length);
                w.Write(Encoding.Unicode.GetBytes(oldValue));
            });
        }

        /// <summary>The server's collation: Latin1_General, case-insensitive, accent-sensitive.</summary>
        public void Collation()
        {
            Token(0xE3, w =>
            {
                w.Write((byte)7);
                w.Write((byte)5);
                w.Write(CollationBytes);
                w.Write((byte)0);
            });
        }

        static readonly byte[] CollationBytes = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public void LoginAck(uint tdsVersion, string server)
        {
            Token(0xAD, w =>
            {
                w.Write((byte)1);
                w.Write(new[] { (byte)(tdsVersion >> 24), (byte)(tdsVersion >> 16), (byte)(tdsVersion >> 8), (byte)tdsVersion });
                w.Write((byte)server.Length);
                w.Write(Encoding.Unicode.GetBytes(server));
                w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            });
        }

        public void Error(int number, byte severity, string message, string server)
        {
            Message(0xAA, number, severity, message, server);
        }

        public void Info(int number, string message, string server)
        {
            Message(0xAB, number, 0, message, server);
        }

        void Message(byte token, int number, byte severity, string message, string server)
        {
            Token(token, w =>
            {
                w.Write(number);
                w.Write((byte)1);
                w.Write(severity);
                w.Write((ushort)message.Length);
                w.Write(Encoding.Unicode.GetBytes(message));
                w.Write((byte)server.Length);
                w.Write(Encoding.Unicode.GetBytes(server));
                w.Write((byte)0);
                // The line number is always 1 and the state always 1 in this stub, whereas SQL
                // Server reports the batch line that raised the message.
                w.Write(1);
            });
        }

        /// <summary>DONE, DONEPROC or DONEINPROC; command 0xC1 is SELECT, whose count the client
        /// does not add to the rows affected.</summary>
        public void Done(long rows, bool counted, bool error, bool more, bool attention = false, byte token = 0xFD, ushort command = 0xC1)
        {
            writer.Write(token);
            writer.Write((ushort)((more ? 0x01 : 0) | (error ? 0x02 : 0) | (counted ? 0x10 : 0) | (attention ? 0x20 : 0)));
            writer.Write(command);
            writer.Write(rows);
        }

        public void ReturnStatus(int status)
        {
            writer.Write((byte)0x79);
            writer.Write(status);
        }

        /// <summary>COLMETADATA then one ROW a row: each column's type is taken from its values.</summary>
        public void ResultSet(IList<string> columns, IList<object[]> rows)
        {
            byte[] types = new byte[columns.Count];
            for (int c = 0; c < columns.Count; c++)
            {
                byte type = 0;
                foreach (object[] row in rows)
                {
                    object value = row[c];
                    byte kind = value is long || value is int || value is short || value is byte ? (byte)0x26
                        : value is double || value is float || value is decimal ? (byte)0x6D
                        : value is bool ? (byte)0x68 : value is DateTime ? (byte)0x6F
                        : value is byte[] ? (byte)0xA5 : value == null || value is DBNull ? (byte)0 : (byte)0xE7;
                    if (kind != 0)
                        type = type == 0 || type == kind ? kind : (byte)0xE7;
                }
                types[c] = type == 0 ? (byte)0xE7 : type;
            }
            writer.Write((byte)0x81);
            writer.Write((ushort)columns.Count);
            for (int c = 0; c < columns.Count; c++)
            {
                writer.Write(0);
                writer.Write((ushort)0x0009);
                writer.Write(types[c]);
                if (types[c] == 0xE7 || types[c] == 0xA5)
                    writer.Write((ushort)0xFFFF);
                else
                    writer.Write((byte)(types[c] == 0x68 ? 1 : 8));
                if (types[c] == 0xE7)
                    writer.Write(CollationBytes);
                ShortChars(columns[c] ?? "");
            }
            foreach (object[] row in rows)
            {
                writer.Write((byte)0xD1);
                for (int c = 0; c < columns.Count; c++)
                    Value(types[c], row[c]);
            }
        }

        void Value(byte type, object value)
        {
            bool isNull = value == null || value is DBNull;
            switch (type)
            {
                case 0x26:
                    writer.Write((byte)(isNull ? 0 : 8));
                    if (!isNull)
                        writer.Write(Convert.ToInt64(value));
                    break;
                case 0x6D:
                    writer.Write((byte)(isNull ? 0 : 8));
                    if (!isNull)
                        writer.Write(Convert.ToDouble(value));
                    break;
                case 0x68:
                    writer.Write((byte)(isNull ? 0 : 1));
                    if (!isNull)
                        writer.Write((byte)((bool)value ? 1 : 0));
                    break;
                case 0x6F:
                    writer.Write((byte)(isNull ? 0 : 8));
                    if (!isNull)
                    {
                        DateTime time = (DateTime)value;
                        writer.Write((int)(time.Date - new DateTime(1900, 1, 1)).TotalDays);
                        writer.Write((uint)(time.TimeOfDay.TotalMilliseconds * 3 / 10));
                    }
                    break;
                default:
                    if (isNull)
                    {
                        writer.Write(ulong.MaxValue);
                        break;
                    }
                    byte[] bytes = value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                    writer.Write((ulong)bytes.Length);
                    if (bytes.Length > 0)
                    {
                        writer.Write(bytes.Length);
                        writer.Write(bytes);
                    }
                    writer.Write(0);
                    break;
            }
        }
    }
}
