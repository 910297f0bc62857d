using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Resources;
using CallHome;
using MainAppDll.Properties;
using MainAppDll.ViewModels;
using ProductModels;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The licence service reached here answers every request with 404.
    /// </summary>
    [Collection("StandIns")]
    public class LicenseDialogTests
    {
        [Fact]
        public void LicenceServiceRefusal_GivesFalse_AndCommunicationErrorWith404()
        {
            CallHomeManager callHomeManager = new CallHomeManager("KEY-1");
            List<string> events = new List<string>();
            Exception communicationError = null;
            callHomeManager.ValidationStarted += (s, e) => events.Add("started");
            callHomeManager.ValidationCompleted += (s, e) => events.Add("completed");
            callHomeManager.CommunicationError += (s, e) => communicationError = e;

            // A communication error makes validation return false, not throw, and both events
            // still fire in order.
            Assert.False(callHomeManager.ValidateLicense());

            Assert.Equal(new[] { "started", "completed" }, events);
            // The error passed on is the WebException itself, so its response and status code are
            // kept.
            WebException webException = Assert.IsType<WebException>(communicationError);
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)webException.Response).StatusCode);
        }
    }

    public class MainAppDllTests
    {
        /// <summary>
        /// Account 1 has 1 weak and 21 saved passwords. Account 2 has 2 non-unique passwords on two
        /// computers. Account 3 has 20 passwords on one computer. Each count comes out 1, so 21
        /// passwords counts as many but 20 does not, and one computer is not multiple.
        /// </summary>
        static ScanResults MakeScanResults()
        {
            return new ScanResults
            {
                VulnerableAccountsCount = 1,
                NotVulnerableAccountsCount = 2,
                Accounts = new List<AccountInfo>
                {
                    new AccountInfo { TotalNumberOfWeakPasswordsSavedByBrowsers = 1, TotalNumberOfPasswordsSavedByBrowsers = 21 },
                    new AccountInfo { NumberOfNonUniquePasswordsSavedByBrowsers = 2, ComputersHavingPasswordsSavedByBrowsers = new List<string> { "PC1", "PC2" } },
                    new AccountInfo { TotalNumberOfPasswordsSavedByBrowsers = 20, ComputersHavingPasswordsSavedByBrowsers = new List<string> { "PC1" } }
                }
            };
        }

        [Fact]
        public void OverviewStatistics_CountFromScanResults_WeaknessesTopRefreshedInPlace()
        {
            OverviewStatisticsViewModel viewModel = new OverviewStatisticsViewModel();
            WeaknessesTopViewModel weaknessesTop = viewModel.WeaknessesTop;
            List<string> changed = new List<string>();
            weaknessesTop.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            viewModel.GenerateStatistics(MakeScanResults(), null);

            Assert.Equal(1, viewModel.VulnerableAccountsCount);
            Assert.Equal(2, viewModel.NotVulnerableAccountsCount);
            // GenerateStatistics updates the existing child view model, so bindings to it keep
            // working.
            Assert.Same(weaknessesTop, viewModel.WeaknessesTop);
            Assert.Equal(1, weaknessesTop.AccountsUsingWeakPasswordsCount);
            Assert.Equal(1, weaknessesTop.AccountsReusingPasswordsCount);
            Assert.Equal(1, weaknessesTop.AccountsWithManyWebPasswordsCount);
            Assert.Equal(1, weaknessesTop.AccountsStoringWebPasswordsOnMultipleComputersCount);
            Assert.Contains("AccountsUsingWeakPasswordsCount", changed);
        }

        [Fact]
        public void OverviewStatistics_NullScanResults_ChangeNothing()
        {
            OverviewStatisticsViewModel viewModel = new OverviewStatisticsViewModel();
            viewModel.GenerateStatistics(MakeScanResults(), null);

            // Null scan results leave the previous counts in place.
            viewModel.GenerateStatistics(null, null);

            Assert.Equal(1, viewModel.VulnerableAccountsCount);
            Assert.Equal(1, viewModel.WeaknessesTop.AccountsUsingWeakPasswordsCount);
        }

        [Fact]
        public void WelcomePage_AndScanTarget_AreCompiledFromXaml_WithTheDialogStrings()
        {
            var assembly = typeof(WeaknessesTopViewModel).Assembly;
            List<object> xamlParts;
            // WPF compiles XAML into BAML entries inside the g.resources resource, keyed by
            // lowercase path.
            using (ResourceReader reader = new ResourceReader(assembly.GetManifestResourceStream("MainAppDll.g.resources")))
            {
                xamlParts = reader.Cast<DictionaryEntry>().Select(entry => entry.Key).ToList();
            }

            Assert.Contains("src/controls/welcomepagecontrol.baml", xamlParts);
            Assert.Contains("src/controls/scantargetcontrol.baml", xamlParts);
            // The dialog's messages must be present in the resources.
            Assert.False(string.IsNullOrEmpty(Resources.IDS_InvalidLicenseKey));
            Assert.False(string.IsNullOrEmpty(Resources.IDS_LicenseValidationFaild));
        }
    }
}
