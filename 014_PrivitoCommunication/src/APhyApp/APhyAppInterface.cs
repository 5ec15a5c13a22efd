/*
 * Routes sends and receives for several A-PHY apps, each of which gets its own single-socket
 * interface keyed by process. Send takes the app from the context options and registers it in the
 * nested RoundRobin, which builds the socket interface through InterfaceFactory the first time a
 * process appears. It then forwards the data to that interface. Receive uses the context's app
 * when one is set; otherwise it takes the next registered app in rotation and writes it back into
 * the context. An app can therefore only be polled after something has been sent to it. Close
 * closes every interface registered so far.
 */
using Privito.Common.Platform;
using Privito.Communication.APhy;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privito.Communication.APhyApp
{
   public class APhyAppInterface : IInterface
   {
      private readonly APhyAppPortName _def;
      private RoundRobin _apps;

      public APhyAppInterface( string name )
      {
         _def = new APhyAppPortName( name );
         _apps = new RoundRobin( _def );
      }

      public PortName Definition => _def;
      public InterfaceType Type => InterfaceType.APhyApp;

      public string Name => _def;

      public string Alias => _def;

      public void Send(byte[] buffer, TransportContext context)
      {
         var app = context.Options.APhy.App
                   ?? throw new System.Exception("Can not send data since TransportContext.Options.APhy.App is not set.");

         // Registration is keyed by process, so an app whose process is already known reuses the
         // existing interface, even if its port differs.
         _apps.Add(app);
         _apps.GetInterface(app.Process).Send(buffer, context);
      }

      public byte[] Receive(TransportContext context)
      {
         if ( context == null )
            throw new ArgumentNullException(nameof(context));

         // With no app in the context and nothing ever sent, there is no socket to poll, so an
         // empty array is returned without opening anything.
         if ( !context.Options.APhy.App.HasValue && _apps.Count == 0 )
            return Array.Empty<byte>();

         // The chosen app is stored in the context so the caller can tell which app the returned
         // bytes came from.
         if ( !context.Options.APhy.App.HasValue )
            context.Options.APhy.App = _apps.Round();

         var app = context.Options.APhy.App.Value;
         return _apps.GetInterface(app.Process).Receive(context);
      }

      public void Close()
      {
         foreach ( var app in _apps.GetInterfaces() )
         {
            app.Close();
         }
      }

      public IntPtr GetTransportHandle(CyletraProcIdEnum process)
      {
         // Throws for a process that was never sent to; the handle stays IntPtr.Zero until the
         // single-socket interface has opened its transport.
         return _apps.GetInterface(process).Handle;
      }

      public static IEnumerable<string> GetAvailableNames(ushort[] ports)
      {
         // On Windows there are no names. With no ports there is one loopback name without a port;
         // otherwise there is one loopback name per port.
         if ( PlatformInfo.IsWin )
            return new string[0];

         if ( ports.Length == 0 )
            return new string[] { APhyAppPortName.Create((string)null, "127.0.0.1") };

         return ports.Select(x => (string)APhyAppPortName.Create((string)null, "127.0.0.1", x)).ToArray();
      }

      /// <summary>
      /// Keeps each registered process's interface together with a queue of app ids in registration
      /// order; the queue drives the rotation used by Receive.
      /// </summary>
      private class RoundRobin
      {
         private APhyAppPortName _def;
         private Dictionary<CyletraProcIdEnum, APhyAppSingleSocketInterface> _apps = new Dictionary<CyletraProcIdEnum, APhyAppSingleSocketInterface>();
         private Queue<APhyAppId> _queue = new Queue<APhyAppId>();

         public RoundRobin(APhyAppPortName def)
         {
            _def = def;
         }

         public int Count => _queue.Count;

         public void Add(APhyAppId app)
         {
            if ( !_apps.ContainsKey(app.Process) )
            {
               var name = new APhyAppSingleSocketPortName(app.Process, _def.Host, app.Port);
               var single = (APhyAppSingleSocketInterface)InterfaceFactory.Instance.GetInterface(name);
               _apps[app.Process] = single;
               _queue.Enqueue(app);
            }
         }

         /// <summary>
         /// With queue [A, B, C], this returns A and leaves [B, C, A], so the next call returns B.
         /// An empty queue would make Dequeue throw, which is why Receive checks Count first.
         /// </summary>
         public APhyAppId Round()
         {
            if ( _queue.Count == 1 )
               return _queue.Peek();

            var app = _queue.Dequeue();
            _queue.Enqueue(app);
            return app;
         }

         public APhyAppSingleSocketInterface GetInterface(CyletraProcIdEnum process)
         {
            if ( !_apps.TryGetValue(process, out var single) )
               throw new System.Exception($"There is no interface for process {process}.");

            return single;
         }

         public APhyAppSingleSocketInterface[] GetInterfaces()
         {
            return _apps.Values.ToArray();
         }
      }
   }
}
