// Stands in for OSCsharp's OscMessage: an address and its arguments, encoded as an OSC 1.0 packet (big-endian, 4-byte aligned).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace OSCsharp.Data
{
    public class OscMessage
    {
        readonly List<object> data = new List<object>();

        public OscMessage(string address) { Address = address; }

        public string Address { get; set; }
        public IList<object> Data { get { return data; } }

        public int Append(object value)
        {
            data.Add(value);
            return data.Count - 1;
        }

        public void ClearData() { data.Clear(); }

        public byte[] ToByteArray()
        {
            var tags = new StringBuilder(",");
            var args = new MemoryStream();
            foreach (var value in data)
            {
                if (value is int) { tags.Append('i'); Write(args, BitConverter.GetBytes((int)value)); }
                else if (value is long) { tags.Append('h'); Write(args, BitConverter.GetBytes((long)value)); }
                else if (value is float) { tags.Append('f'); Write(args, BitConverter.GetBytes((float)value)); }
                else if (value is double) { tags.Append('d'); Write(args, BitConverter.GetBytes((double)value)); }
                else if (value is string) { tags.Append('s'); WriteString(args, (string)value); }
                else if (value is bool) tags.Append((bool)value ? 'T' : 'F');
                else if (value is byte[])
                {
                    var blob = (byte[])value;
                    tags.Append('b');
                    Write(args, BitConverter.GetBytes(blob.Length));
                    args.Write(blob, 0, blob.Length);
                    Pad(args);
                }
                else throw new ArgumentException("Unsupported OSC argument type: " + value.GetType());
            }
            var packet = new MemoryStream();
            WriteString(packet, Address);
            WriteString(packet, tags.ToString());
            args.WriteTo(packet);
            return packet.ToArray();
        }

        static void Write(Stream s, byte[] bytes)
        {
            if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
            s.Write(bytes, 0, bytes.Length);
        }

        static void WriteString(Stream s, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            s.Write(bytes, 0, bytes.Length);
            s.WriteByte(0);
            Pad(s);
        }

        static void Pad(Stream s) { while (s.Length % 4 != 0) s.WriteByte(0); }
    }
}
