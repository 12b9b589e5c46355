/*
 * Vehicle record contract keyed by group and registration, with a linked company card and several
 * last-activity timestamps.
 */
using System;

namespace digiCentral.DataStore
{
    public interface IVehicle
    {
        string Registration { get; set; }
        string GroupName { get; set; }
        string CompanyCard { get; set; }
        DateTime FirstUse { get; set; }
        DateTime LastAccessed { get; set; }
        DateTime LastUpload { get; set; }
        DateTime LastVUAccessed { get; set; }
        DateTime LastAuthenticated { get; set; }
    }
}
