/*
 * Hosts the XML data store's application lifecycle. OnStart loads settings, waits for the licence
 * dongle and then starts a background timer that prunes old log files. StartupLogLines reports the
 * configured folders and the licence tokens for the startup log. The acknowledge, exception and
 * stop hooks have empty bodies, and IsReady always reports true. The timer callback gets the
 * StartEventArgs from OnStart as its state, which is how it finds the log folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using digiCentral.DataStore.XML.Properties;
using Newtonsoft.Json;

namespace digiCentral.DataStore.XML
{
    public class ApplicationXML : ApplicationBase
    {
        /// <summary>
        /// Held in a static field so the timer stays reachable and keeps firing after OnStart
        /// returns.
        /// </summary>
        private static System.Threading.Timer timer;

        public override bool IsReady() => true;

        public override void OnAskAcknowledge(AskAcknowledgeEventArgs e)
        {
        }

        public override void OnException(ExceptionEventArgs e)
        {
        }

        public override void OnFileException(FileExceptionEventArgs e)
        {
        }

        public override void OnStart(StartEventArgs e)
        {
            ApplicationSettings.LoadSettings();
            // Deadline for the dongle, 30 seconds after settings load. Only
            // LicenceDongleMissingException is retried; any other exception from CheckLicence
            // leaves OnStart at once.
            DateTime end = DateTime.UtcNow.AddSeconds(30);
            LicenceInfo.ApplicationTitle = "digiCentral XML";
            while (true)
            {
                try
                {
                    // Pumps pending window messages, then waits 2 seconds before each check, so
                    // roughly 15 attempts fit before the deadline.
                    Application.DoEvents();
                    Thread.Sleep(2000);
                    LicenceInfo.CheckLicence();
                    break;
                }
                catch (LicenceDongleMissingException)
                {
                    // Past the deadline the dongle exception is rethrown and startup fails.
                    if (end < DateTime.UtcNow) throw;
                }
            }
            // First clean-up runs 10 seconds after start, then every 10 seconds.
            timer = new System.Threading.Timer(CleanLogFiles, e, 10000, 10000);
        }

        public override void OnStop()
        {
        }

        public override string[] StartupLogLines()
        {
            List<string> list = new List<string>();
            list.Add(string.Format(Resources.ArchiveFolder, ApplicationSettings.Default.ArchiveFolder));
            list.Add(string.Format(Resources.CommandFolder, ApplicationSettings.Default.CommandFolder));
            list.Add(string.Format(Resources.CompanyCardFolder, ApplicationSettings.Default.CompanyCardFolder));
            list.Add(string.Format(Resources.DevicesFolder, ApplicationSettings.Default.DevicesFolder));
            list.Add(string.Format(Resources.EmployeesFolder, ApplicationSettings.Default.EmployeesFolder));
            list.Add(string.Format(Resources.FirmwareFolder, ApplicationSettings.Default.FirmwareFolder));
            list.Add(string.Format(Resources.SchedulesFolder, ApplicationSettings.Default.SchedulesFolder));
            list.Add(string.Format(Resources.TasksFolder, ApplicationSettings.Default.TasksFolder));
            list.Add(string.Format(Resources.VehiclesFolder, ApplicationSettings.Default.VehiclesFolder));
            // Licence text is parsed as JSON and its Tokens member is read by dynamic binding.
            dynamic tokens = JsonConvert.DeserializeObject(LicenceInfo.LicenceText);
            list.Add(string.Format(Resources.Tokens, tokens.Tokens));
            return list.ToArray();
        }

        private void CleanLogFiles(object state)
        {
            try
            {
                StartEventArgs e = (StartEventArgs)state;
                string[] files = System.IO.Directory.GetFiles(e.LogFolder, "*.log");
                foreach (string file in files)
                {
                    // A file is removed when it was last written before now minus the retention
                    // period. For example, with 7 retention days a log written 8 days ago is
                    // deleted and one written 6 days ago is kept.
                    if (System.IO.File.GetLastWriteTimeUtc(file) < DateTime.UtcNow.AddDays(-ApplicationSettings.Default.LogFileRetentionDays))
                    {
                        // A failed delete is ignored and the file is tried again on the next tick.
                        try
                        {
                            System.IO.File.Delete(file);
                        }
                        catch
                        {
                            // Leave for next time...
                        }
                    }
                }
            }
            catch
            {
                // Try again next time
            }
        }
    }
}
