/*
 * Runs the configuration tool as a single-instance Windows Forms application with visual styles
 * and a splash screen, ending when the main form closes. Startup applies the saved UI language and
 * loads application settings. Creating the main form then loads DataStorage and retries while the
 * user picks Retry on a dongle-missing error. On Cancel or any other failure it uses CloseForm
 * instead. Unhandled exceptions let the user abort or keep running.
 */
using System;
using System.Windows.Forms;
using digiCentral;
using Microsoft.VisualBasic.ApplicationServices;
using digiCentral.Properties;
using System.Data.SqlClient;
using ObveRix.Utilities;
using digiCentralConfigurationManager.Properties;
using Valnenix.MessageBox;
using System.Threading;

namespace digiCentralConfigurationManager {
	static class Program {
		/// <summary>
		/// Der Haupteinstiegspunkt für die Anwendung.
		/// </summary>
		[STAThread]
		static void Main(string[] commandLine) {
			Application.SetCompatibleTextRenderingDefault(false);
			MyApplication app = new MyApplication();
			app.Run(commandLine);
		}
	}

	class MyApplication : WindowsFormsApplicationBase {
		public MyApplication() : base() {
			IsSingleInstance = true;
			EnableVisualStyles = true;
			ShutdownStyle = ShutdownMode.AfterMainFormCloses;
			this.Shutdown += MyApplication_Shutdown;
			this.Startup += MyApplication_Startup;
			this.UnhandledException += MyApplication_UnhandledException;
		}

		protected override void OnCreateSplashScreen() {
			SplashScreen = new SplashScreen();
		}

		protected override void OnCreateMainForm() {
			while (true) {
				try {
					DataStorage.Load();
					break;
				} catch (Exception ex) {
					// The type is matched by its name only, so any class called
					// LicenceDongleMissingException qualifies, whatever its namespace.
					if (ex.GetType().Name == "LicenceDongleMissingException") {
						ExceptionMessageBoxDialogResult result = new ExceptionMessageBox(ex, ExceptionMessageBoxButtons.RetryCancel, ExceptionMessageBoxSymbol.Error).Show(Form.ActiveForm);
						if (result == ExceptionMessageBoxDialogResult.Cancel) {
							MainForm = new CloseForm();
							return;
						}
						continue;
					}
					ExceptionHelper.ShowException(ex);
					MainForm = new CloseForm();
					return;
				}
			}
			MainForm = new Configuration();
		}

		void MyApplication_Shutdown(object sender, EventArgs e) {
		}

		void MyApplication_Startup(object sender, StartupEventArgs e) {
			Thread.CurrentThread.CurrentUICulture = Settings.Default.Language;
			ApplicationSettings.LoadSettings();
		}

		void MyApplication_UnhandledException(object sender, Microsoft.VisualBasic.ApplicationServices.UnhandledExceptionEventArgs e) {
			// Only Ignore and Abort are handled. Any other result leaves e.ExitApplication as it
			// was.
			ExceptionMessageBoxDialogResult result = new ExceptionMessageBox(e.Exception, ExceptionMessageBoxButtons.AbortIgnore).Show();
			switch (result) {
				case ExceptionMessageBoxDialogResult.Ignore: // Ignore
					e.ExitApplication = false;
					break;
				case ExceptionMessageBoxDialogResult.Abort: // Close
					e.ExitApplication = true;
					break;
			}
		}
	}
}
