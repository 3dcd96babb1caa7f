/*
 * JSON shapes exchanged with the server. The abstract base for initialization responses carries
 * optional update information, which lists available versions and a recommended downgrade. Further
 * shapes carry a server error with its error list, an anonymous telemetry code and message, a
 * client error with a fatal flag, and a version mismatch with an install link.
 */
using System;
using System.Collections.Generic;

namespace RalnoBex.Connector.Dtos
{

    /// <summary>
    /// Abstract, so a response is deserialized into a concrete subclass such as the signature or
    /// print initialization types.
    /// </summary>
    public abstract class ClientInitializationDto
    {
        public ClientUpdateDto? Update { get; set; }
    }

    public class ClientUpdateDto
    {
        public List<ClientVersionDto>? AvailableUpdates { get; set; }
        public ClientVersionDto RecommendedDowngrade { get; set; }
    }

    public class ClientVersionDto
    {
        public Uri? Link { get; set; }
        public string? Notes { get; set; }
        public string? SemVersion { get; set; }
        public string? VersionString { get; set; }
    }

    public class ServerErrorDto
    {
        public string? Message { get; set; }
        public List<string>? Errors { get; set; }
        public string? CorrelationId { get; set; }
    }

    public class TelemetricMessageDto
    {
        public string? Code { get; set; }
        public string? Message { get; set; }
    }

    public class ClientErrorDto
    {
        public string? Message { get; set; }
        public string? Assemblies { get; set; }
        public bool Fatal { get; set; }
    }

    public class IncompatibleClientVersionDto
    {
        public string? FoundVersion { get; set; }
        public string? RequiredVersion { get; set; }
        public Uri? InstallLink { get; set; }
    }

}
