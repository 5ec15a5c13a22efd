/*
 * Sends a named command with key=value arguments to a TCP server client and prints the reply. The
 * arguments come from the settings' Args. The frame is sent as JSON, and the parsed response is
 * printed as indented JSON, except for "help", whose Response is printed directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Communication.Server;
using Privito.Communication.Server.Commands;
using Privito.Communication.Server.Tcp;

namespace CydaLio
{
  public class RunServerCommandFeature : Feature
  {
    public string ServerAddress { get; }

    public RunServerCommandFeature(CydaLioApp app, FeatureParameters parameters)
      : base(app, parameters)
    {
      ServerAddress = parameters[ParameterId.ServerAddress];
    }

    public override void Execute()
    {
      // The cast throws InvalidCastException if the client for this address is not a
      // TcpServerClient.
      var client = (TcpServerClient)ServerClients.GetClient(new ServerUri(ServerAddress));
      var commandParameters = new Dictionary<string, string>();
      foreach (var parameter in CydaLioSettings.Current.Args)
      {
        // The text is split on every '=', and joining the rest with no separator drops any inner
        // '=': "a=b=c" stores key "a" with value "bc". An argument without '=' gets an empty
        // value, and a later duplicate key overwrites an earlier one.
        var parts = parameter.Split('=').ToArray();
        commandParameters[parts[0]] = string.Join(string.Empty, parts.Skip(1));
      }

      var command = new ServerCommandFrame(CydaLioSettings.Current.ServerCommand, commandParameters);

      var response = ServerCommandResponse.Parse(client.RunCommand(new ServerCommandContainer(command.ToJson(false))).Payload);

      // The command name is compared after lowercasing, so "HELP" also prints the plain response.
      if (CydaLioSettings.Current.ServerCommand.ToLower() == "help")
      {
        Console.WriteLine(response.Response.ToString());
      }
      else
      {
        Console.WriteLine(response.ToJson(true));
      }
    }   
  }
}
