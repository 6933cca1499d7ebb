/*
 * Waits for an update to finish, then relaunches the program. It polls the Version key of
 * systemConfig.ini in the directory given as the first argument until it equals the second
 * argument or about two minutes pass, then starts NorleDex.exe from that directory.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Security;   //验证权限
using System.Security.Principal; //验证权限


namespace SysUpdater
{
    class Program
    {
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filepath);
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filepath);

        static void Main(string[] args)
        {
            int iWaited = 0;

            if (args.Length == 0)
                return;
            string sAppDataDir = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            sAppDataDir = sAppDataDir + @"\Weifengke2In1";
            

            string sIniPath = args[0] + @"\systemConfig.ini";

            string sVer = "";

            bool bWaiting = true;
            StringBuilder stb = new StringBuilder(1000);
            sVer = args[1];
            while (bWaiting)
            {
                GetPrivateProfileString("Settings", "Version", "1.0.0.0", stb, 1000, sIniPath);
                if (stb.ToString() == sVer)
                {
                    //版本已经升级结束
                    bWaiting = false;
                }
                //阻塞时间2分钟超时退出
                iWaited = iWaited + 1;
                // The counter rises once per one-second sleep, so waiting ends after 121 polls,
                // about two minutes. The sleep also runs after a match.
                if (iWaited > 120)
                {
                    bWaiting = false;
                }

                //阻塞等待结束
                Thread.Sleep(1000);
            }

            Process proc = new Process();

            proc.StartInfo.FileName = args[0]+ @"\NorleDex.exe";

            proc.StartInfo.UseShellExecute = false;

            // The program starts whether or not the version matched, and Main returns without
            // waiting for it.
            proc.Start();
        }


        public static bool IsAdministrator()
        {
            return (new WindowsPrincipal(WindowsIdentity.GetCurrent())).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
