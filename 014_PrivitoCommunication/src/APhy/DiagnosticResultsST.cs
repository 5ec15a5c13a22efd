/*
 * Sequential result record: an int-sized detection type, then two doubles for distance estimate
 * and crosstalk noise.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

[StructLayout(LayoutKind.Sequential)]
public struct DiagnosticResultsST
{
    public DetectionTypeEnum detType;
    public double problemDistEst;
    public double crossTalkNoise;
}
