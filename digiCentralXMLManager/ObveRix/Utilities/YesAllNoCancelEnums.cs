namespace ObveRix.Utilities
{
    /// <summary>
    /// The answer of a YesAllNoCancel prompt.
    /// </summary>
    public enum YesAllNoCancelDialogResult
    {
        Yes,
        YesToAll,
        No,
        Cancel
    }

    /// <summary>
    /// Button1 to Button4 are Yes, Yes to all, No and Cancel, left to right.
    /// </summary>
    public enum YesAllNoCancelDefaultButton
    {
        Button1,
        Button2,
        Button3,
        Button4
    }

    /// <summary>
    /// The system icon drawn beside the prompt; None draws nothing.
    /// </summary>
    public enum YesAllNoCancelSymbol
    {
        None,
        Warning,
        Information,
        Error,
        Exclamation,
        Asterisk,
        Question,
        Hand
    }
}
