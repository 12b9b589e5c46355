using System;
using System.Windows.Forms;

namespace digiCentral.DataStore
{
    /// <summary>
    /// A company card seen by a digiClient; the abstract methods report each change in the card's
    /// state.
    /// </summary>
    public abstract class CompanyCardBase : ICompanyCard
    {
        public string Key { get; set; }
        public string Description { get; set; }
        public DateTime FirstUse { get; set; }
        public DateTime LastAccessed { get; set; }
        /// <summary>
        /// Whether the card may be used; set by the implementation from its stored record.
        /// </summary>
        public bool Authorised { get; set; }

        /// <summary>
        /// Called by digiClient whe devices is inserted
        /// </summary>
        /// <param name="ID">digiClient ID</param>
        /// <param name="key">card key</param>
        /// <param name="hostInfo">digiClient host info</param>
        public abstract void Open( string ID, string key, string hostInfo );
        /// <summary>
        /// Called when the card is no longer inserted on any device
        /// </summary>
        /// <param name="ID">digiClient ID</param>
        /// <param name="key">card key</param>
        public abstract void Available( string ID, string key );
        /// <summary>
        /// Called when the card is inserted on a specific device
        /// </summary>
        /// <param name="ID">digiClient ID</param>
        /// <param name="key">card key</param>
        /// <param name="serialNumber">device serial number</param>
        /// <param name="registration">vehicle registration</param>
        public abstract void Busy( string ID, string key, string serialNumber, string registration );
        /// <summary>
        /// Called when there is an error with the card
        /// </summary>
        /// <param name="ID">digiClient ID</param>
        /// <param name="key">card key</param>
        /// <param name="error">error type ( see digiCentral.digiClient.Messages.COMPANY_CARD_ERROR_XXX )</param>
        /// <param name="hostInfo">host info</param>
        public abstract void Error( string ID, string key, string error, string hostInfo );
        /// <summary>
        /// Called when a digiClient device is connected
        /// </summary>
        /// <param name="ID">digiClient ID</param>
        /// <param name="key">card key</param>
        /// <param name="cardNumber">card number</param>
        /// <param name="companyName">company name</param>
        public abstract void Identification( string ID, string key, string cardNumber, DateTime cardExpiryDate, string companyName );
        /// <summary>
        /// Called when a digiCeptor failure has occurred and the host has the company card inserted
        /// </summary>
        /// <param name="ID">digiClient ID</param>
        /// <param name="key">card key</param>
        /// <param name="errorCode">error code</param>
        /// <param name="stage">stage</param>
        /// <param name="serialNumber">device serial number</param>
        /// <param name="registration">vehicle registration</param>
        public abstract void Failure( string ID, string key, byte[] errorCode, byte[] stage, string serialNumber, string registration );
    }
}
