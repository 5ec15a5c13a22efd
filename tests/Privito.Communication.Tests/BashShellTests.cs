/*
 * Runs a command that writes 200000 bytes to standard error before its standard output. It checks
 * that the command ends within ten seconds with both streams fully captured.
 */
using System.Threading.Tasks;
using Privito.Communication.Shells;

namespace Privito.Communication.Tests;

public class BashShellTests
{
    [Fact]
    public void ErrorOutputPastThePipeBufferDoesNotStallTheCommand()
    {
        var run = Task.Run(() =>
        {
            var exitCode = new BashShell().Execute("head -c 200000 /dev/zero >&2; echo done", out var result, out var error);
            return (exitCode, result, error);
        });

        // Running on a task lets a hang fail the test instead of blocking it.
        Assert.True(run.Wait(10000), "the command did not end");
        Assert.Equal((0, "done\n", 200000), (run.Result.exitCode, run.Result.result, run.Result.error.Length));
    }
}
