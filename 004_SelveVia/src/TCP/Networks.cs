using System.Net.NetworkInformation;

namespace SelveVia.TCP
{
    /// <summary>
    /// 네트워크 점검.
    /// </summary>
    public class Networks
    {
        /// <summary>
        /// ICMP ping. 응답이 오면 true, 왕복 시간(ms)은 pingTime 에 담는다.
        /// </summary>
        public bool PingTest(string ip, ref int pingTime, int timeout)
        {
            using (Ping ping = new Ping())
            {
                PingReply reply = ping.Send(ip, timeout);
                if (reply.Status != IPStatus.Success)
                {
                    return false;
                }

                pingTime = (int)reply.RoundtripTime;
                return true;
            }
        }
    }
}
