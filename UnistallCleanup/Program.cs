using System;
using System.IO;

namespace UnistallCleanup
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            Console.WriteLine("This application deletes all data files, order history and license information");
            Console.WriteLine("Confirm Agreement to delete data.  Type - Y or N");
            // ReadKey echoes the pressed key and returns no newline, so the blank WriteLine below
            // starts output on a fresh line. Only the Y key, with or without Shift, confirms.
            if (Console.ReadKey().Key.ToString().ToUpper() == "Y")
            {
                Console.WriteLine("");
                string path="", path2="";
                try
                {
                    var pDir = Environment.GetEnvironmentVariable("PUBLIC");
                    path2 = Path.Combine(pDir, @"Documents\Rallerel\Data");
                    path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Rallerel\Barcode Ordering";
                }
                catch {
                    // Fallback when PUBLIC is unset, since Path.Combine then throws on a null
                    // first argument.
                    var pDir = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");
                    path2 = Path.Combine(pDir, @"Documents\Rallerel\Data");
                    path = Path.Combine(pDir, @"Application Data\Rallerel\Barcode Ordering");
                }
                try
                {
                    // Each folder is deleted with its subfolders.
                    if (Directory.Exists(path)) { Array.ForEach(Directory.GetFiles(path), File.Delete); Directory.Delete(path, true); Console.WriteLine("License Information has been deleted."); }
                    // After Data is removed, its parent Rallerel folder is deleted too, but only
                    // if it is there and then empty.
                    if (Directory.Exists(path2)) { Array.ForEach(Directory.GetFiles(path2), File.Delete); Directory.Delete(path2, true); path2 = path2.Replace(@"\Data", ""); if (Directory.Exists(path2) && Directory.GetFileSystemEntries(path2).Length == 0) Directory.Delete(path2); Console.WriteLine("Data Files and History have been deleted."); }
                    Console.WriteLine("Press any key to finish");
                }
                catch (Exception ex)
                {
                    // Any failure stops the remaining deletions and is reported.
                    Console.WriteLine("Not all data could be deleted: " + ex.Message);
                    Console.WriteLine("Press any key to finish");
                }
            }
            else
            {
                Console.WriteLine("");
                Console.WriteLine("No data has been deleted, press any key to finish");
            }
            Console.ReadKey();

        }
    }
}
