namespace Ixvalin.ComponentModel
{
    // Carried by ApplicationEvent.ApplicationErrorRaised: the error and what came with it (e.g. a response state).
    public sealed class ErrorContext
    {
        /// <summary>
        /// Data is left null when only the error is known.
        /// </summary>
        public ErrorContext(ApplicationError error) : this(error, null)
        {
        }

        public ErrorContext(ApplicationError error, object data)
        {
            Error = error;
            Data = data;
        }

        public ApplicationError Error { get; private set; }

        public object Data { get; private set; }
    }
}
