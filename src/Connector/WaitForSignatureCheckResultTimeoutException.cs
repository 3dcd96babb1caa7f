/*
 * Carries the configured maximum wait, which the connector puts into the user's timeout message.
 */
using System;

namespace RalnoBex.Connector
{
    class WaitForSignatureCheckResultTimeoutException : Exception
    {
        public TimeSpan Duration { get; }

        public WaitForSignatureCheckResultTimeoutException(TimeSpan duration)
        {
            Duration = duration;
        }
    }
}
