/*
 * Decides whether a file carries a signature that chains to a listed certificate authority, is
 * issued to the expected publisher, and matches the file's content. IsValid loads a certificate
 * from the file path and builds an X509 chain with online revocation checking across the whole
 * chain. It then runs four checks in order: a subject-name test, a thumbprint match of any chain
 * element against the embedded CA list, a check that every chain status is NoError, and a native
 * check of the file's signature. Each failed step logs an error and returns false at once, and any
 * exception is logged and also yields false. The CA list is a text constant parsed again on every
 * call, and the only shared state is the static logger.
 */
using System;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using Logging.Api;
using Pinvoke;

namespace Verifier
{
    /// <summary>
    /// Holds no instance state beyond what IsValid creates and disposes within one call, so one
    /// instance can serve repeated calls.
    /// </summary>
    public class DigitalSignatureVerifier
    {
        /// <summary>
        /// One logger for the whole class, keyed by the declaring type found through reflection, so
        /// the class name is not repeated as a literal.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shape of one trusted-authority entry: a display name, an end of validity, and two
        /// fingerprints. The serial number present in the text constant has no property here.
        /// </summary>
        public class RootCertificate
        {
            public string Name { get; set; }
            public DateTime ExpirationDate { get; set; }
            public string Sha1Thumbprint { get; set; }
            public string Sha256Thumbprint { get; set; }
        }

