/*
 * Keeps one shared set of terminal session port names and mirrors each add or remove into the
 * persisted settings as strings. RestoreFromSettings rebuilds the set from those stored strings.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Communication;
using ValUE.Common.Settings;

namespace ValUE.Business
{
	public class APhyAcmpOverTerminalManager
	{
		private static readonly APhyAcmpOverTerminalManager _instance = new APhyAcmpOverTerminalManager();

		private HashSet<AcmpOverTerminalAPhyHostPortName> _sessions = new HashSet<AcmpOverTerminalAPhyHostPortName>();

		public static APhyAcmpOverTerminalManager Instance { get { return _instance; } }

		public static bool IsSupported { get { return false; } }

		private APhyAcmpOverTerminalManager()
		{
		}

		public bool ContainsSerialName(string serial)
		{
			return _sessions.Any(x => x.SerialName == serial);
		}

		public void Add(AcmpOverTerminalAPhyHostPortName session)
		{
			_sessions.Add(session);
			// The settings are written even if the set already held this session, because the
			// result of the HashSet add is not checked.
			ValUESettings.AddAPhyAcmpOverTerminalSession((string)session);
		}

		public void Remove(AcmpOverTerminalAPhyHostPortName session)
		{
			_sessions.Remove(session);
			ValUESettings.RemoveAPhyAcmpOverTerminalSession((string)session);
			// Removing a session also releases its port from the local port host, not just from
			// the set and settings.
			LocalPortHost.Instance.RemovePort(session);
		}

		public IEnumerable<AcmpOverTerminalAPhyHostPortName> GetSessions()
		{
			// Returns a copy, so callers can loop over it while sessions are added or removed.
			return _sessions.ToArray();
		}

		public void RestoreFromSettings()
		{
			foreach (var portName in ValUESettings.APhyAcmpOverTerminalSessions
				.Select(x =>
				{
					// Stored strings that fail to parse are dropped instead of stopping the
					// restore. Valid ones go only into the set and are not written back to
					// settings.
					if (!AcmpOverTerminalAPhyHostPortName.TryCreate(x, out var name))
					{
						return null;
					}
					return name;
				})
				.Where(x => x != null))
			{
				_sessions.Add(portName);
			}
		}
	}
}
