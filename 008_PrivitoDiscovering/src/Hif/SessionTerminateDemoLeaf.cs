/*
 * Builds a terminate request that names the session by MAC, TGroup and session id. It uses
 * SessionTerminateLeaf's address but carries a longer payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privito.Communication;
using Privito.Communication.Utils;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class SessionTerminateDemoLeaf : Leaf
    {
        public SessionTerminateDemoLeaf(MacAddress mac, UInt16 tgroup, byte sid)
            : base((LeafAddress)LeafAddresses.SessionTerminate)
        {
            var data = new List<byte>();
            data.AddRange(mac.Bytes);
            data.AddRange(Packer.GetBytes(tgroup));
            data.Add(sid);

            Data = data.ToArray();
        }
    }
}
