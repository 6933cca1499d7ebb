/*
 * Runs the startup-entry helper under Mono with its registry redirected to a temporary folder and
 * seeds one machine-wide Run value. It then sends a disable request through TcpSocketHelper and
 * checks that the value moved into VELREZORun with the new command. The helper never exits on its
 * own, so the finally block kills it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using NorleDex.Common;
using Xunit;

namespace NorleDex.Tests
{
    public class SpeedUpPowerServiceFormTests
    {
        [Fact]
        public void DisablingAMachineEntryMovesItIntoVelrezoRun()
        {
            // Mono keeps the registry as folders of values.xml files; MONO_REGISTRY_PATH and HOME
            // point its machine and user stores at a temporary folder.
            var registry = Directory.CreateTempSubdirectory("norledex-registry").FullName;
            // Key folders are written and read in lower case, so the helper's VELREZORun key is
            // looked for as velrezorun.
            var keys = Path.Combine(registry, "LocalMachine", "software", "microsoft", "windows", "currentversion");
            Directory.CreateDirectory(Path.Combine(keys, "run"));
            File.WriteAllText(Path.Combine(keys, "run", "values.xml"),
                "<values><value name=\"托盘Tray\" type=\"string\">C:\\tray.exe</value></values>");

            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppContext.BaseDirectory, "SpeedUpPowerServiceForm.exe")}\" \"{AppContext.BaseDirectory}\"");
            start.Environment["MONO_REGISTRY_PATH"] = registry;
            start.Environment["HOME"] = registry;
            using (var helper = Process.Start(start))
            using (var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                try
                {
                    // A probe connection waits for the helper to listen; the page's own helper
                    // class then connects once and sends the entry.
                    for (int i = 0; !client.Connected; i++)
                    {
                        try
                        {
                            client.Connect("127.0.0.1", 9050);
                        }
                        catch (SocketException) when (i < 100)
                        {
                            // The when filter allows at most 100 failed connects, about 10
                            // seconds; the next SocketException escapes and fails the test.
                            Thread.Sleep(100);
                        }
                    }
                    client.Close();
                    // The first field false means disable, and the third field "C:\tray.exe -min"
                    // replaces the seeded command "C:\tray.exe".
                    TcpSocketHelper.ClientSendMess("false,托盘Tray,C:\\tray.exe -min");

                    var disabled = Path.Combine(keys, "velrezorun", "values.xml");
                    // Polls for up to 5 seconds, since the helper handles the request in its own
                    // process.
                    for (int i = 0; i < 50 && !File.Exists(disabled); i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.Contains("name=\"托盘Tray\"", File.ReadAllText(disabled));
                    Assert.Contains("C:\\tray.exe -min", File.ReadAllText(disabled));
                    // Checks that the value was removed from run as well, not just copied.
                    Assert.DoesNotContain("Tray", File.ReadAllText(Path.Combine(keys, "run", "values.xml")));
                }
                finally
                {
                    helper.Kill();
                    helper.WaitForExit();
                }
            }
            Directory.Delete(registry, true);
        }
    }
}
