/*
 * Background helper for managing startup programs. It first sends the current enabled and disabled
 * Run entries to the main window of each running main-application process. It then listens on
 * loopback port 9050 and serves one client at a time. Each request names a machine-wide entry to
 * enable or disable; that value is moved between the Run key and the VELREZORun key, and after a
 * move the full entry lists are sent again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace SpeedUpPowerServiceForm
{
    /// <summary>
    /// 系统加速服务：以管理员身份运行，把开机启动项发给 NorleDex 主窗口，并按其请求启用或禁用本机启动项
    /// </summary>
    class Program
    {
        const int WM_COPYDATA = 0x004A;
        const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        const string DisabledRunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\VELREZORun";

        /// <summary>
        /// 复制结构，与 NorleDex 的 MainWindow.CopyDataStruct 相同
        /// </summary>
        public struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref CopyDataStruct lParam);

        static void Main(string[] args)
        {
            SendStartupEntries();

            Socket tcpSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            tcpSock.Bind(new IPEndPoint(IPAddress.Loopback, 9050));
            tcpSock.Listen(20);
            // One 1024-byte buffer is reused, and each Receive is parsed as a whole request, so a
            // request must arrive in one read of at most 1024 bytes.
            byte[] bytesFrom = new byte[1024];
            while (true)
            {
                Socket client = tcpSock.Accept();
                try
                {
                    int i;
                    while ((i = client.Receive(bytesFrom)) != 0)
                    {
                        //请求格式：true|false,名称,路径
                        string[] strs = Encoding.UTF8.GetString(bytesFrom, 0, i).Split(new[] { ',' }, 3);
                        // Split stops at three parts, so commas inside the path survive:
                        // "false,Tray,C:\a,b.exe" gives the path "C:\a,b.exe". Any first field
                        // other than "true" means disable, and the lists are resent only when a
                        // value actually moved.
                        if (strs.Length == 3 && MoveMachineEntry(strs[0] == "true", strs[1], strs[2]))
                        {
                            SendStartupEntries();
                        }
                    }
                }
                catch (SocketException)
                {
                }
                // A SocketException only ends the current client; the socket is closed and the
                // loop accepts the next one. Other exceptions, such as a failed registry write,
                // are not caught and leave Main.
                client.Close();
            }
        }

        /// <summary>
        /// 启用时把启动项从 VELREZORun 移回 Run，禁用时从 Run 移到 VELREZORun；来源中没有该项则不改动
        /// </summary>
        static bool MoveMachineEntry(bool started, string exeName, string path)
        {
            // CreateSubKey opens or creates both keys as writable, so the target key exists
            // afterwards even when nothing moves. Only HKEY_LOCAL_MACHINE entries are handled.
            RegistryKey from = Registry.LocalMachine.CreateSubKey(started ? DisabledRunKey : RunKey);
            RegistryKey to = Registry.LocalMachine.CreateSubKey(started ? RunKey : DisabledRunKey);
            bool moved = from.GetValue(exeName) != null;
            if (moved)
            {
                // Copying before deleting means an error between the two calls leaves the value in
                // both keys rather than losing it. The request's path replaces the stored command.
                to.SetValue(exeName, path);
                from.DeleteValue(exeName);
            }
            from.Close();
            to.Close();
            return moved;
        }

        /// <summary>
        /// 一个键下的启动项，格式为 名称+命令，以逗号连接
        /// </summary>
        static string GetEntries(RegistryKey root, string subKey)
        {
            List<string> entries = new List<string>();
            RegistryKey key = root.OpenSubKey(subKey);
            if (key != null)
            {
                foreach (string name in key.GetValueNames())
                {
                    // Names and commands are joined without escaping. For values A=a.exe and
                    // B=b.exe the result is "A+a.exe,B+b.exe", and a missing key gives an empty
                    // string.
                    entries.Add(name + "+" + key.GetValue(name));
                }
                key.Close();
            }
            return string.Join(",", entries);
        }

        /// <summary>
        /// 以 WM_COPYDATA 把 已启用用户项;已启用本机项;已禁用用户项;已禁用本机项 发给 NorleDex 主窗口
        /// </summary>
        static void SendStartupEntries()
        {
            string data = string.Join(";", GetEntries(Registry.CurrentUser, RunKey), GetEntries(Registry.LocalMachine, RunKey),
                GetEntries(Registry.CurrentUser, DisabledRunKey), GetEntries(Registry.LocalMachine, DisabledRunKey));
            foreach (Process process in Process.GetProcessesByName("NorleDex"))
            {
                if (process.MainWindowHandle != IntPtr.Zero)
                {
                    CopyDataStruct cds = new CopyDataStruct();
                    cds.lpData = data;
                    // Counted with Encoding.Default to match the LPStr marshalling, plus one byte
                    // for the terminating null.
                    cds.cbData = Encoding.Default.GetBytes(data).Length + 1;
                    SendMessage(process.MainWindowHandle, WM_COPYDATA, IntPtr.Zero, ref cds);
                }
            }
        }
    }
}
