/*
 * Three transport kinds, with NONE first and so the enum's zero default.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace CydaLio
{
    public enum TransportType
    {
        NONE,
        RIF,
        VCP
    }
}
