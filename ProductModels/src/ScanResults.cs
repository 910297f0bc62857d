using System;
using System.Collections.Generic;

namespace ProductModels
{
    /// <summary>
    /// The outcome of one scan of a domain's accounts.
    /// </summary>
    public class ScanResults
    {
        public DateTime ScanEndTime { get; set; }

        public string DomainName { get; set; }

        public int AccountsCount { get; set; }

        public int VulnerabilitiesCount { get; set; }

        public int VulnerableAccountsCount { get; set; }

        public int NotVulnerableAccountsCount { get; set; }

        public List<AccountInfo> Accounts { get; set; } = new List<AccountInfo>();

        /// <summary>
        /// Site address to a pair of counts: Item1 how many users log on to it, Item2 how often.
        /// </summary>
        public Dictionary<string, Tuple<int, int>> SitesUsersLogOnTo { get; set; } = new Dictionary<string, Tuple<int, int>>();
    }
}
