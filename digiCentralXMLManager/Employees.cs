/*
 * Builds a bindable list of employees by deserializing each file matching *.xml in the configured
 * employees folder, creating the folder first if it is absent. Each loaded record keeps the path
 * it came from.
 */
using digiCentral.DataStore.XML.Properties;
using ObveRix.Utilities;
using System;
using System.IO;
using System.Windows.Forms;

namespace digiCentralXMLManager
{
    class Employees : ExtendedBindingList<Employee>
    {
        public Employees()
        {
            if (!Directory.Exists(ApplicationSettings.Default.EmployeesFolder))
                Directory.CreateDirectory(ApplicationSettings.Default.EmployeesFolder);

            string searchPattern = "*.xml";
            var filenames = Directory.GetFiles(ApplicationSettings.Default.EmployeesFolder, searchPattern);
            foreach (var filename in filenames)
                try
                {
                    Employee employee;
                    // Files that TryDeserialize rejects are skipped without notice. An exception
                    // is shown to the user and loading carries on with the next file.
                    if (SerializerHelper.TryDeserialize(filename, out employee))
                    {
                        employee.Filename = filename;
                        Add(employee);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ShowException(ex);
                }
        }

    }
}