        /// <summary>
        /// Trusted authorities as one verbatim string. Each entry starts with a name and ";Valid
        /// until:", then has lines for ";Serial #:", ";SHA1 Fingerprint:" and ";SHA256
        /// Fingerprint:", with fingerprints written as colon-separated hex pairs. Because the
        /// string is verbatim, every continuation line keeps its line break and leading spaces. A
        /// few entries put part of the name on the line that also holds the serial number. Editing
        /// this text changes which chains pass the trust check in IsValid, so new entries must keep
        /// the same field labels and separators.
        /// </summary>
        private const string TRUSTED_CAS = @"DigiCert TLS ECC P384 Root G5;Valid until: 14/Jan/2046
            ;Serial #: 09:E0:93:65:AC:F7:D9:C8:B9:3E:1C:0B:04:2A:2E:F3
            ;SHA1 Fingerprint: 17:F3:DE:5E:9F:0F:19:E9:8E:F6:1F:32:26:6E:20:C4:07:AE:30:EE
            ;SHA256 Fingerprint: 01:8E:13:F0:77:25:32:CF:80:9B:D1:B1:72:81:86:72:83:FC:48:C6:E1:3B:E9:C6:98:12:85:4A:49:0C:1B:05
            DigiCert TLS RSA4096 Root G5;Valid until: 14/Jan/2046
            ;Serial #: 08:F9:B4:78:A8:FA:7E:DA:6A:33:37:89:DE:7C:CF:8A
            ;SHA1 Fingerprint: A7:88:49:DC:5D:7C:75:8C:8C:DE:39:98:56:B3:AA:D0:B2:A5:71:35
            ;SHA256 Fingerprint: 37:1A:00:DC:05:33:B3:72:1A:7E:EB:40:E8:41:9E:70:79:9D:2B:0A:0F:2C:1D:80:69:31:65:F7:CE:C4:AD:75
            DigiCert CS ECC P384 Root G5;Valid until: 14/Jan/2046
            ;Serial #: 03:69:8F:E7:12:D5:19:F3:CE:D0:FD:B7:B1:64:30:11
            ;SHA1 Fingerprint: 84:35:73:11:2A:3B:31:93:44:E5:E4:EC:AB:C9:F2:6C:7C:D5:4D:07
            ;SHA256 Fingerprint: 26:C5:6A:D2:20:8D:1E:9B:15:2F:66:85:3B:F4:79:7C:BE:B7:55:2C:1F:3F:47:72:51:E8:CB:1A:E7:E7:97:BF
            DigiCert CS RSA4096 Root G5;Valid until: 14/Jan/2046
            ;Serial #: 06:CE:E1:31:BE:6D:55:C8:07:F7:C0:C7:FB:44:E6:20
            ;SHA1 Fingerprint: 5E:EE:D8:6F:A3:7C:67:52:30:64:2F:55:C8:4D:DB:F6:7C:D3:3C:80
            ;SHA256 Fingerprint: 73:53:B6:D6:C2:D6:DA:42:47:77:3F:3F:07:D0:75:DE:CB:51:34:21:2B:EA:D0:92:8E:F1:F4:61:15:26:09:41
            DigiCert Client ECC P384 Root G5;Valid until: 14/Jan/2046
            ;Serial #: 06:4F:A6:A6:28:29:14:1F:0E:9D:83:62:E1:17:5E:3A
            ;SHA1 Fingerprint: B2:18:FE:6D:07:95:2A:22:07:A3:5A:FD:5E:D8:E4:99:10:29:E3:36
            ;SHA256 Fingerprint: CD:85:1C:5C:25:46:7C:00:95:A4:39:27:D0:B2:29:2D:93:29:75:E8:4D:CE:4C:5E:79:45:42:C6:57:4C:3A:A4
            DigiCert Client RSA4096 Root G5;Valid until: 14/Jan/2046
            ;Serial #: 04:C8:FC:03:A8:54:EB:98:A0:9B:02:88:3C:66:A3:C0
            ;SHA1 Fingerprint: B6:0D:92:FC:06:4D:32:AF:1F:EA:30:FC:D8:5F:B0:24:34:63:A4:1C
            ;SHA256 Fingerprint: 3A:F2:14:66:92:0F:A9:1F:A3:1F:43:31:E4:45:C1:6B:E2:33:00:24:BF:D2:C2:39:C0:D8:5A:B5:30:71:47:66
            DigiCert SMIME ECC P384 Root G5;Valid until: 14/Jan/2046
            ;Serial #: 05:3F:6E:A0:06:01:72:7D:ED:3F:C3:A3:B6:A3:D6:EF
            ;SHA1 Fingerprint: 1C:B8:A7:08:C9:0D:20:79:01:A0:B2:36:7F:F0:95:65:E4:53:24:FE
            ;SHA256 Fingerprint: E8:E8:17:65:36:A6:0C:C2:C4:E1:01:87:C3:BE:FC:A2:0E:F2:63:49:70:18:F5:66:D5:BE:A0:F9:4D:0C:11:1B
            DigiCert SMIME RSA4096 Root G5;Valid until: 14/Jan/2046
            ;Serial #: 05:F6:BA:04:23:83:46:CB:7D:5C:E6:B9:5B:BA:1C:55
            ;SHA1 Fingerprint: 5B:C5:AD:E2:9A:A7:54:DA:84:89:53:A5:FE:D7:5B:46:86:D0:57:08
            ;SHA256 Fingerprint: 90:37:0D:3E:FA:88:BF:58:C3:01:05:BA:25:10:4A:35:84:60:A7:FA:52:DF:C2:01:1D:F2:33:A0:F4:17:91:2A
            DigiCert ECC P384 Root G5;Valid until: 14/Jan/2046
            ;Serial #: 0D:F3:D9:37:65:A3:79:C5:95:66:EA:92:E2:24:4F:34
            ;SHA1 Fingerprint: D1:EE:B1:E8:C0:90:20:BA:B8:5D:3D:E2:7F:78:EE:33:A0:6C:AE:DB
            ;SHA256 Fingerprint: C1:46:8C:F2:25:4E:60:04:B2:46:96:AB:A2:09:D1:A3:0B:A6:E2:DF:F6:8A:9A:4E:32:C6:AB:41:4F:90:C8:D9
            DigiCert RSA4096 Root G5;Valid until: 14/Jan/2046
            ;Serial #: 08:BF:A2:6F:9A:3F:33:65:A2:AC:F0:A6:38:C4:01:70
            ;SHA1 Fingerprint: 87:B8:E6:D3:8F:1A:39:CD:97:F0:4A:9E:17:4B:3C:9E:E7:EE:11:15
            ;SHA256 Fingerprint: E4:6A:39:22:04:A8:DC:A3:42:A7:1C:1C:A9:A6:0C:91:85:B9:A9:30:37:01:20:C3:B9:C7:E3:85:6F:0D:8F:3B
            Baltimore CyberTrust Root;Valid until: 12/May/2025
            ;Serial #: 02:00:00:B9
            ;SHA1 Fingerprint: D4:DE:20:D0:5E:66:FC:53:FE:1A:50:88:2C:78:DB:28:52:CA:E4:74
            ;SHA256 Fingerprint: 16:AF:57:A9:F6:76:B0:AB:12:60:95:AA:5E:BA:DE:F2:2A:B3:11:19:D6:44:AC:95:CD:4B:93:DB:F3:F2:6A:EB
            Cybertrust Global Root;Valid until: 15/Dec/2021
            ;Serial #: 04:00:00:00:00:01:0F:85:AA:2D:48
            ;SHA1 Fingerprint: 5F:43:E5:B1:BF:F8:78:8C:AC:1C:C7:CA:4A:9A:C6:22:2B:CC:34:C6
            ;SHA256 Fingerprint: 96:0A:DF:00:63:E9:63:56:75:0C:29:65:DD:0A:08:67:DA:0B:9C:BD:6E:77:71:4A:EA:FB:23:49:AB:39:3D:A3
            DigiCert Assured ID Root CA;Valid until: 10/Nov/2031
            ;Serial #: 0C:E7:E0:E5:17:D8:46:FE:8F:E5:60:FC:1B:F0:30:39
            ;SHA1 Fingerprint: 05:63:B8:63:0D:62:D7:5A:BB:C8:AB:1E:4B:DF:B5:A8:99:B2:4D:43
            ;SHA256 Fingerprint: 3E:90:99:B5:01:5E:8F:48:6C:00:BC:EA:9D:11:1E:E7:21:FA:BA:35:5A:89:BC:F1:DF:69:56:1E:3D:C6:32:5C
            DigiCert Assured ID Root G2;Valid until: 15/Jan/2038
            ;Serial #: 0B:93:1C:3A:D6:39:67:EA:67:23:BF:C3:AF:9A:F4:4B
            ;SHA1 Fingerprint: A1:4B:48:D9:43:EE:0A:0E:40:90:4F:3C:E0:A4:C0:91:93:51:5D:3F
            ;SHA256 Fingerprint: 7D:05:EB:B6:82:33:9F:8C:94:51:EE:09:4E:EB:FE:FA:79:53:A1:14:ED:B2:F4:49:49:45:2F:AB:7D:2F:C1:85
            DigiCert Assured ID Root G3;Valid until: 15/Jan/2038
            ;Serial #: 0B:A1:5A:FA:1D:DF:A0:B5:49:44:AF:CD:24:A0:6C:EC
            ;SHA1 Fingerprint: F5:17:A2:4F:9A:48:C6:C9:F8:A2:00:26:9F:DC:0F:48:2C:AB:30:89
            ;SHA256 Fingerprint: 7E:37:CB:8B:4C:47:09:0C:AB:36:55:1B:A6:F4:5D:B8:40:68:0F:BA:16:6A:95:2D:B1:00:71:7F:43:05:3F:C2
            DigiCert Federated ID Root CA;Valid until: 15/Jan/2033
            ;Serial #: 08:74:D9:58:23:3E:22:57:C5:21:15:C8:BF:22:92:AE
            ;SHA1 Fingerprint: 8E:93:4F:88:A5:A4:55:33:36:E2:9B:5F:B8:66:60:48:EF:AA:82:40
            ;SHA256 Fingerprint: CF:2A:86:C8:28:50:FF:66:30:17:30:35:2E:C1:65:46:D6:11:98:5E:F8:C9:36:65:7C:23:B6:EB:E5:F0:AA:B7
            DigiCert Global Root CA;Valid until: 10/Nov/2031
            ;Serial #: 08:3B:E0:56:90:42:46:B1:A1:75:6A:C9:59:91:C7:4A
            ;SHA1 Fingerprint: A8:98:5D:3A:65:E5:E5:C4:B2:D7:D6:6D:40:C6:DD:2F:B1:9C:54:36
            ;SHA256 Fingerprint: 43:48:A0:E9:44:4C:78:CB:26:5E:05:8D:5E:89:44:B4:D8:4F:96:62:BD:26:DB:25:7F:89:34:A4:43:C7:01:61
            DigiCert Global Root G2;Valid until: 15/Jan/2038
            ;Serial #: 03:3A:F1:E6:A7:11:A9:A0:BB:28:64:B1:1D:09:FA:E5
            ;SHA1 Fingerprint: DF:3C:24:F9:BF:D6:66:76:1B:26:80:73:FE:06:D1:CC:8D:4F:82:A4
            ;SHA256 Fingerprint: CB:3C:CB:B7:60:31:E5:E0:13:8F:8D:D3:9A:23:F9:DE:47:FF:C3:5E:43:C1:14:4C:EA:27:D4:6A:5A:B1:CB:5F
            DigiCert Global Root G3;Valid until: 15/Jan/2038
            ;Serial #: 05:55:56:BC:F2:5E:A4:35:35:C3:A4:0F:D5:AB:45:72
            ;SHA1 Fingerprint: 7E:04:DE:89:6A:3E:66:6D:00:E6:87:D3:3F:FA:D9:3B:E8:3D:34:9E
            ;SHA256 Fingerprint: 31:AD:66:48:F8:10:41:38:C7:38:F3:9E:A4:32:01:33:39:3E:3A:18:CC:02:29:6E:F9:7C:2A:C9:EF:67:31:D0
            DigiCert High Assurance EV Root CA;Valid until: 10/Nov/2031
            ;Serial #: 02:AC:5C:26:6A:0B:40:9B:8F:0B:79:F2:AE:46:25:77
            ;SHA1 Fingerprint: 5F:B7:EE:06:33:E2:59:DB:AD:0C:4C:9A:E6:D3:8F:1A:61:C7:DC:25
            ;SHA256 Fingerprint: 74:31:E5:F4:C3:C1:CE:46:90:77:4F:0B:61:E0:54:40:88:3B:A9:A0:1E:D0:0B:A6:AB:D7:80:6E:D3:B1:18:CF
            DigiCert Private Services Root;Valid until: 15/Jan/2038
            ;Serial #: 02:A8:27:79:88:5F:CF:72:C1:AC:17:0F:23:DD:06:91
            ;SHA1 Fingerprint: 3C:A0:E5:9C:4D:40:AD:CC:C0:B9:C4:8C:C6:33:5F:54:4E:0A:01:16
            ;SHA256 Fingerprint: 20:EE:CA:57:B5:76:A4:32:03:72:07:E1:3F:03:F7:8E:B2:65:51:57:DC:04:EB:B1:BF:02:AF:CF:8D:C2:F7:63
            DigiCert Trusted Root G4;Valid until: 15/Jan/2038
            ;Serial #: 05:9B:1B:57:9E:8E:21:32:E2:39:07:BD:A7:77:75:5C
            ;SHA1 Fingerprint: DD:FB:16:CD:49:31:C9:73:A2:03:7D:3F:C8:3A:4D:7D:77:5D:05:E4
            ;SHA256 Fingerprint: 55:2F:7B:DC:F1:A7:AF:9E:6C:E6:72:01:7F:4F:12:AB:F7:72:40:C7:8E:76:1A:C2:03:D1:D9:D2:0A:C8:99:88
            GTE CyberTrust Global Root;Valid until: 13/Aug/2018
            ;Serial #: 01:A5
            ;SHA1 Fingerprint: 97:81:79:50:D8:1C:96:70:CC:34:D8:09:CF:79:44:31:36:7E:F4:74
            ;SHA256 Fingerprint: A5:31:25:18:8D:21:10:AA:96:4B:02:C7:B7:C6:DA:32:03:17:08:94:E5:FB:71:FF:FB:66:67:D5:E6:81:0A:36
            Verizon Global Root CA;Valid until: 30/Jul/2034
            ;Serial #: 01
            ;SHA1 Fingerprint: 91:21:98:EE:F2:3D:CA:C4:09:39:31:2F:EE:97:DD:56:0B:AE:49:B1
            ;SHA256 Fingerprint: 68:AD:50:90:9B:04:36:3C:60:5E:F1:35:81:A9:39:FF:2C:96:37:2E:3F:12:32:5B:0A:68:61:E1:D5:9F:66:03
            GeoTrust Primary Certification Authority;Valid until: 16/Jul/2036
            ;Serial #: 18:AC:B5:6A:FD:69:B6:15:3A:63:6C:AF:DA:FA:C4:A1
            ;SHA1 Fingerprint: 32:3C:11:8E:1B:F7:B8:B6:52:54:E2:E2:10:0D:D6:02:90:37:F0:96
            ;SHA256 Fingerprint: 37:D5:10:06:C5:12:EA:AB:62:64:21:F1:EC:8C:92:01:3F:C5:F8:2A:E9:8E:E5:33:EB:46:19:B8:DE:B4:D0:6C
            GeoTrust Primary Certification Authority - G2;Valid until: 18/Jan/2038
            ;Serial #: 3C:B2:F4:48:0A:00:E2:FE:EB:24:3B:5E:60:3E:C3:6B
            ;SHA1 Fingerprint: 8D:17:84:D5:37:F3:03:7D:EC:70:FE:57:8B:51:9A:99:E6:10:D7:B0
            ;SHA256 Fingerprint: 5E:DB:7A:C4:3B:82:A0:6A:87:61:E8:D7:BE:49:79:EB:F2:61:1F:7D:D7:9B:F9:1C:1C:6B:56:6A:21:9E:D7:66
            GeoTrust Primary Certification Authority - G3;Valid until: 1/Dec/2037
            ;Serial #: 15:AC:6E:94:19:B2:79:4B:41:F6:27:A9:C3:18:0F:1F
            ;SHA1 Fingerprint: 03:9E:ED:B8:0B:E7:A0:3C:69:53:89:3B:20:D2:D9:32:3A:4C:2A:FD
            ;SHA256 Fingerprint: B4:78:B8:12:25:0D:F8:78:63:5C:2A:A7:EC:7D:15:5E:AA:62:5E:E8:29:16:E2:CD:29:43:61:88:6C:D1:FB:D4
            thawte Primary Root CA;Valid until: 16/Jul/2036
            ;Serial #: 34:4E:D5:57:20:D5:ED:EC:49:F4:2F:CE:37:DB:2B:6D
            ;SHA1 Fingerprint: 91:C6:D6:EE:3E:8A:C8:63:84:E5:48:C2:99:29:5C:75:6C:81:7B:81
            ;SHA256 Fingerprint: 8D:72:2F:81:A9:C1:13:C0:79:1D:F1:36:A2:96:6D:B2:6C:95:0A:97:1D:B4:6B:41:99:F4:EA:54:B7:8B:FB:9F
            thawte Primary Root CA - G2;Valid until: 18/Jan/2038
            ;Serial #: 35:FC:26:5C:D9:84:4F:C9:3D:26:3D:57:9B:AE:D7:56
            ;SHA1 Fingerprint: AA:DB:BC:22:23:8F:C4:01:A1:27:BB:38:DD:F4:1D:DB:08:9E:F0:12
            ;SHA256 Fingerprint: A4:31:0D:50:AF:18:A6:44:71:90:37:2A:86:AF:AF:8B:95:1F:FB:43:1D:83:7F:1E:56:88:B4:59:71:ED:15:57
            thawte Primary Root CA - G3;Valid until: 1/Dec/2037
            ;Serial #: 60:01:97:B7:46:A7:EA:B4:B4:9A:D6:4B:2F:F7:90:FB
            ;SHA1 Fingerprint: F1:8B:53:8D:1B:E9:03:B6:A6:F0:56:43:5B:17:15:89:CA:F3:6B:F2
            ;SHA256 Fingerprint: 4B:03:F4:58:07:AD:70:F2:1B:FC:2C:AE:71:C9:FD:E4:60:4C:06:4C:F5:FF:B6:86:BA:E5:DB:AA:D7:FD:D3:4C
            Symantec Class 3;Valid until: 1/Dec/2037
            ;Serial #: 4C:79:B5:9A:28:9C:76:31:64:F5:89:44:D0:91:02:DE
            ;SHA1 Fingerprint: 58:D5:2D:B9:33:01:A4:FD:29:1A:8C:96:45:A0:8F:EE:7F:52:92:82
            ;SHA256 Fingerprint: 53:DF:DF:A4:E2:97:FC:FE:07:59:4E:8C:62:D5:B8:AB:06:B3:2C:75:49:F3:8A:16:30:94:FD:64:29:D5:DA:43
            Symantec Class 3;Valid until: 1/Dec/2037
            Public Primary Certification Authority - G6;Serial #: 65:63:71:85:D3:6F:45:C6:8F:7F:31:F9:09:87:92:82
            ;SHA1 Fingerprint: 26:A1:6C:23:5A:24:72:22:9B:23:62:80:25:BC:80:97:C8:85:24:A1
            ;SHA256 Fingerprint: B3:23:96:74:64:53:44:2F:35:3E:61:62:92:BB:20:BB:AA:5D:23:B5:46:45:0F:DB:9C:54:B8:38:61:67:D5:29
            VeriSign Class 3;Valid until: 16/Jul/2036
            Public Primary Certification Authority - G3;Serial #: 00:9B:7E:06:49:A3:3E:62:B9:D5:EE:90:48:71:29:EF:57
            ;SHA1 Fingerprint: 13:2D:0D:45:53:4B:69:97:CD:B2:D5:C3:39:E2:55:76:60:9B:5C:C6
            ;SHA256 Fingerprint: EB:04:CF:5E:B1:F3:9A:FA:76:2F:2B:B1:20:F2:96:CB:A5:20:C1:B9:7D:B1:58:95:65:B8:1C:B9:A1:7B:72:44
            VeriSign Class 3;Valid until: 18/Jan/2038
            ;Serial #: 2F:80:FE:23:8C:0E:22:0F:48:67:12:28:91:87:AC:B3
            ;SHA1 Fingerprint: 22:D5:D8:DF:8F:02:31:D1:8D:F7:9D:B7:CF:8A:2D:64:C9:3F:6C:3A
            ;SHA256 Fingerprint: 69:DD:D7:EA:90:BB:57:C9:3E:13:5D:C8:5E:A6:FC:D5:48:0B:60:32:39:BD:C4:54:FC:75:8B:2A:26:CF:7F:79
            VeriSign Class 3;Valid until: 16/Jul/2036
            Public Primary Certification Authority - G5;Serial #: 18:DA:D1:9E:26:7D:E8:BB:4A:21:58:CD:CC:6B:3B:4A
            ;SHA1 Fingerprint: 4E:B6:D5:78:49:9B:1C:CF:5F:58:1E:AD:56:BE:3D:9B:67:44:A5:E5
            ;SHA256 Fingerprint: 9A:CF:AB:7E:43:C8:D8:80:D0:6B:26:2A:94:DE:EE:E4:B4:65:99:89:C3:D0:CA:F1:9B:AF:64:05:E4:1A:B7:DF
            Symantec Document Signing RSA Root CA;Valid until: 14/Jan/2035
            ;Serial #: 44:7B:8D:1B:D8:2B:4F:F3:2E:D9:50:43:7F:35:FA:0D
            ;SHA1 Fingerprint: 93:AA:73:61:FD:03:84:D5:BB:1C:EA:40:4B:2C:12:D2:58:D7:FB:7C
            ;SHA256 Fingerprint: F3:5A:B5:AB:83:3B:64:FF:B7:DD:49:D0:0A:C3:56:57:73:0F:66:9F:96:35:D5:AB:2F:C0:A1:7D:86:43:3D:B1
            VeriSign Universal Root Certification Authority;Valid until: 1/Dec/2037
            ;Serial #: 40:1A:C4:64:21:B3:13:21:03:0E:BB:E4:12:1A:C5:1D
            ;SHA1 Fingerprint: 36:79:CA:35:66:87:72:30:4D:30:A5:FB:87:3B:0F:A7:7B:B7:0D:54
            ;SHA256 Fingerprint: 23:99:56:11:27:A5:71:25:DE:8C:EF:EA:61:0D:DF:2F:A0:78:B5:C8:06:7F:4E:82:82:90:BF:B8:60:E8:4B:3C
            DigiCert Verified Mark Root CA;Valid until: 23/Sep/2049
            ;Serial #: 06:C1:67:CF:EB:F4:8D:35:D6:24:10:18:5E:11:C5:EB
            ;SHA1 Fingerprint: 74:E1:6E:32:AF:75:C6:CF:51:0A:26:FF:1F:C1:15:80:68:EA:92:3E
            ;SHA256 Fingerprint: 50:43:86:C9:EE:89:32:FE:CC:95:FA:DE:42:7F:69:C3:E2:53:4B:73:10:48:9E:30:0F:EE:44:8E:33:C4:6B:42";

