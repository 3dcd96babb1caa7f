/*
 * Handle and result of the server's asynchronous signature check: where to poll, where to finish,
 * and the maximum wait; only PENDING keeps the connector polling.
 */
using System;

namespace RalnoBex.Connector.Dtos.Sig
{
    public class SignatureCheckDto
    {

        public Uri GetCheckResultURL { get; set; }

        public Uri PostFinishProcessURL { get; set; }

        public long ExpectResultWithinSeconds { get; set; }
    }

    public class SignatureCheckResultDto
    {
        public SignatureCheckStatus Status { get; set; }

        public string FailMessage { get; set; }
    }

    public enum SignatureCheckStatus
    {
        PENDING,
        ERROR,
        INVALID,
        VALID
    }
}
