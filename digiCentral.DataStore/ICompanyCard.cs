/*
 * Company card record contract: key, description, usage timestamps and an authorisation flag.
 */
using System;

namespace digiCentral.DataStore
{
    public interface ICompanyCard
    {
        string Key { get; set; }
        string Description { get; set; }
        DateTime FirstUse { get; set; }
        DateTime LastAccessed { get; set; }
        bool Authorised { get; set; }
    }
}
