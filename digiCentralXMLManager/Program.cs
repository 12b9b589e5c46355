/*
 * Main hands control to a Visual Basic application-framework subclass that runs a single instance
 * with visual styles, a splash screen and Viewer as the main form, and saves user settings on
 * shutdown. Startup sets the UI culture, loads the data store settings, subscribes to the three
 * licence events and checks the licence. Every licence check ends by telling each open Viewer to
 * refresh its licence state, even when the check threw. Unhandled exceptions go to a dialog whose
 * answer decides whether the application exits.
 */
using Microsoft.VisualBasic.ApplicationServices;
using ObveRix.Utilities;
using System;
using System.Threading;
using System.Windows.Forms;
using Valnenix.MessageBox;

namespace digiCentralXMLManager
{
    static partial class Program
    {
        [STAThread]
        static void Main(string[] commandLine)
        {
            // Must run before any window is created; application.Run creates the splash screen and
            // the main form afterwards.
            Application.SetCompatibleTextRenderingDefault(false);

            MyApplication application = new MyApplication();
            application.Run(commandLine);
        }
    }

    class MyApplication : WindowsFormsApplicationBase
    {
        public MyApplication()
        {
            // A second launch is passed to the running instance instead of opening another window.
            this.IsSingleInstance = true;
            this.EnableVisualStyles = true;
            // The application ends when the Viewer closes, whatever other forms are still open.
            this.ShutdownStyle = ShutdownMode.AfterMainFormCloses;
            this.Shutdown += new ShutdownEventHandler(MyApplication_Shutdown);

            this.Startup += new StartupEventHandler(MyApplication_Startup);
            this.UnhandledException += new Microsoft.VisualBasic.ApplicationServices.UnhandledExceptionEventHandler(MyApplication_UnhandledException);

        }

        protected override void OnCreateSplashScreen()
        {
            this.SplashScreen = new SplashScreen();
        }

        protected override void OnCreateMainForm()
        {
            this.MainForm = new Viewer();
        }

        private void MyApplication_Shutdown(object sender, EventArgs e)
        {
            // Keep the window and tree settings for the next start
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Startup runs before OnCreateMainForm, so the culture set here already applies when
        /// Viewer loads its resources.
        /// </summary>
        private void MyApplication_Startup(object sender, StartupEventArgs e)
        {
            // set the language if saved
            Thread.CurrentThread.CurrentUICulture = Properties.Settings.Default.Language;

            // load project settings
            digiCentral.DataStore.XML.Properties.ApplicationSettings.LoadSettings();

            // monitor state of licence dongle
            LicenceInfo.ApplicationTitle = "digiCentral XML";
            LicenceInfo.LicenceDongleConnected += new EventHandler(LicenceInfo_LicenceDongleConnected);
            LicenceInfo.LicenceDongleDisconnected += new EventHandler(LicenceInfo_LicenceDongleDisconnected);
            LicenceInfo.LicenceChanged += new EventHandler(LicenceInfo_LicenceChanged);

            // Check the licence now, so the Viewer opens with the state it leaves
            CheckLicence();
        }

        /// <summary>
        /// Ignore keeps the application running and Abort ends it; any other answer leaves
        /// ExitApplication as the framework set it.
        /// </summary>
        private void MyApplication_UnhandledException(object sender, Microsoft.VisualBasic.ApplicationServices.UnhandledExceptionEventArgs e)
        {
            ExceptionMessageBoxDialogResult result = new ExceptionMessageBox(e.Exception, ExceptionMessageBoxButtons.AbortRetryIgnore).Show(null);
            if (result == ExceptionMessageBoxDialogResult.Ignore)
                e.ExitApplication = false;
            if (result == ExceptionMessageBoxDialogResult.Abort)
                e.ExitApplication = true;
        }

        private void LicenceInfo_LicenceDongleConnected(object sender, EventArgs e)
        {
            CheckLicence();
        }

        private void LicenceInfo_LicenceDongleDisconnected(object sender, EventArgs e)
        {
            CheckLicence();
        }

        private void LicenceInfo_LicenceChanged(object sender, EventArgs e)
        {
            CheckLicence();
        }

        /// <summary>
        /// A missing dongle is treated as a normal state and passes without a message, while any
        /// other failure is shown. The finally block runs in both cases, so every open Viewer
        /// refreshes after each check.
        /// </summary>
        private void CheckLicence()
        {
            try
            {
                LicenceInfo.CheckLicence();
            }
            catch (LicenceDongleMissingException)
            {
                // ignore exception
            }
            catch(Exception exception)
            {
                ExceptionHelper.ShowException(exception);
            }
            finally
            {
                foreach (Form form in Application.OpenForms)
                    if (form is Viewer)
                        ((Viewer)form).LicenceChanged();
            }
        }
    }
}
