/*
 * Immutable holder for a parsed monitoring file: the run's duration in seconds, probe interval,
 * whether execution loops, and the ordered parameter definitions.
 */
using System.Collections.Generic;

namespace ValUE.Business.Mon
{
   public class MonFile
   {
      #region constructor

      public MonFile(string filename, uint monitoringDurationSec, double probeInterval, bool loopExecution, List<MonParameterDefinition> definitions)
      {
         Filename = filename;
         MonitoringDurationSec = monitoringDurationSec;
         ProbeInterval = probeInterval;
         LoopExecution = loopExecution;            
         Definitions = definitions;
      }

      #endregion

      #region properties

      public string Filename { get; private set; }

      public uint MonitoringDurationSec { get; private set; }

      /// <summary>
      /// MonFileParser reads this value as an invariant-culture decimal.
      /// </summary>
      public double ProbeInterval { get; private set; }

      public bool LoopExecution { get; private set; }

      public List<MonParameterDefinition> Definitions { get; private set; }

      #endregion
   }
}
