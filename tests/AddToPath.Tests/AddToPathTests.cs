/*
 * Runs the net48 AddToPath tool under Mono and checks its printed paths for a normal call and its
 * usage text for a single argument.
 */
using Tests.Shared;

namespace AddToPath.Tests
{
    public class AddToPathTests
    {
        const string Exe = "001_AddToPath/bin/Debug/net48/AddToPath.exe";

        [Fact]
        public void NewFolderIsPrintedFirstInTheNewPath()
        {
            var (code, output) = Mono.Run(Exe, "old", "/opt/x");
            Assert.Equal(0, code);
            Assert.Contains("Old path:", output);
            // Carriage returns are removed first, so the check holds whether the tool ends its
            // lines with \r\n or \n.
            Assert.Contains("New path:\n/opt/x", output.Replace("\r", ""));
        }

        [Fact]
        public void WrongArgumentCountPrintsUsage()
        {
            var (_, output) = Mono.Run(Exe, "only-one");
            Assert.Contains("PathToDel PathToAdd", output);
        }
    }
}
