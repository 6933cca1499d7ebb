using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using NorleDex.Expand;
using NorleDex.Models;

namespace NorleDex.Common
{
    public class TcpSocketHelper
    {
        /// <summary>
        /// Receive buffer shared by every ClientReceMess call; one read returns at most 1024 bytes,
        /// so a 1500-byte reply comes back cut to 1024.
        /// </summary>
        static byte[] data = new byte[1024];                                //数据
        static System.Net.Sockets.Socket newclient; 

        static TcpSocketHelper()
        {
            newclient = new System.Net.Sockets.Socket
            (
            System.Net.Sockets.AddressFamily.InterNetwork,
            System.Net.Sockets.SocketType.Stream,
            System.Net.Sockets.ProtocolType.Tcp
            );         //实例化 Socket

            string ip = "127.0.0.1";
            Console.WriteLine();

            int port = Convert.ToInt32("9050");          //端口号
            System.Net.IPEndPoint ie = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ip), port);

            //连接
            try
            {
                // A failed connect is only printed, and the socket stays unconnected with no
                // retry.
                newclient.Connect(ie);                       //同服务器连接
            }
            catch (System.Net.Sockets.SocketException e)
            {
                Console.WriteLine("unable to connect to server");
                Console.WriteLine(e.ToString());
            }
 
        }
        public static void ClientSendMess(string message)
        {
            newclient.Send(System.Text.Encoding.UTF8.GetBytes(message));
        }

        public static string ClientReceMess(string message)
        {
            newclient.Send(Encoding.Default.GetBytes(message));    //发送信息

            // Blocks until data arrives; a return of 0 means the peer closed, giving an empty
            // string.
            int recv = newclient.Receive(data);

            // Decoded as the request was encoded, so non-ASCII text comes back intact.
            string stringdata = Encoding.Default.GetString(data, 0, recv);
            Console.WriteLine(stringdata);

            return stringdata;
        }
    }

}
