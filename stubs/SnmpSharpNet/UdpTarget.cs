// SnmpSharpNet stand-in: SNMP over UDP. BER messages for v1/v2c (community) and v3 (USM), requests with retries.
using System;
using System.Formats.Asn1;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;

namespace SnmpSharpNet
{
    public class UdpTarget
    {
        static readonly Random Ids = new Random();
        static readonly Asn1Tag[] ApplicationTags = Enumerable.Range(0, 7).Select(n => new Asn1Tag(TagClass.Application, n)).ToArray();

        readonly IPEndPoint _agent;
        readonly int _timeout;
        readonly int _retry;
        Socket _socket;

        public UdpTarget(IPAddress peer, int port, int timeout, int retry)
        {
            _agent = new IPEndPoint(peer, port);
            _timeout = timeout;
            _retry = retry;
        }

        /// <summary>
        /// Sends the PDU and returns the agent's answer: an SnmpV1Packet, or an SnmpV3Packet for SecureAgentParameters.
        /// Throws when no answer comes after the retries.
        /// </summary>
        public SnmpPacket Request(Pdu pdu, IAgentParameters agentParameters)
        {
            if (pdu.RequestId == 0)
            {
                pdu.RequestId = Ids.Next(1, int.MaxValue / 2);
            }

            if (agentParameters is SecureAgentParameters secure)
            {
                SnmpV3Packet answer = RequestV3(pdu, secure);
                // notInTimeWindow: the report carried the agent's clock, so one more try
                if (answer.Pdu.Type == PduType.Report && answer.Pdu.VbList.Count > 0 && answer.Pdu.VbList[0].Oid.ToString() == "1.3.6.1.6.3.15.1.1.2.0")
                {
                    answer = RequestV3(pdu, secure);
                }

                if (answer.Pdu.Type == PduType.Report)
                {
                    throw new InvalidOperationException("SNMPv3 report from the agent: " + string.Join(", ", answer.Pdu.VbList.Select(vb => vb.Oid)));
                }

                return answer;
            }

            AgentParameters community = (AgentParameters)agentParameters;
            AsnWriter writer = new AsnWriter(AsnEncodingRules.BER);
            using (writer.PushSequence())
            {
                writer.WriteInteger((int)community.Version);
                writer.WriteOctetString(community.Community.Data);
                WritePdu(writer, pdu);
            }

            AsnReader message = new AsnReader(Exchange(writer.Encode(), pdu.RequestId), AsnEncodingRules.BER).ReadSequence();
            message.ReadInteger();
            message.ReadOctetString();
            // In this stub both v1 and v2c answers come back as SnmpV1Packet; SnmpSharpNet returns
            // SnmpV2Packet for v2c.
            return new SnmpV1Packet(ReadPdu(message));
        }

