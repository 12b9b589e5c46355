using System;
using System.Windows.Forms;

namespace digiCentral.DataStore
{
    /// <summary>
    /// Stored record for a vehicle, found by group and registration.
    /// </summary>
    public abstract class VehicleBase : IVehicle
    {
        public string Registration { get; set; }
        public string GroupName { get; set; }
        public string CompanyCard { get; set; }
        public DateTime FirstUse { get; set; }
        public DateTime LastAccessed { get; set; }
        public DateTime LastUpload { get; set; }
        public DateTime LastVUAccessed { get; set; }
        /// <summary>
        /// Last time the vehicle unit was authenticated, kept apart from plain access and upload
        /// times.
        /// </summary>
        public DateTime LastAuthenticated { get; set; } 

        /// <summary>
        /// Implemented by derived class to open an existing Vehicle with the specified registration
        /// </summary>
        /// <param name="groupName">group name</param>
        /// <param name="registration">vehicle registration number</param>
        public abstract void Open( string groupName, string registration );

        /// <summary>
        /// Implemented by derived class to save specified vehicle record.
        /// </summary>
        public abstract void Save();
    }
}
