using System;
using System.Windows.Forms;

namespace digiCentral.DataStore
{
    /// <summary>
    /// Stored record for a driver, found by group and card number, optionally with licence number.
    /// </summary>
    public abstract class EmployeeBase : IEmployee
    {
        public EmployeeBase()
        {
            // Name starts empty rather than null, and a new employee is clocked Off.
            Name = "";
            ClockState = ClockStates.Off;
        }

        /// <summary>
        /// Implemented by derived class to open an existing Employee with the specified card number
        /// </summary>
        /// <param name="groupName">group name</param>
        /// <param name="cardNumber">driver card number</param>
        public abstract void Open( string groupName, string cardNumber );

        /// <summary>
        /// Implemented by derived class to open an existing Employee with the specified card number and drivers licence number
        /// </summary>
        /// <param name="groupName">group name</param>
        /// <param name="cardNumber">driver card number</param>
        /// <param name="licenceNumber">driver drivers licence number</param>
        public abstract void Open( string groupName, string cardNumber, string licenceNumber );

        /// <summary>
        /// Implemented by derived class to save specified employee record.
        /// </summary>
        public abstract void Save();

        public string CardNumber { get; set; }
        public string DrivingLicenceNumber { get; set; }
        public string GroupName { get; set; }
        public string Name { get; set; }
        public string Forename { get; set; }
        public string Surname { get; set; }
        /// <summary>
        /// Current clocking state, moved between Off, Out and In by clock-in events.
        /// </summary>
        public ClockStates ClockState { get; set; }
        public DateTime FirstUse { get; set; }
        public DateTime LastAccessed { get; set; }
        public DateTime LastUpload { get; set; }
    }
}
