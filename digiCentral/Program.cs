/*
 * Starts the service process: it shows help when asked, loads settings (from an optional "-c"
 * path), saves them if they are only defaults, then runs either as a console session or under the
 * Windows service control manager.
 */
using System;
using System.Linq;
using System.ServiceProcess;

namespace digiCentral
{
    public partial class Service : ServiceBase
    {
        static void Main(string[] args)
        {
            // Help is shown only in interactive runs, when "?" appears anywhere in the raw command
            // line.
            if (Environment.UserInteractive && Environment.CommandLine.Contains("?"))
            {
                ShowCommandLineHelpText();
                return;
            }

            var parameters = GetCommandLineArgs(args);
            // The path must be set before LoadSettings so that settings are read from it.
            if (parameters.ContainsKey("-c"))
                Properties.ApplicationSettings.PathAppData = parameters["-c"];

            Properties.ApplicationSettings.LoadSettings();
            if (Properties.ApplicationSettings.IsDefaults)
                Properties.ApplicationSettings.SaveSettings();

            if (Environment.UserInteractive)
            {
                var service = new Service();
                service.OnStart(args);
                // In console mode the service runs until Enter is pressed, then stops.
                Console.ReadLine();
                service.OnStop();
            }
            else
            {
                Service service = new Service();
                ServiceBase.Run(new ServiceBase[] { service });
            }
        }
    }
}
