namespace ObveRix {
    
    
    /// <summary>
    /// Project-local base exception that shadows System.ApplicationException within the ObveRix
    /// namespace.
    /// </summary>
    internal class ApplicationException : System.ApplicationException {
        
        public ApplicationException() {
        }
        
        public ApplicationException(string message) : 
                base(message) {
        }
        
        public ApplicationException(string message, System.Exception innerException) : 
                base(message, innerException) {
        }
    }
}
