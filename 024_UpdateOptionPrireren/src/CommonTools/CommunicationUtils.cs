using System.Net.NetworkInformation;
using System.Text;

namespace UpdateOptionPrireren.CommonTools
{
    public class CommunicationUtils
    {
        /// <summary>
        /// One ICMP echo request with a time-out of one second: true when the host answers.
        /// </summary>
        public static bool PingHost(string host)
        {
            return PingHost(host, "ping", 1000);
        }

        public static bool PingHost(string host, string payload, int timeoutMilliseconds)
        {
            try
            {
                using (var ping = new System.Net.NetworkInformation.Ping())
                {
                    PingReply reply = ping.Send(host, timeoutMilliseconds, Encoding.ASCII.GetBytes(payload));
                    return reply != null && reply.Status == IPStatus.Success;
                }
            }
            catch (PingException)
            {
                return false;
            }
            catch (System.Net.Sockets.SocketException)
            {
                // Mono reports an unreachable host this way.
                return false;
            }
        }
    }
}
