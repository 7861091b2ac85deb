using System;
using InterfaceLogic;

namespace Example
{
    /// <summary>
    /// Starts as the ordering front end does: a fresh system, its settings, then the licence check.
    /// An unlicensed machine gets its licence value and stops; a licensed one fetches the customer
    /// account named on the command line and shows its name and primary address.
    /// </summary>
    internal class Program
    {
        private static int Main(string[] args)
        {
            RallerelInterface rallerel = new RallerelInterface();
            Console.WriteLine(rallerel.setUpFreshSystem());
            Console.WriteLine("Settings in " + rallerel.FetchSettings() + ", data in " + rallerel.FileStorePath);
            if (!rallerel.CheckLicense)
            {
                Console.WriteLine("This machine is not licensed. Its licence value is " + rallerel.lblLicenseKey);
                return 1;
            }
            string account = args.Length > 0 ? args[0] : rallerel.CustomerNumber;
            if (!rallerel.btnFetchCustomerData(account, rallerel.FileStorePath) || !rallerel.ReadCustomerData(rallerel.FileStorePath))
            {
                Console.WriteLine("Customer account " + account + " could not be fetched.");
                return 1;
            }
            Console.WriteLine(rallerel.tbCustomerName);
            Console.WriteLine(rallerel.tbCustomerAddress);
            return 0;
        }
    }
}
