using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The uninstaller reads one key from the console, so it runs on a terminal that script(1) gives it.
    /// </summary>
    public class UninstallTests
    {
        private static string Uninstall(string keys)
        {
            ProcessStartInfo start = new ProcessStartInfo("script", "-qec \"mono '" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UnistallCleanup.exe") + "'\" /dev/null");
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["PUBLIC"] = TestSystem.Public;
            start.EnvironmentVariables["TERM"] = "xterm";
            using (Process uninstaller = Process.Start(start))
            {
                uninstaller.StandardInput.Write(keys);
                uninstaller.StandardInput.Flush();
                Assert.True(uninstaller.WaitForExit(60000));
                return uninstaller.StandardOutput.ReadToEnd();
            }
        }

        [Fact]
        public void Yes_DeletesTheAppFolderAndTheDataFolder()
        {
            TestSystem.Fresh();
            File.WriteAllText(Path.Combine(TestSystem.DataFolder, "order.xml"), "<RALLEREL_ORDER_FILE />");

            string output = Uninstall("Yx");

            Assert.Contains("License Information has been deleted.", output);
            Assert.False(Directory.Exists(TestSystem.AppFolder));
            Assert.False(Directory.Exists(TestSystem.DataFolder));
        }

        [Fact]
        public void AnyOtherKey_DeletesNothing()
        {
            TestSystem.Fresh();

            string output = Uninstall("nx");

            Assert.Contains("No data has been deleted", output);
            Assert.True(File.Exists(Path.Combine(TestSystem.AppFolder, "settings.txt")));
            Assert.True(Directory.Exists(TestSystem.DataFolder));
        }
    }
}
