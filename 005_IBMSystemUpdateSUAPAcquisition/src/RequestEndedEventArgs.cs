using System;


namespace IBM.SystemUpdate.SUAP.Acquisition
{
    /// <summary>
    /// Event for Request Ended.
    /// </summary>
    public class RequestEndedEventArgs : EventArgs
    {
        /// <summary>
        /// Error Level.
        /// </summary>
        public enum ErrorLevel
        {
            /// <summary>
            /// Error Level: Error
            /// </summary>
            Error,
            /// <summary>
            /// Error Level: Warning
            /// </summary>
            Warning,
            /// <summary>
            /// Error Level: Information
            /// </summary>
            Information
        }
        /// <summary>
        /// Error Type.
        /// </summary>
        public enum ErrorType
        {
            /// <summary>
            /// Error Type: Validate
            /// </summary>
            Validate,
            /// <summary>
            /// Error Type: Process
            /// </summary>
            Process,
            /// <summary>
            /// Error Type: Extract
            /// </summary>
            Extract
        }

        /// <summary>
        /// Initialized true, so a default-built instance reads as successful until the failure
        /// constructor runs.
        /// </summary>
        private bool success = true;
        /// <summary>
        /// Indication whether this request is successful.
        /// </summary>
        public bool Success
        {
            get { return success; }
        }

        private string message = "";
        /// <summary>
        /// Return message.
        /// </summary>
        public string Message
        {
            get { return message; }
        }

        /// <summary>
        /// Left unset by the success constructor, so it reads as Validate, the first enum value, on
        /// success.
        /// </summary>
        private ErrorType type;
        /// <summary>
        /// Type of the error, If this request is not successful.
        /// </summary>
        public ErrorType Type
        {
            get { return type; }
        }

        /// <summary>
        /// Defaults to Information on success; only the failure constructor sets a real level.
        /// </summary>
        private ErrorLevel level = ErrorLevel.Information;
        /// <summary>
        /// Level of the error, If this request is not successful.
        /// </summary>
        public ErrorLevel Level
        {
            get { return level; }
        }

        /// <summary>
        /// Constructor for successful request.
        /// </summary>
        /// <param name="msg">Return message</param>
        public RequestEndedEventArgs(string msg)
        {
            // Type keeps its default value here; check Success before reading Type or Level.
            success = true;
            message = msg;
        }

        /// <summary>
        /// Constructor for failed request.
        /// </summary>
        /// <param name="msg">Return message</param>
        /// <param name="t">Type of error</param>
        /// <param name="l">Level of error</param>
        public RequestEndedEventArgs(string msg, ErrorType t, ErrorLevel l)
        {
            // Success is false for every use of this constructor, whatever level is passed, even
            // Information.
            success = false;
            message = msg;
            type = t;
            level = l;
        }
    }
}
