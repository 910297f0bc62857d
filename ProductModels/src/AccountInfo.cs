using System;
using System.Collections.Generic;

namespace ProductModels
{
    /// <summary>
    /// What a scan found for one account and the passwords its browsers saved.
    /// </summary>
    public class AccountInfo
    {
        public bool WinPasswordMatchesBrowserPassword { get; set; }

        public int TotalNumberOfWeakPasswordsSavedByBrowsers { get; set; }

        public int NumberOfNonUniquePasswordsSavedByBrowsers { get; set; }

        public int TotalNumberOfPasswordsSavedByBrowsers { get; set; }

        /// <summary>
        /// Null when the scan did not list them.
        /// </summary>
        public List<string> ComputersHavingPasswordsSavedByBrowsers { get; set; }

        /// <summary>
        /// When the oldest saved password was saved, and for which site.
        /// </summary>
        public Tuple<DateTime, string> OldestPasswordSavedByBrowser { get; set; }
    }
}
