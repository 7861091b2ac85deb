/*
 * Runs the uninstaller and the example as separate processes and checks their console output and
 * the folders left behind. Each child gets the test's public folder through the PUBLIC variable,
 * so it works on the folders TestSystem set up. The uninstaller is fed its keys through standard
 * input. Each wait is capped so that a stuck child fails the test instead of hanging it.
 */
using System;
using System.Diagnostics;
using System.IO;
using InterfaceLogic;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The uninstaller and the example, each started with mono as the README starts it.
    /// </summary>
    public class ConsoleProgramTests
    {
        private static Process Start(string fileName, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(fileName, arguments);
            // Redirecting the child's input and output requires UseShellExecute to be false.
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["PUBLIC"] = TestSystem.Public;
            start.EnvironmentVariables["TERM"] = "xterm";
            return Process.Start(start);
        }

        /// <summary>
        /// The uninstaller reads keys from the console, so it runs on a terminal that script(1) gives it.
        /// </summary>
        private static string Uninstall(string keys)
        {
            // script -q runs quietly, -e returns the child's exit code, and -c runs the mono
            // command on a new terminal. The typescript goes to /dev/null, so nothing is kept.
            using (Process uninstaller = Start("script", "-qec \"mono '" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UnistallCleanup.exe") + "'\" /dev/null"))
            {
                // The whole key sequence is written before the uninstaller asks for anything, and
                // it reads the keys as it prompts.
                uninstaller.StandardInput.Write(keys);
                uninstaller.StandardInput.Flush();
                Assert.True(uninstaller.WaitForExit(60000));
                return uninstaller.StandardOutput.ReadToEnd();
            }
        }

        [Fact]
        public void Uninstaller_OnYDeletesTheAppFolderAndTheDataFolder()
        {
            TestSystem.Fresh();
            File.WriteAllText(Path.Combine(TestSystem.DataFolder, "order.xml"), "<RALLEREL_ORDER_FILE />");

            // A leading Y confirms the deletion, and both the app folder and the data folder,
            // including the order file written above, must be gone.
            string output = Uninstall("Yx");

            Assert.Contains("License Information has been deleted.", output);
            Assert.False(Directory.Exists(TestSystem.AppFolder));
            Assert.False(Directory.Exists(TestSystem.DataFolder));
        }

        [Fact]
        public void Uninstaller_OnAnyOtherKeyDeletesNothing()
        {
            TestSystem.Fresh();

            // A key other than Y must leave the settings file and the data folder in place.
            string output = Uninstall("nx");

            Assert.Contains("No data has been deleted", output);
            Assert.True(File.Exists(Path.Combine(TestSystem.AppFolder, "settings.txt")));
            Assert.True(Directory.Exists(TestSystem.DataFolder));
        }

        [Fact]
        public void Example_OnAnUnlicensedMachinePrintsItsLicenceValueAndStops()
        {
            TestSystem.Fresh();

            // An account number is passed, but the licence check comes first, so it must never be
            // used.
            using (Process example = Start("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe") + "\" 10001"))
            {
                // Standard output is read to the end before waiting, so a child blocked on a full
                // pipe cannot stall WaitForExit.
                string output = example.StandardOutput.ReadToEnd();
                Assert.True(example.WaitForExit(60000));

                Assert.Equal(1, example.ExitCode);
                // A new instance in the test process is expected to report the same licence value
                // as the child on this machine.
                Assert.Contains("This machine is not licensed. Its licence value is " + new RallerelInterface().lblLicenseKey, output);
                // The account's name must not be printed, which shows that no customer data was
                // fetched.
                Assert.DoesNotContain("Harbour Dental Laboratory", output);
            }
        }
    }
}
