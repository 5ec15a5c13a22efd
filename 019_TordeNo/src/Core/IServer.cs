/*
 * Server lifecycle contract (try to listen, run, stop and wait) plus a source of statistics
 * snapshots.
 */
using Privito.Communication.Server;
using Privito.Communication.Server.Commands;

namespace TordeNo.Core
{
  public interface IServer
  {
    bool TryStartListen();
    void Run();
    void StopAndWaitForFinished();
  }

  public interface IServerSystem
  {
    StatisticsSnapshot GetSnapshot();
  }
}
