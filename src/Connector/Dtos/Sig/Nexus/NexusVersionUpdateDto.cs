using System;

namespace RalnoBex.Connector.Dtos.Sig.Nexus
{
    /// <summary>
    /// Information über nötige Nexus-Updates
    /// </summary>
    public class NexusVersionUpdateDto
    {
        /// <summary>
        /// Das Datum, wann die verwendete Version ausläuft und sicherheitskritisch ist.
        /// </summary>
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// Ist das Update erforderlich?
        /// </summary>
        public bool UpdateRequired { get; set; }
    }
}