        /// <summary>
        /// Asks the agent for its engine ID, boots and time (an empty, unauthenticated v3 request).
        /// </summary>
        public bool Discovery(SecureAgentParameters param)
        {
            try
            {
                RequestV3(new Pdu(PduType.Get) { RequestId = Ids.Next(1, int.MaxValue / 2) }, new SecureAgentParameters(), param);
                return param.EngineId.Length > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Close()
        {
            _socket?.Dispose();
            _socket = null;
        }

        SnmpV3Packet RequestV3(Pdu pdu, SecureAgentParameters param, SecureAgentParameters discovered = null)
        {
            int messageId = Ids.Next(1, int.MaxValue);
            AsnWriter scoped = new AsnWriter(AsnEncodingRules.BER);
            using (scoped.PushSequence())
            {
                scoped.WriteOctetString(param.EngineId);
                // The context name is always empty and the context engine ID is always the agent's
                // engine ID, whereas SnmpSharpNet lets both be set.
                scoped.WriteOctetString(new byte[0]);
                WritePdu(scoped, pdu);
            }

            byte[] privacyParameters = new byte[0];
            byte[] scopedPdu = scoped.Encode();
            byte[] data = param.Encrypts ? param.Encrypt(scopedPdu, out privacyParameters) : scopedPdu;

            AsnWriter usm = new AsnWriter(AsnEncodingRules.BER);
            using (usm.PushSequence())
            {
                usm.WriteOctetString(param.EngineId);
                usm.WriteInteger(param.EngineBoots);
                usm.WriteInteger(param.Authenticates ? param.EngineTime : 0);
                usm.WriteOctetString(System.Text.Encoding.UTF8.GetBytes(param.SecurityName));
                usm.WriteOctetString(new byte[param.Authenticates ? 12 : 0]);
                usm.WriteOctetString(privacyParameters);
            }

            AsnWriter writer = new AsnWriter(AsnEncodingRules.BER);
            using (writer.PushSequence())
            {
                writer.WriteInteger(3);
                using (writer.PushSequence())
                {
                    writer.WriteInteger(messageId);
                    writer.WriteInteger(65507);
                    writer.WriteOctetString(new[] { (byte)(0x04 | (param.Authenticates ? 0x01 : 0) | (param.Encrypts ? 0x02 : 0)) });
                    writer.WriteInteger(3);
                }

                writer.WriteOctetString(usm.Encode());
                if (param.Encrypts)
                {
                    writer.WriteOctetString(data);
                }
                else
                {
                    writer.WriteEncodedValue(data);
                }
            }

            byte[] message = writer.Encode();
            if (param.Authenticates)
            {
                // the 12 zero bytes of msgAuthenticationParameters take the HMAC of the whole message
                byte[] placeholder = new byte[] { 0x04, 0x0C }.Concat(new byte[12]).ToArray();
                int at = Enumerable.Range(0, message.Length - placeholder.Length).First(i => message.Skip(i).Take(placeholder.Length).SequenceEqual(placeholder)) + 2;
                Array.Copy(param.Sign(message), 0, message, at, 12);
            }

            AsnReader reader = new AsnReader(Exchange(message, messageId), AsnEncodingRules.BER).ReadSequence();
            reader.ReadInteger();
            AsnReader global = reader.ReadSequence();
            global.ReadInteger();
            global.ReadInteger();
            bool encrypted = (global.ReadOctetString()[0] & 0x02) != 0;

            AsnReader security = new AsnReader(reader.ReadOctetString(), AsnEncodingRules.BER).ReadSequence();
            byte[] engineId = security.ReadOctetString();
            int boots = (int)security.ReadInteger();
            int time = (int)security.ReadInteger();
            security.ReadOctetString();
            security.ReadOctetString();
            byte[] salt = security.ReadOctetString();

            SecureAgentParameters engine = discovered ?? param;
            engine.EngineId = engineId;
            engine.EngineBoots = boots;
            engine.EngineTime = time;

            AsnReader answer = encrypted
                ? new AsnReader(param.Decrypt(reader.ReadOctetString(), boots, time, salt), AsnEncodingRules.BER).ReadSequence()
                : reader.ReadSequence();
            answer.ReadOctetString();
            answer.ReadOctetString();
            return new SnmpV3Packet(ReadPdu(answer));
        }

        /// <summary>
        /// Sends a message and waits for the answer whose request or message ID matches, trying again on time-out.
        /// </summary>
        byte[] Exchange(byte[] message, int id)
        {
            if (_socket == null)
            {
                _socket = new Socket(_agent.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                _socket.Connect(_agent);
            }

            _socket.ReceiveTimeout = _timeout;
            byte[] buffer = new byte[65535];
            for (int attempt = 0; attempt <= _retry; attempt++)
            {
                _socket.Send(message);
                try
                {
                    while (true)
                    {
                        int length = _socket.Receive(buffer);
                        byte[] answer = buffer.Take(length).ToArray();
                        if (AnswerId(answer) == id)
                        {
                            return answer;
                        }
                    }
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
                {
                }
            }

            // This stub throws TimeoutException, where SnmpSharpNet throws its own SnmpException
            // once the retries run out.
            throw new TimeoutException("No answer from the SNMP agent at " + _agent + " after " + (_retry + 1) + " tries.");
        }

        /// <summary>
        /// The request ID (v1/v2c) or message ID (v3) of an answer; -1 if it cannot be read.
        /// </summary>
        static int AnswerId(byte[] answer)
        {
            try
            {
                AsnReader message = new AsnReader(answer, AsnEncodingRules.BER).ReadSequence();
                if ((int)message.ReadInteger() == 3)
                {
                    return (int)message.ReadSequence().ReadInteger();
                }

                message.ReadOctetString();
                return (int)message.ReadSequence(message.PeekTag()).ReadInteger();
            }
            catch (AsnContentException)
            {
                return -1;
            }
        }

        static void WritePdu(AsnWriter writer, Pdu pdu)
        {
            using (writer.PushSequence(new Asn1Tag(TagClass.ContextSpecific, (int)pdu.Type & 0x1F, true)))
            {
                writer.WriteInteger(pdu.RequestId);
                // Error status and index are written as 0 for every PDU type. A GetBulk therefore
                // goes out with zero non-repeaters and zero max-repetitions, unlike SnmpSharpNet,
                // which takes them from the Pdu.
                writer.WriteInteger(0);
                writer.WriteInteger(0);
                using (writer.PushSequence())
                {
                    foreach (Vb vb in pdu.VbList)
                    {
                        using (writer.PushSequence())
                        {
                            writer.WriteObjectIdentifier(vb.Oid.ToString());
                            // Every binding is sent with a NULL value whatever its Value holds, so
                            // a Set request carries no values, unlike in SnmpSharpNet.
                            writer.WriteNull();
                        }
                    }
                }
            }
        }

        static Pdu ReadPdu(AsnReader reader)
        {
            Asn1Tag tag = reader.PeekTag();
            AsnReader fields = reader.ReadSequence(tag);
            Pdu pdu = new Pdu((PduType)(0xA0 | tag.TagValue))
            {
                RequestId = (int)fields.ReadInteger(),
                ErrorStatus = (int)fields.ReadInteger(),
                ErrorIndex = (int)fields.ReadInteger()
            };

            AsnReader bindings = fields.ReadSequence();
            while (bindings.HasData)
            {
                AsnReader vb = bindings.ReadSequence();
                pdu.VbList.Add(new Vb(new Oid(vb.ReadObjectIdentifier()), ReadValue(vb)));
            }

            return pdu;
        }

        static AsnType ReadValue(AsnReader reader)
        {
            Asn1Tag tag = reader.PeekTag();
            if (tag.TagClass == TagClass.ContextSpecific)
            {
                reader.ReadNull(tag);
                // No-such-object, no-such-instance and end-of-MIB-view come back as AsnText
                // holding a label, not as SnmpSharpNet's dedicated types.
                return new AsnText(tag.TagValue == 0 ? "SNMP No-Such-Object" : tag.TagValue == 1 ? "SNMP No-Such-Instance" : "SNMP End-of-MIB-View");
            }

            if (tag.TagClass == TagClass.Application)
            {
                if (tag.TagValue == 0)
                {
                    return new IpAddress(reader.ReadOctetString(ApplicationTags[0]));
                }

                if (tag.TagValue == 4)
                {
                    // Opaque values ([APPLICATION 4]) come back as a plain OctetString, where
                    // SnmpSharpNet has an Opaque type.
                    return new OctetString(reader.ReadOctetString(ApplicationTags[4]));
                }

                // Counter32, Gauge32, TimeTicks, Counter64: unsigned
                byte[] content = reader.ReadIntegerBytes(tag).ToArray();
                // These come back as AsnText holding the decimal number, not as SnmpSharpNet's
                // Counter32, Gauge32, TimeTicks and Counter64 types.
                return new AsnText(new BigInteger(Enumerable.Reverse(content).Concat(new byte[] { 0 }).ToArray()).ToString());
            }

            if (tag.HasSameClassAndValue(Asn1Tag.Integer))
            {
                // Integers likewise come back as AsnText rather than Integer32.
                return new AsnText(reader.ReadInteger().ToString());
            }

            if (tag.HasSameClassAndValue(Asn1Tag.ObjectIdentifier))
            {
                return new Oid(reader.ReadObjectIdentifier());
            }

            if (tag.HasSameClassAndValue(Asn1Tag.Null))
            {
                reader.ReadNull();
                return new AsnText("");
            }

            return new OctetString(reader.ReadOctetString());
        }
    }
}
