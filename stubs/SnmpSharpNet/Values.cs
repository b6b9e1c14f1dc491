// SnmpSharpNet stand-in: the SNMP value types (OctetString, Oid, IpAddress; numbers, NULL and exception values as text).
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace SnmpSharpNet
{
    /// <summary>
    /// A value in a variable binding.
    /// </summary>
    public abstract class AsnType
    {
    }

    /// <summary>
    /// OCTET STRING. ToString gives the text when every byte is printable, else the bytes as hex pairs.
    /// </summary>
    public class OctetString : AsnType
    {
        internal byte[] Data { get; }

        public OctetString(string value)
        {
            Data = Encoding.UTF8.GetBytes(value);
        }

        internal OctetString(byte[] data)
        {
            Data = data;
        }

        public override string ToString()
        {
            if (Data.All(b => (b >= 0x20 && b < 0x7F) || b == '\r' || b == '\n' || b == '\t'))
            {
                return Encoding.ASCII.GetString(Data);
            }

            return string.Join(" ", Data.Select(b => b.ToString("X2")));
        }
    }

    /// <summary>
    /// OBJECT IDENTIFIER, written without a leading dot.
    /// </summary>
    public class Oid : AsnType, ICloneable
    {
        readonly uint[] _parts;

        public Oid(string oid)
        {
            _parts = oid.Trim('.').Split('.').Select(uint.Parse).ToArray();
        }

        public object Clone()
        {
            return new Oid(ToString());
        }

        /// <summary>
        /// True when oid lies below this one in the tree.
        /// </summary>
        public bool IsRootOf(Oid oid)
        {
            return oid._parts.Length > _parts.Length && _parts.SequenceEqual(oid._parts.Take(_parts.Length));
        }

        public override string ToString()
        {
            return string.Join(".", _parts);
        }
    }

    /// <summary>
    /// IpAddress, both as an agent's address and as a value.
    /// </summary>
    public class IpAddress : AsnType
    {
        readonly IPAddress _address;

        public IpAddress(string address)
        {
            _address = IPAddress.TryParse(address, out IPAddress parsed) ? parsed : Dns.GetHostAddresses(address)[0];
        }

        internal IpAddress(byte[] data)
        {
            _address = new IPAddress(data);
        }

        public static explicit operator IPAddress(IpAddress address)
        {
            return address._address;
        }

        public override string ToString()
        {
            return _address.ToString();
        }
    }

    /// <summary>
    /// Numbers (INTEGER, Counter32, Gauge32, TimeTicks, Counter64) in decimal, NULL as nothing, and the SNMPv2
    /// exception values (noSuchObject, noSuchInstance, endOfMibView) as their names.
    /// </summary>
    internal class AsnText : AsnType
    {
        readonly string _text;

        public AsnText(string text)
        {
            _text = text;
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
