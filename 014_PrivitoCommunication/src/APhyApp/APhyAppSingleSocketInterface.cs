/*
 * Owns one native app-transport handle for a single process and port, both taken from the port
 * name given to the constructor. Send and Receive open the handle lazily through APhySdk on first
 * use. Close destroys it and resets the field, so a later call opens a new one. Every native
 * status passes through ValidateStatusCode, which throws with the app, the function name and the
 * status flags. Send refuses contexts that name a different app.
 */
using Privito.Common;
using Privito.Communication.APhy;
using System;
using System.Linq;

namespace Privito.Communication.APhyApp
{
   public class APhyAppSingleSocketInterface : IInterface
   {
      /// <summary>
      /// Capacity of the buffer each Receive passes to the native call.
      /// </summary>
      private const uint DATA_BUFFER_SIZE = 4096 + 8;

      private readonly APhyAppSingleSocketPortName _def;
      private readonly APhyAppId _app;
      private IntPtr _transport = IntPtr.Zero;

      public APhyAppSingleSocketInterface( string name )
      {
         _def = new APhyAppSingleSocketPortName( name );
         _app = new APhyAppId() { Process = _def.Process, Port = _def.Port };
      }

      public IntPtr Handle => _transport;
      public PortName Definition => _def;
      public InterfaceType Type => InterfaceType.APhyApp;

      public string Name => _def;

      public string Alias => _def;
      public void Send(byte[] request, TransportContext context)
      {
         // If the context names no app, the lifted comparison also counts as a mismatch, so Send
         // throws then too.
         if ( _app != context.Options.APhy.App )
            throw new System.Exception($"{nameof(APhyAppSingleSocketInterface)} app {_app} does not match request app {context.Options.APhy.App}.");

         LazyOpen();         
         var sent = APhySdk.app_transport_send(_transport, request, (uint)request.Length);
         ValidateStatusCode(nameof(APhySdk.app_transport_send), sent);

         Logs.Get(Name).Trace($"Sent     >>>> Handle: {_transport}, Data: {Common.HexString.ToHex(request)}, Length: {request.Length}.");
      }

      public byte[] Receive(TransportContext context)
      {
         LazyOpen();
         // As APhyAppInterface does, the app is written back into a context that names none, so
         // the caller can tell which app an unsolicited event came from.
         context.Options.APhy.App ??= _app;

         // A new buffer is allocated on every call; the native call reports in responseLength how
         // many bytes it filled.
         var response = new byte[DATA_BUFFER_SIZE];
         var responseLength = 0u;
         var timeout = CommunicationOptions.APhyAppSocketPollTimeout;
         var receive = APhySdk.app_transport_receive(_transport, response, (uint)response.Length, ref responseLength, timeout);

         ValidateStatusCode(nameof(APhySdk.app_transport_receive), receive);

         // A successful receive that reports zero bytes yields an empty array, the same result
         // APhyAppInterface gives when it has no app to poll.
         if ( responseLength == 0u )
            return Array.Empty<byte>();

         var output = new byte[responseLength];
         // Copies only the reported bytes out of the larger buffer.
         System.Buffer.BlockCopy(response, 0, output, 0, (int)responseLength);

         Logs.Get(Name).Trace($"Received <<<< Handle: {_transport}, Data: {Common.HexString.ToHex(output)}, Length: {output.Length}.");

         return output;
      }

      public void Close()
      {
         if ( _transport != IntPtr.Zero )
         {
            var destroy = APhySdk.app_transport_destroy(_transport);
            // The handle is cleared before the status is checked, so even a failed destroy leaves
            // the interface closed, and the next call opens a fresh transport.
            _transport = IntPtr.Zero;
            ValidateStatusCode(nameof(APhySdk.app_transport_destroy), destroy);
            Logs.Get(Name).Trace($"App transport {_app} destroyed.");
         }
      }

      private void LazyOpen()
      {
         if ( _transport == IntPtr.Zero )
         {
            var code = AppTransportStatusEnum.APP_TRANSPORT_SUCCESS;
            var remoteIp = _def.Host;

            // Remote hosts are resolved through DNS to an IP string; a local host string is passed
            // on unchanged.
            if ( _def.IsSocketRemote )
            {
               remoteIp = DnsResolver.ResolveIPAddressLazy( _def.Host ).Value.ToString();
            }

            _transport = APhySdk.app_transport_get_or_create(remoteIp, 0, _app.Port, ref code);
            ValidateStatusCode(nameof(APhySdk.app_transport_get_or_create), code);
            Logs.Get(Name).Trace($"App transport {_app} created.");
         }
      }

      private void ValidateStatusCode(string function, AppTransportStatusEnum code)
      {
         if ( code != AppTransportStatusEnum.APP_TRANSPORT_SUCCESS )
         {
            // Lists every non-zero status flag, so the exception shows the hex value followed by
            // names joined with "|".
            var codes = code.GetFlags().Where(x => (uint)x != 0).ToArray();
            var error = string.Format("0x{0:X} - {1}", code, string.Join("|", codes));
            throw new System.Exception($"App transport {_app} function '{function}' failed - {error}.");
         }
      }

      

   }
}
