using Common.ActiveDirectory;
using Common.String;
using Logging.Api;
using Logging.Misc;
using System;
using System.Reflection;

namespace InstallerHelper.OP
{
    /// <summary>
    ///     Domain names are in forms e.g.:
    ///         "Test-Win81-NetBIOS"
    ///         "Test-Win81.somewhat.net"
    /// </summary>
    public class ADDomainDetection
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool IsThisComputerJoinedToADDomain()
        {
            bool returnValue = false;

            string nameOfDomainToWhichThisComputerIsJoined =
                new ComputerDomainNameGetter().GetComputerDomainName();
            // An empty or null domain name is read as not joined; no lookup failure is
            // distinguished from a workgroup computer.
            returnValue = (false == string.IsNullOrEmpty(nameOfDomainToWhichThisComputerIsJoined));

            Logger.Debug(
                $"<< result {returnValue} domainName '{nameOfDomainToWhichThisComputerIsJoined}'");

            return returnValue;
        }

        /// <summary>
        ///     Check whether current user in context is from the same AD domain to which this computer is joined.
        /// </summary>
        /// <returns></returns>
        public bool IsCurrentUserMemberOfADDomainToWhichThisComputerIsJoined()
        {
            bool returnValue = false;
            try
            {
                // The "bpforcenoaddomaindetection" debug flag short-circuits the check to true, so
                // every caller treats the user as a domain member.
                if (ShouldNotPerformADDomainDetection())
                {
                    returnValue = true;
                }
                else
                {
                    // An empty user domain is logged and thrown, but the catch below swallows it
                    // and the method returns false.
                    string nameOfDomainOfCurrentUser = Environment.UserDomainName;
                    if (string.IsNullOrEmpty(nameOfDomainOfCurrentUser))
                    {
                        string s = "nameOfDomainOfCurrentUser is empty. This never happens.";
                        Logger.Error(s);
                        throw new Exception(s);
                    }

                    // Three sources are tried in turn because any one may hold the NetBIOS or DNS
                    // form; the first match wins. If USERDOMAIN or USERDNSDOMAIN is unset, the
                    // helper throws on null, which lands in this catch and yields false even if a
                    // later source would have matched.
                    returnValue =
                        IsADDomainTheADDomainToWhichThisComputerIsJoined(nameOfDomainOfCurrentUser)
                        ||
                        IsADDomainTheADDomainToWhichThisComputerIsJoined(
                            Environment.GetEnvironmentVariable("USERDOMAIN")
                        )
                        ||
                        IsADDomainTheADDomainToWhichThisComputerIsJoined(
                            Environment.GetEnvironmentVariable("USERDNSDOMAIN")
                        );
                }
            }
            catch (Exception e)
            {
                // Every failure ends as false, so an error is indistinguishable from "not a
                // member".
                Logger.Error(e);
            }

            Logger.Debug($"<< result {returnValue}");

            return returnValue;
        }

