using Privito.Abstractions;

namespace ValUE.Business.LinkMonitoring
{
    /// <summary>
    /// Represents source pin, action and output pin towards GPIO4 interface - which consolidates link monitoring and reset forcing.
    /// </summary>
    public class LinkMonitorConfiguration
    {
        /// <summary>
        /// Gets/Sets the glag of assert if error interrupt occured
        /// </summary>
        public bool AssertIfError { get; set; }
        /// <summary>
        /// Gets/Sets a flag of assert if lost lock interrupt occured
        /// </summary>
        public bool AssertIfLost { get; set; }
        /// <summary>
        /// Gets/Sets a flag of assert if external data went back to fiber buffer (not valid in AVB)
        /// </summary>
        public bool AssertIfRetransmission { get; set; }

        /// <summary>
        /// Gets/Sets the output source code according to EPinValue enum
        /// </summary>
        public byte ErrorPinSourceCode { get; set; }

        /// <summary>
        /// Gets/Sets the output type of GPIO4
        /// </summary>
        public ErrorPinOutputType ErrorPinOutputType { get; set; }
    }
}
