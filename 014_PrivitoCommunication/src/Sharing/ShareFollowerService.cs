/*
 * Runs a background loop that serves a share session. It polls the client for requests queued in
 * the session, runs each one on a local transport, and reports the response or the exception back
 * through the client. The loop starts in the constructor and ends through Stop. Failures to pop,
 * run or report an exchange are caught, so one failing exchange does not end the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Privito.Communication.Sharing
{
	public class ShareFollowerService
	{
		private Task _task;

		public ShareUri Uri { get; }

		public IShareClient Client { get; }

		private CancellationTokenSource _cts = new CancellationTokenSource();

		public ShareFollowerService(ShareUri uri, IShareClient client)
		{
			Uri = uri;
			Client = client;
			// Uri and Client are assigned first because the worker reads them as soon as it
			// starts.
			_task = Task.Run(() => Worker(_cts.Token));
		}

		public void Stop()
		{
			_cts.Cancel();
			// Cancellation is checked only between polls, so Stop can block for up to one polling
			// delay plus any exchange in progress.
			_task.Wait();
		}

		private void Worker(CancellationToken cancel)
		{
			while (!cancel.IsCancellationRequested)
			{
				ShareExchangeInfo exchange = null;

				try
				{
					exchange = Client.PopExchange(Uri.SessionId, CommunicationOptions.ShareFollowerPollingDelay);
				}
				catch (Exception ex)
				{
					Logs.Default.Warn($"Failed to pop share service exchange ({Uri}).", ex);
				}

				if (exchange != null)
				{
					byte[] response = null;
					Exception error = null;

					try
					{
						response = RunExchange(exchange);
					}
					catch (Exception ex)
					{
						error = ex;
					}

					try
					{
						Client.UpdateExchange(exchange.Id, response, error);
					}
					catch (Exception ex)
					{
						Logs.Default.Warn($"Failed to update share service exchange ({Uri}).", ex);
					}
				}
			}
		}

		private byte[] RunExchange(ShareExchangeInfo exchange)
		{
			var port = PortName.Create(exchange.Port);
			var transportProtocol = ShareUtils.ToTransportProtocol(ShareUtils.ParseProtocol(exchange.Protocol), port.Interface);
			var portTransport = TransportHub.GetOrCreate(port);
			ITransport transport = portTransport.GetTransport(transportProtocol);

			var context = TransportContext
				.Create(options =>
				{
					options.ExpectedResponseLength = exchange.ExpectedResponseLength;
					options.PassThrough = true;
					options.Vcp.PayloadType = Privito.Communication.Vcp.VcpTransportPayloadType.VcpFrame;
				})
				.ApplyCommunicationOptions(transport.PortDefinition);

			return transport.Exchange(exchange.Request, context);
		}
	}
}
