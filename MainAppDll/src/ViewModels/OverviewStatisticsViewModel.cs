/*
 * Holds the overview counts of vulnerable and not-vulnerable accounts for data binding and fills
 * them, along with a nested top-list view model, from one scan result. Each setter raises a change
 * notification so bound views refresh, and GenerateStatistics copies the counts and hands the rest
 * to the nested model.
 */
using System.Collections.Generic;
using MainAppDll.Models;
using ProductModels;
namespace MainAppDll.ViewModels
{
    public class OverviewStatisticsViewModel : BaseViewModel
    {
        private int vulnerableAccountsCount;
        private int notVulnerableAccountsCount;

        public int VulnerableAccountsCount
        {
            get
            {
                return vulnerableAccountsCount;
            }
            set
            {
                vulnerableAccountsCount = value;
                // The string must match the property name exactly, or bound views won't refresh.
                RaisePropertyChanged("VulnerableAccountsCount");
            }
        }

        public int NotVulnerableAccountsCount
        {
            get
            {
                return notVulnerableAccountsCount;
            }
            set
            {
                notVulnerableAccountsCount = value;
                RaisePropertyChanged("NotVulnerableAccountsCount");
            }
        }

        /// <summary>
        /// Starts non-null, so GenerateStatistics can call into it directly.
        /// </summary>
        private WeaknessesTopViewModel weaknessesTop = new WeaknessesTopViewModel();

        public WeaknessesTopViewModel WeaknessesTop
        {
            get
            {
                return weaknessesTop;
            }
            set
            {
                weaknessesTop = value;
                RaisePropertyChanged("WeaknessesTop");
            }
        }

        public void GenerateStatistics(ScanResults scanResults, IEnumerable<ADTreeNode> targetComputers)
        {
            // A null result leaves the previous counts and top list untouched.
            if (scanResults != null)
            {
                VulnerableAccountsCount = scanResults.VulnerableAccountsCount;
                NotVulnerableAccountsCount = scanResults.NotVulnerableAccountsCount;

                // The computers are only passed through here; this method doesn't read them
                // itself.
                WeaknessesTop.GenerateStatistics(scanResults, targetComputers);
            }
        }

    }
}
