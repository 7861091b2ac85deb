/*
 * Plain data holders for one customer account: CustomerList carries the account, catalogue,
 * distributor and update fields, and a list of CustomerData entries, one per address. Neither
 * class has any logic, so whatever fills them sets each property and appends each address itself.
 */
using System;
using System.Collections.Generic;

namespace WebServices
{
    /// <summary>
    /// The account read from user.xml by ReadCustomerDetails, with its addresses in CustomerDataList.
    /// </summary>
    public class CustomerList
    {
        /// <summary>
        /// Get-only and created with the object, so the list is never null and addresses are added
        /// to it rather than replacing it.
        /// </summary>
        public List<CustomerData> CustomerDataList { get; } = new List<CustomerData>();
        /// <summary>
        /// A separate settable value that this class never keeps in step with
        /// CustomerDataList.Count.
        /// </summary>
        public int Count { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        public string AccountLocale { get; set; }
        public bool Blocked { get; set; }
        public string CatalogueID { get; set; }
        public string CatalogueDate { get; set; }
        public string Error { get; set; }
        public bool IsDistribution { get; set; }
        public string DistributorID { get; set; }
        public string DistributorName { get; set; }
        public string DistributorEmail { get; set; }
        public string DistributorPhone { get; set; }
        public string UpdateUrl { get; set; }
        public string LatestVersion { get; set; }
    }

    /// <summary>
    /// One address of the account.
    /// </summary>
    public class CustomerData
    {
        public string Guid { get; set; }
        /// <summary>
        /// Nothing here stops several addresses, or none, from being marked primary.
        /// </summary>
        public bool Primary { get; set; }
        public bool Dgn { get; set; }
        public string AddressName { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string Postcode { get; set; }
        public string County { get; set; }
        public string Country { get; set; }
    }
}
