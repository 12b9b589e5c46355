/*
 * Abstract hooks that a host application implements: a readiness check, start with a log folder,
 * stop, acknowledgement prompts, general and file exceptions, and startup log lines.
 */
namespace digiCentral.DataStore
{
    public abstract class ApplicationBase
    {
        public abstract bool IsReady();
        public abstract void OnStart( StartEventArgs e );
        public abstract void OnStop();
        public abstract void OnAskAcknowledge( AskAcknowledgeEventArgs e );
        public abstract void OnException( ExceptionEventArgs e );
        public abstract void OnFileException( FileExceptionEventArgs e );

        public abstract string[] StartupLogLines();
    }
}
