namespace digiCentralXMLManager.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("digiCentralXMLManager.Properties.Resources", typeof(Resources).Assembly);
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

        internal static System.Drawing.Bitmap add
        {
            get
            {
                object obj = ResourceManager.GetObject("add", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Icon App
        {
            get
            {
                object obj = ResourceManager.GetObject("App", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Bitmap calendar
        {
            get
            {
                object obj = ResourceManager.GetObject("calendar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap certificate_up
        {
            get
            {
                object obj = ResourceManager.GetObject("certificate_up", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap companycard
        {
            get
            {
                object obj = ResourceManager.GetObject("companycard", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string CompanyCardDelete
        {
            get
            {
                return ResourceManager.GetString("CompanyCardDelete", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap copy_btn
        {
            get
            {
                object obj = ResourceManager.GetObject("copy_btn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap copy_down
        {
            get
            {
                object obj = ResourceManager.GetObject("copy_down", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap copy_hover
        {
            get
            {
                object obj = ResourceManager.GetObject("copy_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap delete
        {
            get
            {
                object obj = ResourceManager.GetObject("delete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap device
        {
            get
            {
                object obj = ResourceManager.GetObject("device", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string DeviceDelete
        {
            get
            {
                return ResourceManager.GetString("DeviceDelete", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap disk_black
        {
            get
            {
                object obj = ResourceManager.GetObject("disk_black", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string DownloadTypeActivity
        {
            get
            {
                return ResourceManager.GetString("DownloadTypeActivity", resourceCulture);
            }
        }


        internal static string DownloadTypeOverviewDownload
        {
            get
            {
                return ResourceManager.GetString("DownloadTypeOverviewDownload", resourceCulture);
            }
        }

        internal static string DownloadTypeSlot1
        {
            get
            {
                return ResourceManager.GetString("DownloadTypeSlot1", resourceCulture);
            }
        }

        internal static string DownloadTypeSlot2
        {
            get
            {
                return ResourceManager.GetString("DownloadTypeSlot2", resourceCulture);
            }
        }

        internal static string DownloadTypeTechnical
        {
            get
            {
                return ResourceManager.GetString("DownloadTypeTechnical", resourceCulture);
            }
        }

        internal static string DownloadTypeVU
        {
            get
            {
                return ResourceManager.GetString("DownloadTypeVU", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap edit
        {
            get
            {
                object obj = ResourceManager.GetObject("edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap employee
        {
            get
            {
                object obj = ResourceManager.GetObject("employee", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string EmployeeDelete
        {
            get
            {
                return ResourceManager.GetString("EmployeeDelete", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap firmware
        {
            get
            {
                object obj = ResourceManager.GetObject("firmware", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string FirmwareDelete
        {
            get
            {
                return ResourceManager.GetString("FirmwareDelete", resourceCulture);
            }
        }

        internal static string FirmwareFileDeviceMismatch
        {
            get
            {
                return ResourceManager.GetString("FirmwareFileDeviceMismatch", resourceCulture);
            }
        }

        internal static string FirmwareFileNotRecognised
        {
            get
            {
                return ResourceManager.GetString("FirmwareFileNotRecognised", resourceCulture);
            }
        }

        internal static string Language
        {
            get
            {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap less
        {
            get
            {
                object obj = ResourceManager.GetObject("less", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap less_hover
        {
            get
            {
                object obj = ResourceManager.GetObject("less_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string LicenceApplicationTitle
        {
            get
            {
                return ResourceManager.GetString("LicenceApplicationTitle", resourceCulture);
            }
        }

        internal static string LicenceDongleLicenceMissing
        {
            get
            {
                return ResourceManager.GetString("LicenceDongleLicenceMissing", resourceCulture);
            }
        }

        internal static string LicenceDongleNotFound
        {
            get
            {
                return ResourceManager.GetString("LicenceDongleNotFound", resourceCulture);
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

        internal static string LicenceSerialNumber
        {
            get
            {
                return ResourceManager.GetString("LicenceSerialNumber", resourceCulture);
            }
        }

        internal static string LicenceSignatureInvalid
        {
            get
            {
                return ResourceManager.GetString("LicenceSignatureInvalid", resourceCulture);
            }
        }

        internal static string LicenceTokens
        {
            get
            {
                return ResourceManager.GetString("LicenceTokens", resourceCulture);
            }
        }

        internal static string LicenceUsedTokens
        {
            get
            {
                return ResourceManager.GetString("LicenceUsedTokens", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap more
        {
            get
            {
                object obj = ResourceManager.GetObject("more", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap more_hover
        {
            get
            {
                object obj = ResourceManager.GetObject("more_hover", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap plus_multiple
        {
            get
            {
                object obj = ResourceManager.GetObject("plus_multiple", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap refresh
        {
            get
            {
                object obj = ResourceManager.GetObject("refresh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ScheduleAdd
        {
            get
            {
                return ResourceManager.GetString("ScheduleAdd", resourceCulture);
            }
        }

        internal static string ScheduleDefault
        {
            get
            {
                return ResourceManager.GetString("ScheduleDefault", resourceCulture);
            }
        }

        internal static string ScheduleDelete
        {
            get
            {
                return ResourceManager.GetString("ScheduleDelete", resourceCulture);
            }
        }

        internal static string ScheduleEdit
        {
            get
            {
                return ResourceManager.GetString("ScheduleEdit", resourceCulture);
            }
        }

        internal static string ScheduleFrequencyDaily
        {
            get
            {
                return ResourceManager.GetString("ScheduleFrequencyDaily", resourceCulture);
            }
        }

        internal static string ScheduleFrequencyMonthDate
        {
            get
            {
                return ResourceManager.GetString("ScheduleFrequencyMonthDate", resourceCulture);
            }
        }

        internal static string ScheduleFrequencyMonthDay
        {
            get
            {
                return ResourceManager.GetString("ScheduleFrequencyMonthDay", resourceCulture);
            }
        }

        internal static string ScheduleFrequencyOnce
        {
            get
            {
                return ResourceManager.GetString("ScheduleFrequencyOnce", resourceCulture);
            }
        }

        internal static string ScheduleFrequencyRelative1
        {
            get
            {
                return ResourceManager.GetString("ScheduleFrequencyRelative1", resourceCulture);
            }
        }

        internal static string ScheduleFrequencyRelative2
        {
            get
            {
                return ResourceManager.GetString("ScheduleFrequencyRelative2", resourceCulture);
            }
        }

        internal static string ScheduleFrequencyRelative3
        {
            get
            {
                return ResourceManager.GetString("ScheduleFrequencyRelative3", resourceCulture);
            }
        }

        internal static string ScheduleFrequencyRelative4
        {
            get
            {
                return ResourceManager.GetString("ScheduleFrequencyRelative4", resourceCulture);
            }
        }

        internal static string ScheduleFrequencyRelative5
        {
            get
            {
                return ResourceManager.GetString("ScheduleFrequencyRelative5", resourceCulture);
            }
        }

        internal static string ScheduleFrequencyWeekly
        {
            get
            {
                return ResourceManager.GetString("ScheduleFrequencyWeekly", resourceCulture);
            }
        }

        internal static string TachographDataDelete
        {
            get
            {
                return ResourceManager.GetString("TachographDataDelete", resourceCulture);
            }
        }

        internal static string TachographDataErrorResponse
        {
            get
            {
                return ResourceManager.GetString("TachographDataErrorResponse", resourceCulture);
            }
        }

        internal static string TachographDataMessage
        {
            get
            {
                return ResourceManager.GetString("TachographDataMessage", resourceCulture);
            }
        }

        internal static string TachographDataSuccessResponse
        {
            get
            {
                return ResourceManager.GetString("TachographDataSuccessResponse", resourceCulture);
            }
        }

        internal static string TREP02All
        {
            get
            {
                return ResourceManager.GetString("TREP02All", resourceCulture);
            }
        }

        internal static string TREP02Days
        {
            get
            {
                return ResourceManager.GetString("TREP02Days", resourceCulture);
            }
        }

        internal static string TREP02DownloadDateRange
        {
            get
            {
                return ResourceManager.GetString("TREP02DownloadDateRange", resourceCulture);
            }
        }

        internal static string TREP02SinceLastDownload
        {
            get
            {
                return ResourceManager.GetString("TREP02SinceLastDownload", resourceCulture);
            }
        }

        internal static string TREP02SinceVULast
        {
            get
            {
                return ResourceManager.GetString("TREP02SinceVULast", resourceCulture);
            }
        }

        internal static string TREPDetailedSpeed
        {
            get
            {
                return ResourceManager.GetString("TREPDetailedSpeed", resourceCulture);
            }
        }

        internal static string TREPFaultEvents
        {
            get
            {
                return ResourceManager.GetString("TREPFaultEvents", resourceCulture);
            }
        }

        internal static string TREPTechnical
        {
            get
            {
                return ResourceManager.GetString("TREPTechnical", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap vehicle
        {
            get
            {
                object obj = ResourceManager.GetObject("vehicle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string VehicleDelete
        {
            get
            {
                return ResourceManager.GetString("VehicleDelete", resourceCulture);
            }
        }
    }
}
