namespace Privito.Helpers {
  /// <summary>
  /// The host a proxied HostConnection stands for. Only its presence is tested (IsProxyMode).
  /// </summary>
  public interface IHostConnection {
  }
}
