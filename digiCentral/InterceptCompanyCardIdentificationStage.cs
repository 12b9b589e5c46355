namespace digiCentral
{
    /// <summary>
    /// How far a device's APDU exchange with the company card has come towards reading the card
    /// identification (EF 0520), which the service intercepts to record the card's details.
    /// </summary>
    internal enum InterceptCompanyCardIdentificationStage
    {
        NotSet,
        None,
        Select0520,
        SecureMessaging
    }
}
