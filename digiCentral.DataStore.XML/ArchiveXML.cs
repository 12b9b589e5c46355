/*
 * Moves a downloaded tachograph file from its temporary path into the archive folder, under a
 * per-group subfolder. When the folder hierarchy setting is on, it adds a per-driver or
 * per-vehicle subfolder. The type read from the file picks the branch: driver and workshop card
 * downloads go under Drivers, and vehicle unit downloads go under Vehicles. Folder and file names
 * are built from card holder or registration data, then stripped of invalid file name characters.
 * Other files are accepted but not stored. The configuration control is created lazily and saved
 * on request.
 */
using System;
using System.IO;
using digiCentral.DataStore.XML.Properties;
using Valnenix.Files;
using ObveRix.Utilities;

namespace digiCentral.DataStore.XML
{
    public class ArchiveXML : ArchiveBase
    {

        /// <summary>
        /// Created by the ConfigureControl getter. SaveConfiguration uses this field directly, so
        /// the getter must have been read first.
        /// </summary>
        private Configure configureControl;

        public override bool Configurable => true;

        public override ConfigureControlBase ConfigureControl
        {
            get
            {
                if ((configureControl==null)) configureControl=new Configure();
                return configureControl;
            }
        }

        public override void SaveConfiguration()
        {
            configureControl.SaveConfiguration();
        }
        /// <summary>
        /// Only clears the log line; the temporary file is neither moved nor deleted.
        /// </summary>
        public override void SaveOtherFile(string serialNumber, string groupName, DateTime downloadDate, string type, string name, string tempFilename, out string logLine)
        {
            logLine = "";
        }
        public override void SaveTachographFile(string serialNumber, string groupName, DateTime downloadDate, string tempFilename, out string logLine)
        {
            var tachographFile = new TachographFile(tempFilename);
            var archiveFolder = Path.Combine(ApplicationSettings.Default.ArchiveFolder, groupName);
            string filename = "";

            // When set, the download date is converted to the machine's local time before
            // GetFileName uses it, so names reflect local time.
            if (ApplicationSettings.Default.UseLocalTimezone)
                downloadDate = TimeZone.CurrentTimeZone.ToLocalTime(downloadDate);

            switch (tachographFile.Type)
            {
                case Types.DownloadableDriverData:
                    {
                        if (ApplicationSettings.Default.ArchiveFolderHierarchy)
                        {
                            archiveFolder = Path.Combine(archiveFolder, "Drivers");
                            var driverCard = tachographFile.DriverCard;
                            // TrimEnd with an empty array trims trailing whitespace, so padded
                            // card fields give a folder name such as '<surname> <first names>
                            // <licence number>'.
                            var driverFolder = driverCard.CardHolderSurname.TrimEnd(new char[] { }) + " " + driverCard.CardHolderFirstNames.TrimEnd(new char[] { });
                            // Falls back to the card's driver identification when the driving
                            // licence number is null or empty.
                            driverFolder += " " + ChangeNull(driverCard.DrivingLicenceNumber, driverCard.CardNumber.driverIdentification).TrimEnd(new char[] { });
                            driverFolder = PathHelper.RemoveInvalidFileNameChars(driverFolder, '_');
                            archiveFolder = Path.Combine(archiveFolder, driverFolder);
                        }
                        filename = tachographFile.GetFileName(downloadDate, ApplicationSettings.Default.NamingConvention);
                        filename = PathHelper.RemoveInvalidFileNameChars(filename, '_');

                    }
                    break;
                case Types.DownloadableWorkshopData:
                    {
                        if (ApplicationSettings.Default.ArchiveFolderHierarchy)
                        {
                            // Workshop cards share the Drivers folder and always use the card
                            // number rather than a licence number.
                            archiveFolder = Path.Combine(archiveFolder, "Drivers");
                            var workshopCard = tachographFile.WorkshopCard;
                            var workshopFolder = workshopCard.CardHolderSurname.TrimEnd(new char[] { }) + " " + workshopCard.CardHolderFirstNames.TrimEnd(new char[] { });
                            workshopFolder += " " + workshopCard.CardNumber.driverIdentification.TrimEnd(new char[] { });
                            workshopFolder = PathHelper.RemoveInvalidFileNameChars(workshopFolder, '_');
                            archiveFolder = Path.Combine(archiveFolder, workshopFolder);
                        }
                        filename = tachographFile.GetFileName(downloadDate, ApplicationSettings.Default.NamingConvention);
                        filename = PathHelper.RemoveInvalidFileNameChars(filename, '_');
                    }
                    break;
                case Types.DownloadableVuData:
                    {
                        if (ApplicationSettings.Default.ArchiveFolderHierarchy)
                        {
                            archiveFolder = Path.Combine(archiveFolder, "Vehicles");
                            // Trim removes whitespace at both ends of the registration, while the
                            // card fields are trimmed only at the end.
                            var registration = tachographFile.VehicleUnit.VehicleRegistrationNumber.Trim();
                            registration = PathHelper.RemoveInvalidFileNameChars(registration, '_');
                            archiveFolder = Path.Combine(archiveFolder, registration);
                        }
                        filename = tachographFile.GetFileName(downloadDate, ApplicationSettings.Default.NamingConvention);
                        filename = PathHelper.RemoveInvalidFileNameChars(filename, '_');
                    }
                    break;
            }
            filename = Path.Combine(archiveFolder, filename);

            // Save in archive folder
            Directory.CreateDirectory(archiveFolder);
            // Overwrites any archive file of the same name. The temporary file is deleted only
            // after the copy succeeds.
            File.Copy(tempFilename, filename, true);
            File.Delete(tempFilename);
            logLine = String.Format(Resources.ArchivedFile, filename);
        }

        /// <summary>
        /// Returns alternative when value is null or empty, otherwise value itself.
        /// </summary>
        private string ChangeNull(string value, string alternative)
        {
            if (String.IsNullOrEmpty(value))
            {
                return alternative;
            }
            return value;
        }
    }
}
