using System.Collections.Generic;
using MainAppDll.Models;
using ProductModels;
using SummaryReport.Models;

namespace MainAppDll.ViewModels
{
    /// <summary>
    /// How many accounts show each kind of weakness, counted with the summary report's rules.
    /// </summary>
    public class WeaknessesTopViewModel : BaseViewModel
    {
        /// <summary>
        /// All four counts start at 0 and change only when GenerateStatistics or the setters run.
        /// </summary>
        private int accountsUsingWeakPasswordsCount;
        private int accountsReusingPasswordsCount;
        private int accountsWithManyWebPasswordsCount;
        private int accountsStoringWebPasswordsOnMultipleComputersCount;

        public int AccountsUsingWeakPasswordsCount
        {
            get { return accountsUsingWeakPasswordsCount; }
            set
            {
                // Raises PropertyChanged on every set, even when the value is unchanged.
                accountsUsingWeakPasswordsCount = value;
                // The string must match the property name exactly, or bound views miss the change.
                RaisePropertyChanged("AccountsUsingWeakPasswordsCount");
            }
        }

        public int AccountsReusingPasswordsCount
        {
            get { return accountsReusingPasswordsCount; }
            set
            {
                accountsReusingPasswordsCount = value;
                RaisePropertyChanged("AccountsReusingPasswordsCount");
            }
        }

        public int AccountsWithManyWebPasswordsCount
        {
            get { return accountsWithManyWebPasswordsCount; }
            set
            {
                accountsWithManyWebPasswordsCount = value;
                RaisePropertyChanged("AccountsWithManyWebPasswordsCount");
            }
        }

        public int AccountsStoringWebPasswordsOnMultipleComputersCount
        {
            get { return accountsStoringWebPasswordsOnMultipleComputersCount; }
            set
            {
                accountsStoringWebPasswordsOnMultipleComputersCount = value;
                RaisePropertyChanged("AccountsStoringWebPasswordsOnMultipleComputersCount");
            }
        }

        /// <summary>
        /// Replaces all four counts with those from a new SummaryReportModel, raising one change
        /// notification per count.
        /// </summary>
        public void GenerateStatistics(ScanResults scanResults, IEnumerable<ADTreeNode> targetComputers)
        {
            // The summary model applies the counting rules, so these numbers agree with the
            // summary report. Example: the three-account scan in the tests gives 1 for each count.
            SummaryReportModel summaryReportModel = new SummaryReportModel(scanResults);

            AccountsUsingWeakPasswordsCount = summaryReportModel.AccountsUsingWeakPasswords.Count;
            AccountsReusingPasswordsCount = summaryReportModel.AccountsReusingPasswords.Count;
            AccountsWithManyWebPasswordsCount = summaryReportModel.AccountsWithManyWebPasswords.Count;
            AccountsStoringWebPasswordsOnMultipleComputersCount = summaryReportModel.AccountsStoringWebPasswordsOnMultipleComputers.Count;
        }
    }
}
