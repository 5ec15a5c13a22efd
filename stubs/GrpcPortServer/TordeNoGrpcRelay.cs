// Stands in for the TordeNoGrpc service of the remote https port server (014
// src/Server/Grpc/TordeNoGrpc.proto): every call is answered by the TordeNo behind it.
using System;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using Privito.Communication;
using Privito.Communication.Server;
using Privito.Communication.Server.Grpc;

namespace GrpcPortServer
{
    // Grpc.AspNetCore binds the virtual methods declared by the type that carries the attribute.
    [BindServiceMethod(typeof(TordeNoGrpcRelay), nameof(BindService))]
    public class TordeNoGrpcRelay
    {
        private readonly IServerClient _tordeNo;

        public TordeNoGrpcRelay(IServerClient tordeNo)
        {
            _tordeNo = tordeNo;
        }

        public virtual Task<Exchange_Reply> Exchange(Exchange_Request request, ServerCallContext context)
        {
            return Task.Run(() => new Exchange_Reply
            {
                Payload = ByteString.CopyFrom(_tordeNo.Exchange(
                    request.Version,
                    request.Port,
                    request.Protocol,
                    request.Payload.ToByteArray(),
                    request.HasErl ? request.Erl : null,
                    request.HasRate ? request.Rate : null)),
            });
        }

        public virtual Task<GetPorts_Reply> GetPorts(GetPorts_Request request, ServerCallContext context)
        {
            return Task.Run(() =>
            {
                // An empty type asks for the ports of every type (GrpcServerClient.GetAllPorts).
                var ports = request.Type == string.Empty
                    ? _tordeNo.GetAllPorts()
                    : _tordeNo.GetPorts((InterfaceType)Enum.Parse(typeof(InterfaceType), request.Type, ignoreCase: true));
                var reply = new GetPorts_Reply();
                reply.Ports.Add(ports.Select(x => new PortItem { Name = x.Name, Description = x.Description ?? string.Empty }));
                return reply;
            });
        }

        public virtual Task<GetConfig_Reply> GetConfig(GetConfig_Request request, ServerCallContext context)
        {
            return Task.Run(() =>
            {
                var reply = new GetConfig_Reply { Version = _tordeNo.Version.ToString() };
                reply.Settings.Add(_tordeNo.GetSettings());
                return reply;
            });
        }

        public virtual Task<SetConfig_Reply> SetConfig(SetConfig_Request request, ServerCallContext context)
        {
            return Task.Run(() =>
            {
                var reply = new SetConfig_Reply();
                reply.Settings.Add(_tordeNo.SetSettings(request.Settings.ToDictionary(x => x.Key, x => x.Value)));
                return reply;
            });
        }

        /// <summary>
        /// The binding that generated server code would hold: the service and method names come
        /// from the project's .proto (TordeNoGrpc.Descriptor), the messages are 014's.
        /// </summary>
        public static void BindService(ServiceBinderBase binder, TordeNoGrpcRelay service)
        {
            binder.AddMethod(Method<Exchange_Request, Exchange_Reply>("Exchange", Exchange_Request.Parser, Exchange_Reply.Parser), service == null ? null : new UnaryServerMethod<Exchange_Request, Exchange_Reply>(service.Exchange));
            binder.AddMethod(Method<GetPorts_Request, GetPorts_Reply>("GetPorts", GetPorts_Request.Parser, GetPorts_Reply.Parser), service == null ? null : new UnaryServerMethod<GetPorts_Request, GetPorts_Reply>(service.GetPorts));
            binder.AddMethod(Method<GetConfig_Request, GetConfig_Reply>("GetConfig", GetConfig_Request.Parser, GetConfig_Reply.Parser), service == null ? null : new UnaryServerMethod<GetConfig_Request, GetConfig_Reply>(service.GetConfig));
            binder.AddMethod(Method<SetConfig_Request, SetConfig_Reply>("SetConfig", SetConfig_Request.Parser, SetConfig_Reply.Parser), service == null ? null : new UnaryServerMethod<SetConfig_Request, SetConfig_Reply>(service.SetConfig));
        }

        private static Method<TRequest, TReply> Method<TRequest, TReply>(string name, MessageParser<TRequest> request, MessageParser<TReply> reply)
            where TRequest : class, IMessage<TRequest>
            where TReply : class, IMessage<TReply>
        {
            var method = TordeNoGrpc.Descriptor.FindMethodByName(name);
            return new Method<TRequest, TReply>(
                MethodType.Unary,
                TordeNoGrpc.Descriptor.FullName,
                method.Name,
                Marshallers.Create<TRequest>(x => x.ToByteArray(), request.ParseFrom),
                Marshallers.Create<TReply>(x => x.ToByteArray(), reply.ParseFrom));
        }
    }
}
