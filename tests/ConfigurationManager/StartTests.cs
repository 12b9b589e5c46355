extern alias ConfigurationManager;

using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;
using Configuration = ConfigurationManager::digiCentralConfigurationManager.Configuration;

namespace digiCentral.Tests.ConfigurationManager
{
    /// <summary>
    /// The configuration manager started as users start it here (mono on a display), with no
    /// licence dongle.
    /// </summary>
    [Collection("Service")]
    public class StartTests
    {
        [DllImport("libX11.so.6")]
        static extern IntPtr XOpenDisplay(string name);

        [DllImport("libX11.so.6")]
        static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);

        [DllImport("libX11.so.6")]
        static extern int XFlush(IntPtr display);

        [DllImport("libX11.so.6")]
        static extern int XCloseDisplay(IntPtr display);

        [DllImport("libXtst.so.6")]
        static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool isPress, UIntPtr delay);

        /// <summary>
        /// Presses Escape on the display, as a user does on the focused window.
        /// </summary>
        static void PressEscape()
        {
            IntPtr display = XOpenDisplay(null);
            Assert.NotEqual(IntPtr.Zero, display);
            uint keycode = XKeysymToKeycode(display, (IntPtr)0xff1b);
            XTestFakeKeyEvent(display, keycode, true, UIntPtr.Zero);
            XTestFakeKeyEvent(display, keycode, false, UIntPtr.Zero);
            XFlush(display);
            XCloseDisplay(display);
        }

        [Fact]
        public void WithoutDongleItWaitsForTheLicenceAndCancelOnItsBoxEndsTheProgram()
        {
            var exe = new Uri(typeof(Configuration).Assembly.CodeBase).LocalPath;
            var temp = Path.Combine(Path.GetTempPath(), "digiCentral.Tests.Start." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(temp);
            var start = new ProcessStartInfo("mono", "\"" + exe + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["TMPDIR"] = temp;
            using (var process = Process.Start(start))
            {
                try
                {
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    // The plug-in retries the dongle for about 30 s before the Retry/Cancel box.
                    Assert.False(process.WaitForExit(25000));

                    // Escape is the box's Cancel button (Retry would wait another 30 s); Cancel
                    // makes CloseForm the main form, which closes and ends the program.
                    var deadline = DateTime.UtcNow.AddSeconds(30);
                    while (!process.WaitForExit(1000) && DateTime.UtcNow < deadline)
                        PressEscape();
                    Assert.True(process.WaitForExit(5000));
                    Assert.Equal(0, process.ExitCode);
                }
                finally
                {
                    if (!process.HasExited)
                        process.Kill();
                    Directory.Delete(temp, true);
                }
            }
        }
    }
}
