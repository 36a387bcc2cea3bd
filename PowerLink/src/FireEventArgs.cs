using System;

namespace PowerLink
{
    /// <summary>
    /// Event arguments passed to an event handler.
    /// </summary>
    public class FireEventArgs : EventArgs
    {
        /// <summary>
        /// Communication status handed to the event handler.
        /// </summary>
        public CommStatus ErrorType;

        public FireEventArgs(CommStatus err)
        {
            ErrorType = err;
        }
    }
}
