/*
 * Checks whether a domain account holds both directory-replication extended rights on the
 * computer's domain root object. The public method strips the domain part and calls a wrapper that
 * turns exceptions into a BoolAndErrorMessage. The worker then resolves the account over LDAP,
 * collects its own SID and its nested group SIDs, and reads the DACL of the domain object.
 * DoesPrincipalHaveExtendedRight then runs once per right, and a deny entry for any collected SID
 * overrides any allow entry.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using Common.String;
using DotNetExt.Exception;
using Logging.Api;
using Logging.OP;
using Logging.Shared;

namespace InstallerHelper.OP
{
    internal class ActiveDirectoryDomainUserWithReplicationRights
    {
        #region private - constants - logging

        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion


        #region public - methods

        public BoolAndErrorMessage DoesUserHaveFullReplicationRights(String userNameWithDomain)
        {
            BoolAndErrorMessage result = new BoolAndErrorMessage();

            try
            {
                // The second part of the tuple is taken as the account name for the LDAP lookup.
                Tuple<String, String> tuple = new ExtractorFromString().SplitFirst_RestStartsAfterSeparator(userNameWithDomain, "\\");
                String userName = tuple.Item2;

                result = DoesUserHaveFullReplicationRights_NoThrow(userName);
            }
            catch (Exception exception)
            {
                // Only failures in splitting reach here, because the inner call catches its own;
                // the freshly constructed result is returned unchanged.
                Logger.Error(exception);
            }

            return result;
        }

        #endregion


        #region private - methods

        private BoolAndErrorMessage DoesUserHaveFullReplicationRights_NoThrow(String samAccountName)
        {
            BoolAndErrorMessage result = new BoolAndErrorMessage();

            try
            {
                result.Bool = DoesUserHaveFullReplicationRights_Throw(samAccountName);
            }
            catch (Exception exception)
            {
                // Bool keeps its initial value, and the joined inner-exception messages are passed
                // back to the caller as the error text.
                result.ErrorMessage = new Exception_InnerExceptionsMessageGetter().GetInnerExceptionsMessagesAsString(exception, true);

                Logger.Error("[AcknowledgedException] The method converts exceptions to bool.", exception);
            }

            // Logged on both the success path and the failure path.
            Logger.Debug($"<< samAccountName '{samAccountName}' result {result.ToStringForLogging()}");

            return result;
        }

        private Boolean DoesUserHaveFullReplicationRights_Throw(String samAccountName_UserNameWithoutDomain)
        {
            String computerAdDomain = new Common.ActiveDirectory.ComputerDomainNameGetter().GetComputerDomainName();

            // Only the groups the user is a member of are read, using the attribute tokenGroupsNoGCAcceptable,
            // instead of comparing against all groups of the domain.
            // Replicating directory changes needs two extended rights; both are checked.
            Logger.Debug($">> AD domain '{computerAdDomain}' user name '{samAccountName_UserNameWithoutDomain}'");

            // Constants
            Guid DS_Replication_Get_Changes_All = new Guid("1131f6ad-9c07-11d1-f79f-00c04fc2dcd2"); // DS-Replication-Get-Changes-All
            Guid DS_Replication_Get_Changes = new Guid("1131f6aa-9c07-11d1-f79f-00c04fc2dcd2"); // DS-Replication-Get-Changes

            using DirectoryEntry root = new DirectoryEntry("LDAP://" + computerAdDomain);
            using DirectorySearcher dirSearch = new DirectorySearcher(
                root,
                "(&(objectCategory=user)(samAccountName=" + EscapeLdapFilterValue(samAccountName_UserNameWithoutDomain) + "))",
                new[] { "distinguishedName", "objectSid" }
            );
            // The search filter is built from the escaped name, so characters such as '*' or ')'
            // in the name cannot widen or break the filter.
            SearchResult userResult = dirSearch.FindOne();
            if (userResult == null)
            {
                throw new KeyNotFoundException($"Cannot find directory entry for user '{samAccountName_UserNameWithoutDomain}'.");
            }

            Logger.Debug("Reading properties for user.");

            // Get the SIDs for the given user
            List<String> userGroups = new List<String>();

            if (userResult.Properties["distinguishedName"] == null ||
                userResult.Properties["distinguishedName"].Count == 0)
            {
                throw new InvalidDataException($"Cannot read the DN attribute for user '{samAccountName_UserNameWithoutDomain}'.");
            }

            // The DN is needed to bind to the user object itself for the second, base-scoped
            // query.
            string userDn = userResult.Properties["distinguishedName"][0] as string;

            if (userResult.Properties["objectSid"] == null ||
                userResult.Properties["objectSid"].Count == 0)
            {
                throw new InvalidDataException($"Cannot read the SID attribute for user '{samAccountName_UserNameWithoutDomain}'.");
            }

            // The user's own SID goes first in the list, so rights granted directly to the account
            // are matched as well as those granted through groups.
            SecurityIdentifier userSecurityIdentifier = new SecurityIdentifier(userResult.Properties["objectSid"][0] as Byte[], 0);
            userGroups.Add(userSecurityIdentifier.ToString());

            Logger.Debug("Reading extra properties for user.");

            // Get all groups the given user is (indirect) member of
            using DirectoryEntry userEntry = new DirectoryEntry("LDAP://" + userDn);
            using DirectorySearcher groupSearch = new DirectorySearcher(userEntry, "(objectClass=*)", new[] { "tokenGroupsNoGCAcceptable" }, SearchScope.Base);
            // A base-scope search on the user's own entry is used because
            // tokenGroupsNoGCAcceptable is a constructed attribute that Active Directory only
            // returns for base searches. It lists transitive group SIDs.
            userResult = groupSearch.FindOne();
            if (userResult == null)
            {
                throw new KeyNotFoundException($"Cannot find entry related to groups for user '{samAccountName_UserNameWithoutDomain}'.");
            }

            Logger.Debug("Processing properties for user.");

            ResultPropertyValueCollection attributes = userResult.Properties["tokenGroupsNoGCAcceptable"];
            if (attributes == null ||
                attributes.Count == 0)
            {
                throw new InvalidDataException($"Cannot read the group related attribute for user '{samAccountName_UserNameWithoutDomain}'.");
            }

            // Each value is binary SID data, converted to the same string form as the user SID so
            // that later matches are plain string comparisons.
            userGroups.AddRange(attributes.OfType<Object>().Select(g => new SecurityIdentifier(g as Byte[], 0).ToString()));

            using DirectoryEntry domainEntry = new DirectoryEntry("LDAP://" + computerAdDomain)
            {
                Options =
                {
                    SecurityMasks = SecurityMasks.Dacl
                }
            };
            // Refresh the ObjectSecurity property
            domainEntry.RefreshCache();
            // The domain entry was opened with SecurityMasks.Dacl, so only the DACL is requested.
            // RefreshCache loads it before ObjectSecurity is read.
            ActiveDirectorySecurity domainSecurityObject = domainEntry.ObjectSecurity;
            if (domainSecurityObject == null)
            {
                throw new InvalidDataException($"Cannot find directory security object for '{computerAdDomain}'.");
            }

            Logger.Debug("Deriving result.");

            // Returns early, so the second right is only checked when the first is held.
            if (DoesPrincipalHaveExtendedRight(domainSecurityObject, userGroups, DS_Replication_Get_Changes) == false)
            {
                return false;
            }

            // True only when both extended rights are held and neither is denied.
            return DoesPrincipalHaveExtendedRight(domainSecurityObject, userGroups, DS_Replication_Get_Changes_All);
        }

        /// <summary>
        /// Searches for a Deny or Allow Access Control Entry for a given access right in an Access Control List
        /// </summary>
        private Boolean DoesPrincipalHaveExtendedRight(ActiveDirectorySecurity domainSecurityObject, List<String> userSidAndGroups, Guid extendedRightGuid)
        {
            // Get the Deny and Allow ACEs for the given Extended Right
            List<ActiveDirectoryAccessRule> rules = domainSecurityObject.GetAccessRules(true, true, typeof(NTAccount))
                .OfType<ActiveDirectoryAccessRule>()
                .Where(a => a.ObjectType == extendedRightGuid)
                .ToList();

            // Convert all identityReferences to SID strings
            IEnumerable<String> denyIdentityReferences = rules
                .Where(a => a.AccessControlType == AccessControlType.Deny)
                .Select(a => a.IdentityReference.Translate(typeof(SecurityIdentifier)).ToString());

            // Convert all identityReferences to SID strings
            IEnumerable<String> allowIdentityReferences = rules
                .Where(a => a.AccessControlType == AccessControlType.Allow)
                .Select(a => a.IdentityReference.Translate(typeof(SecurityIdentifier)).ToString());

            // Check that none of the Identity References denies the right
            if (denyIdentityReferences.Any(r => userSidAndGroups.Contains(r)))
            {
                // Deny is checked first and wins regardless of where the entry sits in the list.
                // Both queries are lazy, so Translate runs here, and a failure to map an account
                // throws to the wrapper's catch.
                return false;
            }
            // Check that at least one of the Identity Reference grants the right
            return allowIdentityReferences.Any(r => userSidAndGroups.Contains(r));
        }

        /// <summary>
        /// Escapes a value for an LDAP search filter by replacing special characters with a
        /// backslash and two hex digits. For example "a*b(c)" becomes "a\2ab\28c\29". A null value
        /// yields an empty string.
        /// </summary>
        private String EscapeLdapFilterValue(String value)
        {
            if (value == null)
            {
                return String.Empty;
            }

            StringBuilder builder = new StringBuilder();

            // One pass over the input, so the backslashes added by escaping are never escaped
            // again.
            foreach (Char character in value)
            {
                switch (character)
                {
                    case '\\':
                        builder.Append("\\5c");
                        break;
                    case '*':
                        builder.Append("\\2a");
                        break;
                    case '(':
                        builder.Append("\\28");
                        break;
                    case ')':
                        builder.Append("\\29");
                        break;
                    case '\0':
                        builder.Append("\\00");
                        break;
                    default:
                        builder.Append(character);
                        break;
                }
            }

            return builder.ToString();
        }

        #endregion
    }
}
