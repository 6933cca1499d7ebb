/*
 * Serves one loopback connection accepted by MainWindow.TcpThread, reading UTF-16 messages and
 * splitting each on '|'. A "cmd|open" message shows the main window on its UI thread and answers
 * "OK", and a "query" message sends the current reply buffer.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows;
using NorleDex.Models;

namespace NorleDex
{
    class TcpService
    {

        MainWindow curMain;
        private Socket m_Socket;
        /// <summary>
        /// Byte count from the latest Receive; zero means the peer closed the connection, which
        /// ends the loop.
        /// </summary>
        private int i = 0;
        public TcpService(Socket socketService, MainWindow m_Main)
        {
            m_Socket = socketService;
            curMain = m_Main;
        }

        public void SocketThread()
        {
            Byte[] bytesFrom = new Byte[1024];
            Byte[] queryF = new Byte[1024];


            try
            {
                // Each Receive result is treated as one whole message of up to 1024 bytes. For
                // example, "cmd|open" splits into ["cmd","open"] with length 2, while a bare "cmd"
                // has length 1 and is ignored.
                while ((i = m_Socket.Receive(bytesFrom)) != 0)
                {
                    var str1 = Encoding.Unicode.GetString(bytesFrom, 0, i);
                    var strs = str1.Split('|');
                    int length = strs.Count();

                    if (strs[0] == "cmd" && length > 1)
                    {
                        var cmdstr = strs[1];
                        if (cmdstr == "open")
                        {
                            // Invoke runs the lambda on the window's dispatcher and waits, since
                            // WPF objects may only be touched from their UI thread; the reply is
                            // sent after the window is shown.
                            curMain.Dispatcher.Invoke(new Action(() =>
                            {
                                curMain.Show();
                                if (PublicStatic.CurrentAppMode == AppMode.Desktop)
                                {
                                    curMain.WindowState = WindowState.Normal;
                                }
                                else
                                {
                                    curMain.WindowState = WindowState.Maximized;
                                }
                            }));
                            queryF = Encoding.Unicode.GetBytes("OK");
                            m_Socket.Send(queryF);

                        }
                    }
                    if (strs[0] == "query")
                    {
                        // Sends queryF as it stands: 1024 zero bytes if no "open" has come on this
                        // connection, or the encoded "OK" after one has.
                        m_Socket.Send(queryF);
                    }

                }
            }
            catch (SocketException)
            {
            }
        }
    }
}
