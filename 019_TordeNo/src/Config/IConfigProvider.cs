/*
 * Contract for a configuration source. It builds from a file, accepts overrides from a frame or a
 * key-value map, validates, and raises ConfigChanged. The builder methods return IConfigProvider,
 * so calls can be chained.
 */
using System;
using System.Collections.Generic;
using Privito.Communication.Server;

namespace TordeNo.Config
{
  public interface IConfigProvider
  {
    TordeNoConfig Config { get; set; }

    ServerAddress ActiveServerAddress { get; set; }

    event EventHandler ConfigChanged;

    IConfigProvider Override(ConfigFrame frame);
    IConfigProvider Override(IDictionary<string, string> content);

    IConfigProvider Build(string file);
    IConfigProvider Validate();
  }
}
