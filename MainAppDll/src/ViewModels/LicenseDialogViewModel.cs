/*
 * Drives a license-key dialog. The user enters a key into License, and the OK command first checks
 * that the key is not blank. It then validates the key through a CallHomeManager on a background
 * task while IsEnabled is false. A communication error sets ValidationError to a message chosen
 * from the HTTP status, and a successful validation closes the window with a true dialog result.
 * Both commands expect the dialog Window as their parameter.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using CallHome;
using CallHome.Models;
using Logging.Api;
using MainAppDll.Commands;
using MainAppDll.Properties;
using Configuration;

namespace MainAppDll.ViewModels
{
    public class LicenseDialogViewModel : BaseViewModel
    {

		#region Fields
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private LicenseModel license;
        string validationError;
        private bool isEnabled = true;
        #endregion




        #region Constructors
        public LicenseDialogViewModel()
        {
            License = new LicenseModel();
        }
        #endregion


        #region Public Properties
        public LicenseModel License
        {
            get { return license; }
            set
            {
                license = value;
                RaisePropertyChanged("License");
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

		public string ValidationError
		{
			get { return validationError; }
			set
			{
				validationError = value;
				RaisePropertyChanged("ValidationError");
			}
		}

		#endregion

		#region Commands

		/// <summary>
		/// A fresh command is built on every read and can always execute; its parameter is cast to
		/// Window, so the binding must pass the dialog itself.
		/// </summary>
		public RelayCommand OKCommand
        {
            get
            {
                return new RelayCommand
                {
                    CanExecuteDelegate = o => true,
                    ExecuteDelegate = OKExecute
                };
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                return new RelayCommand
                {
                    CanExecuteDelegate = o => true,
                    ExecuteDelegate = CancelExecute
                };
            }
        }

        /// <summary>
        /// Sets a false dialog result before closing so the caller can tell a cancel from an
        /// accepted key.
        /// </summary>
        private void CancelExecute(object obj)
        {
            ((Window)obj).DialogResult = false;
            ((Window)obj).Close();
        }

        private async void OKExecute(object obj)
        {
            // Clears the message from an earlier attempt so a stale error is not shown with the
            // new outcome.
            ValidationError = string.Empty;
            if (string.IsNullOrWhiteSpace(License.Key))
            {
                ValidationError = Resources.IDS_InvalidLicenseKey;
                return;
            }

            // IsEnabled stays false while the network check runs on a worker thread, so the UI
            // cannot start a second validation; it is set back once the task finishes.
            IsEnabled = false;
            var validationResult = false;
            await Task.Run(() =>
            {
                try
                {
                    validationResult = IsValid();
                }
                catch (Exception exception)
                {
                    Logger.Error("Task or thread exception handler.", exception);
                    throw;
                }
            });
            IsEnabled = true;

            // On failure the dialog stays open; any message shown comes from the communication
            // error handler.
            if (!validationResult)
                return;

            ((Window)obj).DialogResult = true;
            ((Window)obj).Close();
        }
        #endregion

        private bool IsValid()
        {
            // Handlers are attached before ValidateLicense runs so the started, completed and
            // error events raised during this call are all received.
            var callHomeManager = new CallHomeManager(License.Key);
            callHomeManager.ValidationStarted += CallHomeManagerOnValidationStarted;
            callHomeManager.ValidationCompleted += CallHomeManagerOnValidationCompleted;
            callHomeManager.CommunicationError += CallHomeManagerOnCommunicationError;
            return callHomeManager.ValidateLicense();
        }

        private void CallHomeManagerOnCommunicationError(object sender, Exception exception)
        {
            var webException = exception as WebException;
            // The null-conditional steps send a non-web exception, or one without a response, to
            // the generic failure message; only a 404 reports the key itself as invalid, while a
            // 500, for example, gives the validation-failed text.
            var httpWebResponse = (HttpWebResponse)webException?.Response;
            if (httpWebResponse?.StatusCode == HttpStatusCode.NotFound)
                ValidationError = Resources.IDS_InvalidLicenseKey;
            else
                ValidationError = Resources.IDS_LicenseValidationFaild;

            Logger.Error("<< '" + ValidationError + "'", exception);
        }

        private void CallHomeManagerOnValidationCompleted(object sender, EventArgs eventArgs)
        {
            Logger.Debug(">> Validation license key is completed.");
        }

        private void CallHomeManagerOnValidationStarted(object sender, EventArgs eventArgs)
        {
            Logger.Debug(">> Validation license key started.");
        }
    }
}