        /// <summary>
        ///     Check whether current thread runs as user from the given AD domain and whether that domain is the
        ///     AD domain to which this computer is joined.
        /// </summary>
        /// <param name="domainName_PartOfDomainBackslashUser"></param>
        /// <returns>true - the AD domain specified is the AD domain to which this computer is joined.</returns>
        public bool IsADDomainTheADDomainToWhichThisComputerIsJoined_CurrentThreadRunsAsUserFromTheADDomainToWhichThisComputerIsJoined(
            string domainName_PartOfDomainBackslashUser
        )
        {
            bool returnValue = false;
            try
            {
                // Same bypass as above: the flag makes any given domain count as matching.
                if (ShouldNotPerformADDomainDetection())
                {
                    returnValue = true;
                }
                else
                {
                    string nameOfDomainOfCurrentUser = Environment.UserDomainName;
                    if (string.IsNullOrEmpty(nameOfDomainOfCurrentUser))
                    {
                        string s = "nameOfDomainOfCurrentUser is empty. This never happens.";
                        Logger.Error(s);
                        throw new Exception(s);
                    }

                    // Unlike the other check, a null environment variable reaches Equals as its
                    // argument and simply compares unequal; the null reaches the split helper,
                    // whose behaviour decides whether this throws.
                    returnValue =
                        IsSameDomain_NetbiosAndDnsName(domainName_PartOfDomainBackslashUser,
                            nameOfDomainOfCurrentUser)
                        ||
                        IsSameDomain_NetbiosAndDnsName(domainName_PartOfDomainBackslashUser,
                            Environment.GetEnvironmentVariable("USERDOMAIN"))
                        ||
                        IsSameDomain_NetbiosAndDnsName(domainName_PartOfDomainBackslashUser,
                            Environment.GetEnvironmentVariable("USERDNSDOMAIN"));
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            Logger.Debug($"<< result {returnValue}");

            return returnValue;
        }

        /// <summary>
        ///     Checks whether given AD domain name is the AD domain to which this computer is joined.
        ///     Method doesn't check whether current thread runs on the current user in context.
        /// </summary>
        /// <param name="domainName_PartOfDomainBackslashUser"></param>
        /// <returns></returns>
        private bool IsADDomainTheADDomainToWhichThisComputerIsJoined(
            string domainName_PartOfDomainBackslashUser
        )
        {
            bool returnValue = false;

            // Throws rather than returning false; callers rely on their own catch to turn this
            // into false.
            if (string.IsNullOrEmpty(domainName_PartOfDomainBackslashUser))
            {
                throw new ArgumentNullException(nameof(domainName_PartOfDomainBackslashUser));
            }

            try
            {
                // The computer's domain is queried on every call, so the three-way check above
                // performs up to three lookups.
                string nameOfDomainToWhichThisComputerIsJoined =
                    new ComputerDomainNameGetter().GetComputerDomainName();

                Logger.Debug(
                    $"Given AD domain name '{domainName_PartOfDomainBackslashUser}' nameOfDomainToWhichThisComputerIsJoined '{nameOfDomainToWhichThisComputerIsJoined}' Environment.MachineName '{Environment.MachineName}'.");

                // When user is not in context - local user.

                if (domainName_PartOfDomainBackslashUser.Equals(Environment.MachineName,
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    Logger.Debug("Local user.");
                }
                else if (IsSameDomain_NetbiosAndDnsName(nameOfDomainToWhichThisComputerIsJoined,
                    domainName_PartOfDomainBackslashUser)
                )
                {
                    returnValue = true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            Logger.Debug($"<< result {returnValue}");

            return returnValue;
        }

        /// <summary>
        ///     Assumption is that for a domain are both NetBIOS name and DNS name unique, i.e. there are no two domains which
        ///     have either the same NetBIOS name or the same DNS name.
        /// </summary>
        /// <param name="oneNameOfDomain"></param>
        /// <param name="anotherNameOfDomain"></param>
        /// <returns></returns>
        private bool IsSameDomain_NetbiosAndDnsName(
            string oneNameOfDomain, string anotherNameOfDomain
        )
        {
            bool returnValue = false;

            // If both names are the same, return true.
            if (oneNameOfDomain.Equals(anotherNameOfDomain,
                StringComparison.InvariantCultureIgnoreCase))
            {
                returnValue = true;
            }
            else
            {
                // If names are not the same, check their DNS and NetBIOS names. DNS and NetBIOS names are unique.

                string oneNameOfDomainNetbiosName = new ExtractorFromString()
                    .SplitFirst_RestBeginsWithSeparator(oneNameOfDomain, ".", true).Item1;

                string otherNameOfDomainNetbiosName = new ExtractorFromString()
                    .SplitFirst_RestBeginsWithSeparator(anotherNameOfDomain, ".", true).Item1;

                if (oneNameOfDomainNetbiosName.Equals(otherNameOfDomainNetbiosName,
                    StringComparison.InvariantCultureIgnoreCase)
                )
                {
                    returnValue = true;
                }
            }

            Logger.Debug(
                $"<< domain names '{oneNameOfDomain}' and '{anotherNameOfDomain}' result {returnValue}");

            return returnValue;
        }

        private bool ShouldNotPerformADDomainDetection()
        {
            // Read through ProductDebug, so this is a debug switch rather than a configuration
            // setting.
            return
                new ProductDebug().GetBool("bpforcenoaddomaindetection");
        }
    }
}
