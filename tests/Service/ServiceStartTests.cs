/*
 * Runs digiCentral.exe as its own process under mono-service, with a lock file, settings folder
 * and TMPDIR inside one GUID-named folder, and checks what each start leaves. A start with an
 * unreadable settings file must end within 10 s and leave the file unchanged; after that file is
 * deleted, a second start must end within 90 s, with a log and a fresh settings file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace digiCentral.Tests.Service
{
    public class ServiceStartTests
    {
        /// <summary>
        /// Returns true only if the process exits within the given milliseconds; otherwise it is
        /// killed and false is returned.
        /// </summary>
        static bool Start(string folder, string settings, string temp, int milliseconds)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "digiCentral.exe");
            // -l puts the lock file in the test folder and -c points the service at the settings
            // folder.
            var start = new ProcessStartInfo("mono-service", string.Format("--debug -l:\"{0}\" \"{1}\" -c \"{2}\"", Path.Combine(folder, "lock"), exe, settings));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["TMPDIR"] = temp;
            using (var process = Process.Start(start))
            {
                // Both redirected streams are drained without being awaited, so a full pipe cannot
                // stall the service before it exits.
                process.StandardOutput.ReadToEndAsync();
                process.StandardError.ReadToEndAsync();
                bool ended = process.WaitForExit(milliseconds);
                if (!ended)
                    process.Kill();
                return ended;
            }
        }

        /// <summary>
        /// Started as users start it here (mono-service, a settings folder, a private TMPDIR), the
        /// service logs its start, loads the XML plug-in and stops with the plug-in's licence
        /// refusal (no dongle) after about 30 s, before it listens.
        /// </summary>
        [Fact]
        public void StartsUnderMonoServiceAndStopsWithTheLicenceRefusal()
        {
            string folder = Path.Combine(Path.GetTempPath(), "digiCentral.Tests.Start." + Guid.NewGuid().ToString("N"));
            string settings = Path.Combine(folder, "settings");
            string temp = Path.Combine(folder, "tmp");
            Directory.CreateDirectory(temp);
            try
            {
                // A settings file that cannot be read ends the start at once and is kept.
                string config = Path.Combine(settings, "application.config");
                Directory.CreateDirectory(settings);
                File.WriteAllText(config, "not xml");
                Assert.True(Start(folder, settings, temp, 10000));
                Assert.Equal("not xml", File.ReadAllText(config));
                File.Delete(config);

                // 90 s leaves room for the plug-in's dongle retries of about 30 s before it
                // refuses.
                Assert.True(Start(folder, settings, temp, 90000));
                // Single() also fails the test unless exactly one log file was written.
                string log = File.ReadAllText(Directory.GetFiles(Path.Combine(settings, "Log"), "*.log").Single());
                Assert.Contains("Fabrikam digiCentral", log);
                Assert.Contains("Data store digiCentral.DataStore.XML loaded", log);
                Assert.Contains("licence dongle", log);
                Assert.DoesNotContain("Listening on", log);
                Assert.True(File.Exists(Path.Combine(settings, "application.config")));
                Assert.True(Directory.Exists(Path.Combine(temp, "digiCentral")));
            }
            finally
            {
                // Deleting recursively removes the lock file, settings, log and private temp
                // folder together.
                Directory.Delete(folder, true);
            }
        }
    }
}
