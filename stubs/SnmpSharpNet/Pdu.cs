// SnmpSharpNet stand-in: PDUs, variable bindings, packets and error texts.
using System.Collections;
using System.Collections.Generic;

namespace SnmpSharpNet
{
    public enum SnmpVersion
    {
        Ver1 = 0,
        Ver2 = 1,
        Ver3 = 3
    }

    /// <summary>
    /// PDU types, as their BER tags.
    /// </summary>
    public enum PduType
    {
        Get = 0xA0,
        GetNext = 0xA1,
        Response = 0xA2,
        Set = 0xA3,
        GetBulk = 0xA5,
        Inform = 0xA6,
        V2Trap = 0xA7,
        Report = 0xA8
    }

    /// <summary>
    /// A variable binding: an OID and its value.
    /// </summary>
    public class Vb
    {
        public Oid Oid { get; }
        public AsnType Value { get; }

        internal Vb(Oid oid, AsnType value)
        {
            Oid = oid;
            Value = value;
        }
    }

    public class VbCollection : IEnumerable<Vb>
    {
        readonly List<Vb> _list = new List<Vb>();

        public int Count => _list.Count;

        public Vb this[int index] => _list[index];

        public void Add(string oid)
        {
            Add(new Oid(oid));
        }

        public void Add(Oid oid)
        {
            // This stub stores an empty AsnText as the value, where SnmpSharpNet gives a new
            // binding a Null value.
            _list.Add(new Vb(oid, new AsnText("")));
        }

        internal void Add(Vb vb)
        {
            _list.Add(vb);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public IEnumerator<Vb> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }

    public class Pdu
    {
        public PduType Type { get; set; }
        public VbCollection VbList { get; } = new VbCollection();

        /// <summary>
        /// 0 until the first request, which gives it a random value.
        /// </summary>
        public int RequestId { get; set; }
        public int ErrorStatus { get; internal set; }
        public int ErrorIndex { get; internal set; }

        public Pdu() : this(PduType.Get)
        {
        }

        public Pdu(PduType type)
        {
            Type = type;
        }
    }

    public abstract class SnmpPacket
    {
        public Pdu Pdu { get; }

        protected SnmpPacket(Pdu pdu)
        {
            Pdu = pdu;
        }
    }

    public class SnmpV1Packet : SnmpPacket
    {
        internal SnmpV1Packet(Pdu pdu) : base(pdu)
        {
        }
    }

    public class SnmpV3Packet : SnmpPacket
    {
        internal SnmpV3Packet(Pdu pdu) : base(pdu)
        {
        }

        /// <summary>
        /// The PDU of the scoped PDU (the same as Pdu).
        /// </summary>
        public Pdu ScopedPdu => Pdu;
    }

    public static class SnmpError
    {
        static readonly string[] Messages =
        {
            "noError", "tooBig", "noSuchName", "badValue", "readOnly", "genErr", "noAccess", "wrongType",
            "wrongLength", "wrongEncoding", "wrongValue", "noCreation", "inconsistentValue", "resourceUnavailable",
            "commitFailed", "undoFailed", "authorizationError", "notWritable", "inconsistentName"
        };

        public static string ErrorMessage(int errorCode)
        {
            return errorCode >= 0 && errorCode < Messages.Length ? Messages[errorCode] : "Unknown error " + errorCode;
        }
    }
}
