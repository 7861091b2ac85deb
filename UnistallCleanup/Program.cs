/*
 * Asks for a Y keypress, then deletes two folders under shared machine locations, and removes the
 * data folder's parent only if it is left empty. Both paths are resolved first, from PUBLIC and
 * the common application data folder, falling back to ALLUSERSPROFILE if that throws. Deletion
 * then reports each removed folder, or the message of the first exception. Every branch ends
 * waiting for a key.
 */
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
            // Key.ToString() gives the ConsoleKey name, so typing y or Y both match. Any other
            // key, N included, goes to the else branch.
            if (Console.ReadKey().Key.ToString().ToUpper() == "Y")
            {
                // Ends the line holding the echoed key before further output.
                Console.WriteLine("");
                string appPath="", dataPath="";
                try
                {
                    // If PUBLIC is unset, pDir is null and Path.Combine throws, which sends
                    // control to the catch block.
                    var pDir = Environment.GetEnvironmentVariable("PUBLIC");
                    dataPath = Path.Combine(pDir, @"Documents\Rallerel\Data");
                    appPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Rallerel\Barcode Ordering";
                }
                catch {
                    var pDir = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");
                    dataPath = Path.Combine(pDir, @"Documents\Rallerel\Data");
                    appPath = Path.Combine(pDir, @"Application Data\Rallerel\Barcode Ordering");
                }
                try
                {
                    // Each folder is deleted with its subfolders.
                    if (Directory.Exists(appPath)) { Array.ForEach(Directory.GetFiles(appPath), File.Delete); Directory.Delete(appPath, true); Console.WriteLine("License Information has been deleted."); }
                    // After Data is removed, its parent Rallerel folder is deleted too, but only
                    // if it is there and then empty.
                    if (Directory.Exists(dataPath)) { Array.ForEach(Directory.GetFiles(dataPath), File.Delete); Directory.Delete(dataPath, true); dataPath = dataPath.Replace(@"\Data", ""); if (Directory.Exists(dataPath) && Directory.GetFileSystemEntries(dataPath).Length == 0) Directory.Delete(dataPath); Console.WriteLine("Data Files and History have been deleted."); }
                    // Reached only if no deletion threw. It also prints when neither folder
                    // existed.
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
            // Waits for the key the prompts ask for, so the output stays visible before the
            // program exits.
            Console.ReadKey();

        }
    }
}
