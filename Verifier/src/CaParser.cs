using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Verifier
{
    /// <summary>
    /// Reads the list of trusted root CAs: each entry is "Name;Valid until: d/MMM/yyyy" followed by
    /// lines starting with ";" for the serial number and the SHA1 and SHA256 fingerprints. A name
    /// may run over two lines, the second ending at its first ";".
    /// </summary>
    public class CaParser
    {
        public static List<DigitalSignatureVerifier.RootCertificate> ParseString(string text)
        {
            List<DigitalSignatureVerifier.RootCertificate> result = new List<DigitalSignatureVerifier.RootCertificate>();
            DigitalSignatureVerifier.RootCertificate current = null;

            using (StringReader reader = new StringReader(text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Trim().Split(';');
                    if (parts[0].Length > 0)
                    {
                        // A new entry starts once the one before has its last fingerprint;
                        // until then the text is the rest of that entry's name.
                        if (current == null || current.Sha256Thumbprint != null)
                        {
                            current = new DigitalSignatureVerifier.RootCertificate { Name = parts[0] };
                            result.Add(current);
                        }
                        else
                        {
                            current.Name += " " + parts[0];
                        }
                    }

                    for (int i = 1; i < parts.Length && current != null; i++)
                    {
                        ParseField(current, parts[i]);
                    }
                }
            }

            return result;
        }

        static void ParseField(DigitalSignatureVerifier.RootCertificate rootCertificate, string field)
        {
            int colon = field.IndexOf(':');
            if (colon < 0)
            {
                return;
            }

            string name = field.Substring(0, colon).Trim();
            string value = field.Substring(colon + 1).Trim();
            switch (name)
            {
                case "Valid until":
                    rootCertificate.ExpirationDate = DateTime.ParseExact(value, "d/MMM/yyyy", CultureInfo.InvariantCulture);
                    break;
                case "SHA1 Fingerprint":
                    rootCertificate.Sha1Thumbprint = value.Replace(":", string.Empty);
                    break;
                case "SHA256 Fingerprint":
                    rootCertificate.Sha256Thumbprint = value.Replace(":", string.Empty);
                    break;
            }
        }
    }
}
