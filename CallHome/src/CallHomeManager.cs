using System;
using System.Net;
using BrandingNS;
using Common.TextFile;
using Logging.Api;

namespace CallHome
{
    /// <summary>
    /// Talks to the licence service about one licence key: each call makes one HTTP request to
    /// Urls.Wpt_Licenses_Url/&lt;key&gt;. NonAutoupdate_BaseUri in the product override ini replaces the
    /// scheme, host and port of that address. Only a success status from the service counts.
    /// </summary>
    public class CallHomeManager
    {
        readonly string licenseKey;

        public CallHomeManager(string licenseKey)
        {
            this.licenseKey = licenseKey;
        }

        public event EventHandler ValidationStarted;

        public event EventHandler ValidationCompleted;

        /// <summary>
        /// Raised with the WebException of a failed request; for an error status its Response is the
        /// service's HttpWebResponse.
        /// </summary>
        public event EventHandler<Exception> CommunicationError;

        public bool ValidateLicense()
        {
            ValidationStarted?.Invoke(this, EventArgs.Empty);
            bool result = Send("GET");
            ValidationCompleted?.Invoke(this, EventArgs.Empty);
            return result;
        }

        public bool RemoveLicense()
        {
            return Send("DELETE");
        }

        bool Send(string method)
        {
            Uri uri = GetLicenseUri();
            // The key is left out of the log.
            Logger.Debug($">> {method} '{uri.GetLeftPart(UriPartial.Authority)}'");
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = method;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Logger.Debug($"<< status {response.StatusCode}");
                    return true;
                }
            }
            catch (WebException exception)
            {
                Logger.Error($"{method} failed.", exception);
                CommunicationError?.Invoke(this, exception);
                return false;
            }
        }

        Uri GetLicenseUri()
        {
            UriBuilder uriBuilder = new UriBuilder(Urls.Wpt_Licenses_Url + "/" + Uri.EscapeDataString(licenseKey ?? string.Empty));
            string baseUri = new IniFile(IniFilePath.ProductOverrideIni).Read(IniFile_Key.NonAutoupdate_BaseUri);
            if (!string.IsNullOrEmpty(baseUri))
            {
                Uri overridingUri = new Uri(baseUri);
                uriBuilder.Scheme = overridingUri.Scheme;
                uriBuilder.Host = overridingUri.Host;
                uriBuilder.Port = overridingUri.Port;
            }

            return uriBuilder.Uri;
        }

        static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
