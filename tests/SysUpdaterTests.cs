using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace NorleDex.Tests
{
    public class SysUpdaterTests
    {
        [Fact]
        public void StartsTheAppOnceTheAwaitedVersionIsInstalled()
        {
            var testDir = new DirectoryInfo(AppContext.BaseDirectory);
            var root = testDir;
            while (!File.Exists(Path.Combine(root.FullName, "NorleDex.sln")))
            {
                root = root.Parent;
            }
            // The build configuration comes from the test output path: for
            // .../bin/Debug/<framework> the parent folder name Debug selects the updater's
            // matching net48 output.
            var exe = Path.Combine(root.FullName, "001_SysUpdater", "src", "bin", testDir.Parent.Name, "net48", "SysUpdater.exe");
            var installDir = Directory.CreateTempSubdirectory("norledex").FullName;
            File.WriteAllText(Path.Combine(installDir, "systemConfig.ini"), "[settings]\r\nVERSION=2.0.0.1\r\n");
            var app = Path.Combine(installDir, "NorleDex.exe");
            File.WriteAllText(app, "#!/bin/sh\necho started > \"$(dirname \"$0\")/started.txt\"\n");
            // The script must be executable for the updater to run it.
            File.SetUnixFileMode(app, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            var start = new ProcessStartInfo("mono", $"\"{exe}\" \"{installDir}\" 2.0.0.1");
            start.Environment["LD_LIBRARY_PATH"] = Path.Combine(root.FullName, "stubs", "kernel32");
            start.Environment["MONO_IOMAP"] = "all";
            using (var updater = Process.Start(start))
            {
                Assert.True(updater.WaitForExit(30000));
                Assert.Equal(0, updater.ExitCode);
            }

            var marker = Path.Combine(installDir, "started.txt");
            // The marker is polled for up to 5 seconds after the updater exits.
            for (int i = 0; i < 50 && !File.Exists(marker); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(marker));
            Directory.Delete(installDir, true);
        }
    }
}