        /// <summary>
        /// Returns true only when every check passes in sequence. The chain must be built before
        /// the trust check, because ChainElements and ChainStatus are only filled by Build. The
        /// native content check runs last, so a file that fails any certificate test never reaches
        /// it.
        /// </summary>
        public bool IsValid(string filePath)
        {
            // Starts false, and every early return hands back this unchanged value. Only the
            // assignment after the final check can make the result true.
            var isValid = false;

            try
            {
                // A path that can't be read as a certificate throws here. The catch below then
                // logs the exception and the method returns false. The using declaration disposes
                // the certificate when the try block ends.
                using var cert = new X509Certificate2(filePath);

                using var chain = new X509Chain();
                // Online mode fetches revocation data over the network, so this call can be slow
                // or fail when the machine is offline. Such a failure surfaces either as a false
                // Build or as a chain status error.
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                // Revocation is checked for the leaf, the intermediates and the root, not only the
                // end certificate.
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                // NoFlag suppresses no chain errors, so an expired, untrusted or revoked link
                // makes Build return false.
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                // The hours, minutes, seconds constructor gives one minute as the limit for each
                // network retrieval during Build.
                chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);

                // Build validates against the machine's trust stores. This check alone doesn't
                // limit which root is acceptable; the embedded list narrows that below.
                if (!chain.Build(cert)) 
                {
                    Logger.Error("The digital signature cannot be verified.");
                    return isValid;
                }

                // Lowercasing the subject and each literal with the invariant culture makes the
                // match case-insensitive. "cn=..." and "CN=..." are therefore treated the same.
                var subject = cert.Subject.ToLowerInvariant();
                // Requires one of three CN prefixes, each ending in a comma so that a longer name
                // sharing the same start is refused. It also requires the state-and-country
                // fragment with a comma on both sides. A subject whose last component is "C=US"
                // with nothing after it fails, because the fragment needs a following comma.
                if (!(subject.StartsWith("CN=QuadaVia Inc.,".ToLowerInvariant()) ||
                          subject.StartsWith("CN=QuadaVia,".ToLowerInvariant()) ||
                          subject.StartsWith("CN=QuadaVia Inc,".ToLowerInvariant())) ||
                    !subject.Contains(", S=Florida, C=US,".ToLowerInvariant()))
                {
                    Logger.Error("The certificate is not issued for QuadaVia.");
                    return isValid;
                }


                // Set only inside the loop. Stays false when the chain has no element matching any
                // parsed entry.
                var isSignedByTrustedCa = false;
                // Parsed on every call, so edits to the constant take effect without any cached
                // copy.
                var trustedCas = CaParser.ParseString(TRUSTED_CAS);
                // Walks the leaf, the intermediates and the root in the order Build produced them.
                // A match at any position is enough, not only at the root.
                foreach (var element in chain.ChainElements)
                {
                    // Compares the element's Thumbprint against both fingerprint fields of each
                    // entry, ignoring case. For example, a thumbprint given in lowercase hex still
                    // matches an uppercase stored value.
                    if (trustedCas.Any(ca => ca.Sha1Thumbprint.Equals(element.Certificate.Thumbprint, StringComparison.OrdinalIgnoreCase) || ca.Sha256Thumbprint.Equals(element.Certificate.Thumbprint, StringComparison.OrdinalIgnoreCase)))
                    {
                        isSignedByTrustedCa = true;
                        // The first matching element ends the search. Later elements are not
                        // inspected.
                        break;
                    }
                }
                // A chain the platform accepts but that reaches no listed authority is rejected
                // here, after the subject test.
                if (!isSignedByTrustedCa)
                {
                    Logger.Error("The file is not signed by a trusted root certificate authority.");
                    return isValid;
                }

                // Any status other than NoError rejects the file. Only the first such status is
                // logged, because the method returns at once.
                foreach (var status in chain.ChainStatus)
                {
                    if (status.Status != X509ChainStatusFlags.NoError)
                    {
                        Logger.Error($"Certificate chain error: {status.StatusInformation}.");
                        return isValid;
                    }
                }

                // The certificate alone does not vouch for the file: the signature must match the
                // file's content, so a file changed after it was signed is refused. Revocation was
                // checked with the chain above.
                int trustResult = WintrustDll.VerifyFileSignature(filePath);
                // The native verification reports success as zero, and any other value counts as a
                // mismatch or failure.
                if (trustResult != 0)
                {
                    // X8 prints the result as eight uppercase hex digits. A result of 1 is logged
                    // as 0x00000001, and a negative int appears in its two's-complement form.
                    Logger.Error($"The digital signature does not match the file: WinVerifyTrust result 0x{trustResult:X8}.");
                    return isValid;
                }

                // Reached only after the chain, subject, trust list, chain status and content
                // checks have all passed.
                isValid = true;
            }
            catch (Exception exception)
            {
                // Logs any failure inside the try, from loading, chain building, parsing or the
                // native call, and leaves the result false instead of propagating the exception.
                Logger.Error(exception);
            }

            // Logged on both the success and the exception paths, but not after the early returns
            // inside the try. A true result reads "The file is digitally signed...", and a false
            // one inserts "not " before "digitally".
            Logger.Debug($"<< result {isValid}. The file is {(isValid ? string.Empty : "not ")}digitally signed with a valid and trusted digital signature certificate.");

            // Returns false unless the final assignment in the try was reached.
            return isValid;
        }
    }
}
