using Privito.Discovering;

namespace ValUE.Business {
	/// <summary>
	/// Represents a start of the rif logger, 
	/// this can be used as an event that has started on the port
	/// </summary>
	public class RifLoggerStartedEvent {
		/// <summary>
		/// The port identifies which logger started, because several ports may log at once.
		/// </summary>
		public Port Port { get; }
		public RifLoggerStartedEvent(Port port) {
			this.Port = port;
		}
	}
	
	/// <summary>
	/// Represents finish of the rif logger.
	/// </summary>
	public class RifLoggerFinishedEvent{
		public Port Port { get; }

		/// <summary>
		/// Creates an instance of this message
		/// </summary>
		/// <param name="port">Port on which the logger was running</param>
		public RifLoggerFinishedEvent(Port port) {
			this.Port = port;
		}
	}

	/// <summary>
	/// Represents an event with which port has a total of n bytes logged, can be used as a progress reporting tool
	/// </summary>
	public class RifLoggerBytesReadEvent {
		public Port Port { get; }
		/// <summary>
		/// This is a running total since the logger started, not the count for one read.
		/// </summary>
		public int TotalBytesRead { get; }

		/// <summary>
		/// Creates an instance of a class
		/// </summary>
		/// <param name="port">port on which the logger is running</param>
		/// <param name="bytes">total bytes already logged</param>
		public RifLoggerBytesReadEvent(Port port, int bytes) {
			// The port lets listeners match the progress to its logger.
			this.Port = port;
			this.TotalBytesRead = bytes;
		}
	}
}
