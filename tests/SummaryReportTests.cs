using System;
using System.Collections.Generic;
using System.Linq;
using ProductModels;
using SummaryReport.Models;
using SummaryReport.Repositories;
using Xunit;

namespace Tests
{
    public class SummaryReportTests
    {
        [Fact]
        public void DataSource_IsOneModel_WhoseListsFollowItsRules()
        {
            // Account i has i web passwords and is the only vulnerable one at i = 3; its computer
            // list holds i % 3 entries and is null at i = 0.
            DateTime day = new DateTime(2026, 1, 1);
            List<AccountInfo> accounts = Enumerable.Range(0, 25).Select(i => new AccountInfo
            {
                // Saved on 25 different days, the last account first.
                OldestPasswordSavedByBrowser = Tuple.Create(day.AddDays(25 - i), "site"),
                TotalNumberOfPasswordsSavedByBrowsers = i,
                WinPasswordMatchesBrowserPassword = i == 3,
                ComputersHavingPasswordsSavedByBrowsers = i == 0 ? null : new List<string>(new string[i % 3])
            }).ToList();
            // Site i has counts (i, 100 - i), so ranking by the first count gives site24 down to
            // site5, and by the second gives site0 up to site19.
            Dictionary<string, Tuple<int, int>> sites = Enumerable.Range(0, 25).ToDictionary(i => "site" + i, i => Tuple.Create(i, 100 - i));
            ScanResults scanResults = new ScanResults { DomainName = "corp", AccountsCount = 25, ScanEndTime = day, Accounts = accounts, SitesUsersLogOnTo = sites };

            IList<SummaryReportModel> dataSource = new RepositorySummaryReport(scanResults).GetDataSource();

            // The report binds to a list holding exactly one model.
            SummaryReportModel model = Assert.Single(dataSource);
            Assert.Equal("corp", model.DomainName);
            Assert.Equal(25, model.AccountsCount);
            Assert.Equal(day, model.ScanDateTime);
            Assert.Same(accounts[3], Assert.Single(model.VulnerableAccounts));
            // More than twenty passwords: exactly twenty is left out.
            Assert.Equal(new[] { 21, 22, 23, 24 }, model.AccountsWithManyWebPasswords.Select(a => a.TotalNumberOfPasswordsSavedByBrowsers));
            // A null computer list counts as none; only lists of two or more count.
            Assert.All(model.AccountsStoringWebPasswordsOnMultipleComputers, a => Assert.Equal(2, a.ComputersHavingPasswordsSavedByBrowsers.Count));
            // Lists of two come from i = 2, 5, 8 and so on up to 23, which is eight accounts.
            Assert.Equal(8, model.AccountsStoringWebPasswordsOnMultipleComputers.Count);
            // The oldest twenty, ascending.
            Assert.Equal(Enumerable.Range(5, 20).Reverse(), model.AccountsWithOldestWebPasswords.Select(a => a.TotalNumberOfPasswordsSavedByBrowsers));
            // The top twenty sites by each count.
            Assert.Equal(Enumerable.Range(5, 20).Reverse().Select(i => "site" + i), model.TopSitesUsersLogOnMost.Select(kv => kv.Key));
            Assert.Equal(Enumerable.Range(0, 20).Select(i => "site" + i), model.TopSitesUsersLogMostFrequently.Select(kv => kv.Key));
        }

        [Fact]
        public void NoScanResults_GiveZeroCountsAndNoLists()
        {
            // Null results still yield a single model rather than an empty list.
            SummaryReportModel model = Assert.Single(new RepositorySummaryReport(null).GetDataSource());

            Assert.Equal(0, model.AccountsCount);
            Assert.Equal(0, model.WeaknessesCount);
            Assert.Equal(DateTime.MinValue, model.ScanDateTime);
            Assert.Null(model.VulnerableAccounts);
            Assert.Null(model.TopSitesUsersLogOnMost);
        }
    }
}
