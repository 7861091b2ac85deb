using System;
using System.Data;
using System.IO;
using InterfaceLogic;
using Xunit;

// The app folder and its settings.txt are one per machine, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The machine-wide folders that the library uses, and a freshly set up system to start from.
    /// </summary>
    internal static class TestSystem
    {
        public const int ServicePort = 8086;

        public static readonly string AppFolder =
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Rallerel\Barcode Ordering";

        public static readonly string Public = Path.Combine(Path.GetTempPath(), "RallerelTestsPublic");

        public static readonly string DataFolder = Path.Combine(Public, @"Documents\Rallerel\Data");

        /// <summary>
        /// Sets PUBLIC, removes the settings file, sets up a fresh system and reads its settings.
        /// </summary>
        public static RallerelInterface Fresh()
        {
            Environment.SetEnvironmentVariable("PUBLIC", Public);
            if (Directory.Exists(AppFolder)) File.Delete(Path.Combine(AppFolder, "settings.txt"));
            RallerelInterface rallerel = new RallerelInterface();
            rallerel.setUpFreshSystem();
            rallerel.FetchSettings();
            return rallerel;
        }

        /// <summary>
        /// A new RallerelInterface that has read the settings, as after a restart of the front end.
        /// </summary>
        public static RallerelInterface Restarted()
        {
            RallerelInterface rallerel = new RallerelInterface();
            rallerel.FetchSettings();
            return rallerel;
        }

        /// <summary>
        /// An order table as the front end hands it on: item code, description, quantity.
        /// </summary>
        public static DataTable Order()
        {
            DataTable order = new DataTable();
            order.Columns.Add("ItemCode");
            order.Columns.Add("Description");
            order.Columns.Add("Quantity");
            order.Rows.Add("T-1001", "Acrylic tooth", "4");
            order.Rows.Add("N-5001", "Resin", "1");
            return order;
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
