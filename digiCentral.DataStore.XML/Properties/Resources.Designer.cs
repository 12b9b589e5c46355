namespace digiCentral.DataStore.XML.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("digiCentral.DataStore.XML.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ArchivedFile
        {
            get
            {
                return ResourceManager.GetString("ArchivedFile", resourceCulture);
            }
        }

        internal static string ArchiveFolder
        {
            get
            {
                return ResourceManager.GetString("ArchiveFolder", resourceCulture);
            }
        }

        internal static string CommandFolder
        {
            get
            {
                return ResourceManager.GetString("CommandFolder", resourceCulture);
            }
        }

        internal static string CompanyCardFolder
        {
            get
            {
                return ResourceManager.GetString("CompanyCardFolder", resourceCulture);
            }
        }

        internal static string DevicesFolder
        {
            get
            {
                return ResourceManager.GetString("DevicesFolder", resourceCulture);
            }
        }

        internal static string EmployeesFolder
        {
            get
            {
                return ResourceManager.GetString("EmployeesFolder", resourceCulture);
            }
        }

        internal static string FirmwareFolder
        {
            get
            {
                return ResourceManager.GetString("FirmwareFolder", resourceCulture);
            }
        }

        internal static string LicenceDongleLicenceMissing
        {
            get
            {
                return ResourceManager.GetString("LicenceDongleLicenceMissing", resourceCulture);
            }
        }

        internal static string LicenceDongleSerialNumberInvalid
        {
            get
            {
                return ResourceManager.GetString("LicenceDongleSerialNumberInvalid", resourceCulture);
            }
        }

        internal static string LicenceDongleSerialNumberMismatch
        {
            get
            {
                return ResourceManager.GetString("LicenceDongleSerialNumberMismatch", resourceCulture);
            }
        }

        internal static string LicenceNotPermitDeviceType
        {
            get
            {
                return ResourceManager.GetString("LicenceNotPermitDeviceType", resourceCulture);
            }
        }

        internal static string LicenceSignatureInvalid
        {
            get
            {
                return ResourceManager.GetString("LicenceSignatureInvalid", resourceCulture);
            }
        }

        internal static string LicenceTokenLimitReached
        {
            get
            {
                return ResourceManager.GetString("LicenceTokenLimitReached", resourceCulture);
            }
        }

        internal static string SchedulesFolder
        {
            get
            {
                return ResourceManager.GetString("SchedulesFolder", resourceCulture);
            }
        }

        internal static string TasksFolder
        {
            get
            {
                return ResourceManager.GetString("TasksFolder", resourceCulture);
            }
        }

        internal static string Tokens
        {
            get
            {
                return ResourceManager.GetString("Tokens", resourceCulture);
            }
        }

        internal static string UnallocatedGroupName
        {
            get
            {
                return ResourceManager.GetString("UnallocatedGroupName", resourceCulture);
            }
        }

        internal static string VehiclesFolder
        {
            get
            {
                return ResourceManager.GetString("VehiclesFolder", resourceCulture);
            }
        }
    }
}
