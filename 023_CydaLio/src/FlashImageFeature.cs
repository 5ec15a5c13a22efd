/*
 * Base for image operations (erase, burn, verify, load, write) that maps the command to a display
 * name and reports progress on the console. OnProgressChanged rewrites one line with the
 * percentage. OnProgressChangedEx prints a new status line whenever the step text changes, and it
 * keeps the last step in _currentLoadStep.
 */
using System;

namespace CydaLio
{
  public abstract class FlashImageFeature : Feature
  {
    protected ImageBarebone Image { get; set; }

    protected string ImageFileName { get; set; }

    protected uint? BankNumber { get; set; }

    string _currentLoadStep = string.Empty;

    public FlashImageFeature(CydaLioApp app, FeatureParameters parameters) : base(app, parameters) { }

    public string OperationName
    {
      get
      {
        switch (Command)
        {
          case CommandId.VcpErase:
          case CommandId.VcpEraseSmart:
          case CommandId.APhyErase:
            return "ERASE";
    

          case CommandId.VcpBurn:
          case CommandId.VcpBurnSmart:
          case CommandId.APhyBurn:
            return "BURN";
    

          case CommandId.VcpVerify:
          case CommandId.APhyVerify:
          case CommandId.AcmpVerify:
            return "VERIFY";

          
          case CommandId.VcpLoad:
          case CommandId.APhyLoad:
            return "LOAD";

          case CommandId.IramWrite:
            return "WRITE";
        }

        // Commands outside the listed cases have no operation name and are rejected.
        throw new ArgumentException($"Unsupported command '{Command}'.");
      }
    }

    protected void OnProgressChanged(int progress, string step = null)
    {     
      // The step argument is ignored, and the leading "\r" makes each call overwrite the previous
      // percentage on the same line.
      Console.Write("\r{0}%", progress);
    }
    protected void OnProgressChangedEx(int progress, string step)
    {
      // _currentLoadStep starts empty, so the first non-empty step always prints its status
      // header.
      if (step != _currentLoadStep)
      {
        Console.WriteLine();
        Console.WriteLine("\rOperation status: '" + step + "'.");
        _currentLoadStep = step;
      }

      Console.Write($"\rCompleted: {progress}%");
    }
  }
}
