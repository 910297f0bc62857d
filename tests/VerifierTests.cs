using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using BrandingNS;
using Verifier;
using Xunit;

namespace Tests
{
    public class DigitalSignatureVerifierTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own directory, and
        /// Dispose deletes it along with the generated files.
        /// </summary>
        readonly string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public DigitalSignatureVerifierTests()
        {
            Directory.CreateDirectory(directory);
        }

        public void Dispose()
        {
            Directory.Delete(directory, true);
        }

        /// <summary>
        /// Checks a self-signed certificate with the given subject while it is trusted in the
        /// current user's Root store, and gives the result and what the check logged.
        /// </summary>
        (bool IsValid, string Log) CheckTrustedCertificate(string subject)
        {
            string filePath = Path.Combine(directory, "certificate.der");
            // Needs openssl on the PATH. -nodes leaves the key unencrypted so no passphrase prompt
            // stalls the run.
            using (Process openssl = Process.Start(new ProcessStartInfo("openssl",
                $"req -x509 -newkey rsa:2048 -nodes -days 2 -keyout \"{filePath}.key\" -outform DER -out \"{filePath}\" -subj \"{subject}\"")
            { UseShellExecute = false, RedirectStandardError = true }))
            {
                // Draining stderr before WaitForExit keeps openssl from blocking on a full pipe.
                openssl.StandardError.ReadToEnd();
                openssl.WaitForExit();
            }

            X509Certificate2 certificate = new X509Certificate2(filePath);
            X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            try
            {
                // Created just before the check so that only the check's log text is returned.
                LogWatch log = new LogWatch();
                bool isValid = new DigitalSignatureVerifier().IsValid(filePath);
                return (isValid, log.NewText());
            }
            finally
            {
                // Removed in finally so the self-signed root never stays trusted after a failing
                // check.
                store.Remove(certificate);
                store.Close();
            }
        }

        [Fact]
        public void FileWithoutCertificate_IsNotValid()
        {
            string filePath = Path.Combine(directory, "plain.txt");
            File.WriteAllText(filePath, "no certificate");

            Assert.False(new DigitalSignatureVerifier().IsValid(filePath));
        }

        [Fact]
        public void TrustedCertificateNotIssuedToCompany_IsNotValid()
        {
            var result = CheckTrustedCertificate("/serialNumber=1/C=US/ST=Florida/L=Tampa/O=Other Inc./CN=Other Inc.");

            Assert.False(result.IsValid);
            Assert.Contains($"The certificate is not issued for {Branding.CompanyName}.", result.Log);
        }

        [Fact]
        public void CompanyCertificateNotIssuedByTrustedCa_IsNotValid()
        {
            // The certificate is issued to the company and trusted by the user's store, yet it is
            // rejected, because only the verifier's own list of root authorities counts.
            var result = CheckTrustedCertificate($"/serialNumber=1/C=US/ST=Florida/L=Tampa/O={Branding.CompanyName} Inc./CN={Branding.CompanyName} Inc.");

            Assert.False(result.IsValid);
            Assert.Contains("The file is not signed by a trusted root certificate authority.", result.Log);
        }

        [Fact]
        public void CaParser_ReadsEveryEntryOfTrustedCas_NamesOverTwoLinesIncluded()
        {
            // The field is read by reflection, so renaming the private field TRUSTED_CAS breaks
            // this test.
            string trustedCas = (string)typeof(DigitalSignatureVerifier).GetField("TRUSTED_CAS", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

            var rootCertificates = CaParser.ParseString(trustedCas);

            // Each entry has one SHA256 Fingerprint label, so splitting on it gives one more piece
            // than there are entries.
            Assert.Equal(trustedCas.Split(new[] { "SHA256 Fingerprint" }, StringSplitOptions.None).Length - 1, rootCertificates.Count);
            Assert.All(rootCertificates, ca => Assert.Matches("^[0-9A-F]{40}$", ca.Sha1Thumbprint));
            Assert.All(rootCertificates, ca => Assert.Matches("^[0-9A-F]{64}$", ca.Sha256Thumbprint));
            Assert.Equal("DigiCert TLS ECC P384 Root G5", rootCertificates[0].Name);
            Assert.Equal(new DateTime(2046, 1, 14), rootCertificates[0].ExpirationDate);
            Assert.Equal("17F3DE5E9F0F19E98EF61F32266E20C407AE30EE", rootCertificates[0].Sha1Thumbprint);
            Assert.Contains(rootCertificates, ca => ca.Name == "Symantec Class 3 Public Primary Certification Authority - G6" && ca.ExpirationDate == new DateTime(2037, 12, 1));
        }
    }
}
