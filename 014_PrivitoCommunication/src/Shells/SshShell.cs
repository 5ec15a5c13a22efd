/*
 * Runs one command per call on a remote host over SSH with password authentication, using SSH.NET.
 * A null password marks the shell as waiting for SetPassword, and Execute refuses to run until one
 * is set.
 */
using System;
using Renci.SshNet;

namespace Privito.Communication.Shells
{
    public class SshShell : IShell
    {
        private string _host;
        private string _user;
        private string _password;

        public SshShell(string host, string user, string password)
        {
            _host = host;
            _user = user;
            _password = password;
        }

        public ShellPlatform Platform => ShellPlatform.Linux;

        public bool IsPasswordExpected => _password == null;

        public void SetPassword(string password)
        {
            _password = password;
        }

        public int Execute(string command, out string result, out string error)
        {
            if (_password == null)
                throw new Exception("SSH password is not set.");

            PasswordAuthenticationMethod pswmethod = new PasswordAuthenticationMethod(_user, _password);
            // Each call connects, runs the command and disconnects, so no connection is kept
            // between commands.
            using (SshClient client = new SshClient(new ConnectionInfo(_host, _user, pswmethod)))
            {
                client.Connect();

                SshCommand output = client.CreateCommand(command);
                output.Execute();

                client.Disconnect();

                result = output.Result;
                error = output.Error;

                // A missing exit status is reported as 0.
                return output.ExitStatus ?? 0;
            }
        }
    }
}
