namespace Valnenix.MessageBox
{
    /// <summary>
    /// The buttons an ExceptionMessageBox shows.
    /// </summary>
    public enum ExceptionMessageBoxButtons
    {
        OK,
        RetryCancel,
        AbortIgnore,
        AbortRetryIgnore
    }

    /// <summary>
    /// The symbol shown beside the message.
    /// </summary>
    public enum ExceptionMessageBoxSymbol
    {
        Error,
        Information
    }

    /// <summary>
    /// The button the user closed the box with.
    /// </summary>
    public enum ExceptionMessageBoxDialogResult
    {
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore
    }
}
