/*
 * Wraps one scan result and derives report figures from it when read. Counts fall back to zero and
 * the scan date to DateTime.MinValue when no scan result is held, and the list properties then
 * return null. The account lists filter or rank the scan's accounts by their browser-saved
 * password statistics. Each property recomputes on every read, returning a new list each time.
 */
using ProductModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SummaryReport.Models
{
    public class SummaryReportModel
    {
        /// <summary>
        /// Strictly greater than is used, so an account with exactly 20 saved passwords is not
        /// listed.
        /// </summary>
        const int ManyPasswordsThreshold = 20;

        /// <summary>
        /// Caps the ranked lists at 20 entries; fewer are returned when fewer exist.
        /// </summary>
        const int TopValue = 20;

        public SummaryReportModel(ScanResults scanResults)
        {
            ScanResults = scanResults;
        }

        public ScanResults ScanResults { get; private set; }

        public DateTime ScanDateTime => ScanResults?.ScanEndTime ?? DateTime.MinValue;     

        public string DomainName => ScanResults?.DomainName;

        public int AccountsCount => ScanResults?.AccountsCount ?? 0;

        public int WeaknessesCount => ScanResults?.VulnerabilitiesCount ?? 0;

        public List<AccountInfo> VulnerableAccounts => ScanResults?.Accounts.FindAll(p => { return p.WinPasswordMatchesBrowserPassword; } );

        public List<AccountInfo> AccountsUsingWeakPasswords => ScanResults?.Accounts.FindAll(p => p.TotalNumberOfWeakPasswordsSavedByBrowsers > 0);

        public List<AccountInfo> AccountsReusingPasswords => ScanResults?.Accounts.FindAll(p => p.NumberOfNonUniquePasswordsSavedByBrowsers > 0);

        public List<AccountInfo> AccountsWithManyWebPasswords => ScanResults?.Accounts.FindAll(p => p.TotalNumberOfPasswordsSavedByBrowsers > ManyPasswordsThreshold);
        /// <summary>
        /// Accounts with a null computer list are skipped, and two or more computers are needed.
        /// </summary>
        public List<AccountInfo> AccountsStoringWebPasswordsOnMultipleComputers => ScanResults?.Accounts.FindAll(p => p.ComputersHavingPasswordsSavedByBrowsers != null && p.ComputersHavingPasswordsSavedByBrowsers.Count > 1);

        /// <summary>
        /// Ascending order puts the smallest Item1 first, so the oldest saved passwords lead.
        /// </summary>
        public List<AccountInfo> AccountsWithOldestWebPasswords => ScanResults?.Accounts.OrderBy(a => a.OldestPasswordSavedByBrowser.Item1).Take(TopValue).ToList();

        /// <summary>
        /// Ranks sites by the first number in each pair, largest first.
        /// </summary>
        public List<KeyValuePair<string, Tuple<int, int>>> TopSitesUsersLogOnMost => ScanResults?.SitesUsersLogOnTo.OrderByDescending(kv => kv.Value.Item1).Take(TopValue).ToList();

        /// <summary>
        /// Same ranking as above but by the second number in each pair.
        /// </summary>
        public List<KeyValuePair<string, Tuple<int, int>>> TopSitesUsersLogMostFrequently => ScanResults?.SitesUsersLogOnTo.OrderByDescending(kv => kv.Value.Item2).Take(TopValue).ToList();
    }
}
