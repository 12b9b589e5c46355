/*
 * Employee record contract keyed by group and driver card number; EmployeeBase implements it,
 * starting with an empty Name and ClockState Off.
 */
using System;

namespace digiCentral.DataStore
{
    public interface IEmployee
    {
        string CardNumber { get; set; }
        string DrivingLicenceNumber { get; set; }
        string GroupName { get; set; }
        string Name { get; set; }
        string Forename { get; set; }
        string Surname { get; set; }
        ClockStates ClockState { get; set; }
        DateTime FirstUse { get; set; }
        DateTime LastAccessed { get; set; }
        DateTime LastUpload { get; set; }
    }
}
