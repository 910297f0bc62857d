using System;
using System.IO;
using BrandingNS;
using InstallerHelper.OP;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests change USERDOMAIN, USERDNSDOMAIN and the product debug file. xUnit calls Dispose after
    /// every test, which restores them.
    /// </summary>
    public class ADDomainTests : IDisposable
    {
        static readonly string ProductdebugXml = DataFolder.DirectoryPath + ProductFileName.ProductdebugXml;

        /// <summary>
        /// Read when the instance is built, before any test changes them. A null here removes the
        /// variable again in Dispose.
        /// </summary>
        readonly string userDomain = Environment.GetEnvironmentVariable("USERDOMAIN");
        readonly string userDnsDomain = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
        readonly ADDomainDetection detection = new ADDomainDetection();

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("USERDOMAIN", userDomain);
            Environment.SetEnvironmentVariable("USERDNSDOMAIN", userDnsDomain);
            File.Delete(ProductdebugXml);
            // Removes the data folder only when nothing else is left in it.
            DataFolder.DeleteIfEmpty();
        }

        [Fact]
        public void ThisComputer_IsNotJoined_SoNoUserIsMemberOfItsDomain()
        {
            Environment.SetEnvironmentVariable("USERDOMAIN", "CORP");
            Environment.SetEnvironmentVariable("USERDNSDOMAIN", "corp.example.com");

            // Setting the domain variables alone does not make this computer count as joined.
            Assert.False(detection.IsThisComputerJoinedToADDomain());
            Assert.False(detection.IsCurrentUserMemberOfADDomainToWhichThisComputerIsJoined());
        }

        [Fact]
        public void GivenDomain_IsComparedWithUserDomainInNetbiosOrDnsForm()
        {
            Environment.SetEnvironmentVariable("USERDOMAIN", "CORP");
            Environment.SetEnvironmentVariable("USERDNSDOMAIN", "corp.example.com");

            // A name matches if it equals USERDNSDOMAIN or its first label equals USERDOMAIN,
            // ignoring case. For example, 'CORP.other.net' matches through 'CORP'.
            Assert.True(detection.IsADDomainTheADDomainToWhichThisComputerIsJoined_CurrentThreadRunsAsUserFromTheADDomainToWhichThisComputerIsJoined("corp"));
            Assert.True(detection.IsADDomainTheADDomainToWhichThisComputerIsJoined_CurrentThreadRunsAsUserFromTheADDomainToWhichThisComputerIsJoined("CORP.other.net"));
            Assert.True(detection.IsADDomainTheADDomainToWhichThisComputerIsJoined_CurrentThreadRunsAsUserFromTheADDomainToWhichThisComputerIsJoined("corp.example.com"));
            Assert.False(detection.IsADDomainTheADDomainToWhichThisComputerIsJoined_CurrentThreadRunsAsUserFromTheADDomainToWhichThisComputerIsJoined("OTHER"));

            // Without USERDOMAIN the comparison fails, which counts as no match.
            Environment.SetEnvironmentVariable("USERDOMAIN", null);
            Assert.False(detection.IsADDomainTheADDomainToWhichThisComputerIsJoined_CurrentThreadRunsAsUserFromTheADDomainToWhichThisComputerIsJoined("corp.example.com"));
        }

        [Fact]
        public void ProductdebugSwitch_AnswersTrue_OnlyWhenOn()
        {
            // The debug file lives in the data folder, which may not exist yet.
            Directory.CreateDirectory(DataFolder.DirectoryPath);
            File.WriteAllText(ProductdebugXml, "<productdebug><bpforcenoaddomaindetection>false</bpforcenoaddomaindetection></productdebug>");
            // With the switch false, detection runs normally and 'OTHER' does not match.
            Assert.False(detection.IsADDomainTheADDomainToWhichThisComputerIsJoined_CurrentThreadRunsAsUserFromTheADDomainToWhichThisComputerIsJoined("OTHER"));

            File.WriteAllText(ProductdebugXml, "<productdebug><bpforcenoaddomaindetection>true</bpforcenoaddomaindetection></productdebug>");
            // With the switch true, both checks answer true whatever the domain.
            Assert.True(detection.IsCurrentUserMemberOfADDomainToWhichThisComputerIsJoined());
            Assert.True(detection.IsADDomainTheADDomainToWhichThisComputerIsJoined_CurrentThreadRunsAsUserFromTheADDomainToWhichThisComputerIsJoined("OTHER"));
        }

        [Fact]
        public void ReplicationRights_WithoutDomainController_ComeBackAsErrorMessage()
        {
            // No domain controller is reachable, so the result carries an error message instead of
            // throwing.
            var result = new ActiveDirectoryDomainUserWithReplicationRights().DoesUserHaveFullReplicationRights("CORP\\jdoe");

            Assert.False(result.Bool);
            Assert.NotEmpty(result.ErrorMessage);
        }
    }
}
