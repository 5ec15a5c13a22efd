#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Privito.Communication.Server.Grpc {
  /// <summary>
  ///  Service definition
  /// </summary>
  public static class TordeNoGrpc
  {
    static readonly string __ServiceName = "Privito.Communication.Server.Grpc.TordeNoGrpc";

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Privito.Communication.Server.Grpc.Exchange_Request> __Marshaller_Privito_Communication_Server_Grpc_Exchange_Request = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Privito.Communication.Server.Grpc.Exchange_Request.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Privito.Communication.Server.Grpc.Exchange_Reply> __Marshaller_Privito_Communication_Server_Grpc_Exchange_Reply = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Privito.Communication.Server.Grpc.Exchange_Reply.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Privito.Communication.Server.Grpc.GetPorts_Request> __Marshaller_Privito_Communication_Server_Grpc_GetPorts_Request = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Privito.Communication.Server.Grpc.GetPorts_Request.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Privito.Communication.Server.Grpc.GetPorts_Reply> __Marshaller_Privito_Communication_Server_Grpc_GetPorts_Reply = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Privito.Communication.Server.Grpc.GetPorts_Reply.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Privito.Communication.Server.Grpc.GetConfig_Request> __Marshaller_Privito_Communication_Server_Grpc_GetConfig_Request = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Privito.Communication.Server.Grpc.GetConfig_Request.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Privito.Communication.Server.Grpc.GetConfig_Reply> __Marshaller_Privito_Communication_Server_Grpc_GetConfig_Reply = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Privito.Communication.Server.Grpc.GetConfig_Reply.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Privito.Communication.Server.Grpc.SetConfig_Request> __Marshaller_Privito_Communication_Server_Grpc_SetConfig_Request = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Privito.Communication.Server.Grpc.SetConfig_Request.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Privito.Communication.Server.Grpc.SetConfig_Reply> __Marshaller_Privito_Communication_Server_Grpc_SetConfig_Reply = grpc::Marshallers.Create(__Helper_SerializeMessage, context => __Helper_DeserializeMessage(context, global::Privito.Communication.Server.Grpc.SetConfig_Reply.Parser));

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Privito.Communication.Server.Grpc.Exchange_Request, global::Privito.Communication.Server.Grpc.Exchange_Reply> __Method_Exchange = new grpc::Method<global::Privito.Communication.Server.Grpc.Exchange_Request, global::Privito.Communication.Server.Grpc.Exchange_Reply>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Exchange",
        __Marshaller_Privito_Communication_Server_Grpc_Exchange_Request,
        __Marshaller_Privito_Communication_Server_Grpc_Exchange_Reply);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Privito.Communication.Server.Grpc.GetPorts_Request, global::Privito.Communication.Server.Grpc.GetPorts_Reply> __Method_GetPorts = new grpc::Method<global::Privito.Communication.Server.Grpc.GetPorts_Request, global::Privito.Communication.Server.Grpc.GetPorts_Reply>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetPorts",
        __Marshaller_Privito_Communication_Server_Grpc_GetPorts_Request,
        __Marshaller_Privito_Communication_Server_Grpc_GetPorts_Reply);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Privito.Communication.Server.Grpc.GetConfig_Request, global::Privito.Communication.Server.Grpc.GetConfig_Reply> __Method_GetConfig = new grpc::Method<global::Privito.Communication.Server.Grpc.GetConfig_Request, global::Privito.Communication.Server.Grpc.GetConfig_Reply>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetConfig",
        __Marshaller_Privito_Communication_Server_Grpc_GetConfig_Request,
        __Marshaller_Privito_Communication_Server_Grpc_GetConfig_Reply);

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Privito.Communication.Server.Grpc.SetConfig_Request, global::Privito.Communication.Server.Grpc.SetConfig_Reply> __Method_SetConfig = new grpc::Method<global::Privito.Communication.Server.Grpc.SetConfig_Request, global::Privito.Communication.Server.Grpc.SetConfig_Reply>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetConfig",
        __Marshaller_Privito_Communication_Server_Grpc_SetConfig_Request,
        __Marshaller_Privito_Communication_Server_Grpc_SetConfig_Reply);

    /// <summary>Descriptor for this service.</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      get { return global::Privito.Communication.Server.Grpc.TordeNoGrpcReflection.Descriptor.Services[0]; }
    }

    /// <summary>Client for TordeNoGrpc</summary>
    public class TordeNoGrpcClient : grpc::ClientBase<TordeNoGrpcClient>
    {
      /// <summary>Creates a new client for TordeNoGrpc</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public TordeNoGrpcClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for TordeNoGrpc that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public TordeNoGrpcClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected TordeNoGrpcClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected TordeNoGrpcClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Privito.Communication.Server.Grpc.Exchange_Reply Exchange(global::Privito.Communication.Server.Grpc.Exchange_Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Exchange(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Privito.Communication.Server.Grpc.Exchange_Reply Exchange(global::Privito.Communication.Server.Grpc.Exchange_Request request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Exchange, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Privito.Communication.Server.Grpc.Exchange_Reply> ExchangeAsync(global::Privito.Communication.Server.Grpc.Exchange_Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ExchangeAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Privito.Communication.Server.Grpc.Exchange_Reply> ExchangeAsync(global::Privito.Communication.Server.Grpc.Exchange_Request request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Exchange, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Privito.Communication.Server.Grpc.GetPorts_Reply GetPorts(global::Privito.Communication.Server.Grpc.GetPorts_Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPorts(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Privito.Communication.Server.Grpc.GetPorts_Reply GetPorts(global::Privito.Communication.Server.Grpc.GetPorts_Request request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetPorts, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Privito.Communication.Server.Grpc.GetPorts_Reply> GetPortsAsync(global::Privito.Communication.Server.Grpc.GetPorts_Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetPortsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Privito.Communication.Server.Grpc.GetPorts_Reply> GetPortsAsync(global::Privito.Communication.Server.Grpc.GetPorts_Request request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetPorts, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Privito.Communication.Server.Grpc.GetConfig_Reply GetConfig(global::Privito.Communication.Server.Grpc.GetConfig_Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetConfig(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Privito.Communication.Server.Grpc.GetConfig_Reply GetConfig(global::Privito.Communication.Server.Grpc.GetConfig_Request request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetConfig, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Privito.Communication.Server.Grpc.GetConfig_Reply> GetConfigAsync(global::Privito.Communication.Server.Grpc.GetConfig_Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetConfigAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Privito.Communication.Server.Grpc.GetConfig_Reply> GetConfigAsync(global::Privito.Communication.Server.Grpc.GetConfig_Request request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetConfig, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Privito.Communication.Server.Grpc.SetConfig_Reply SetConfig(global::Privito.Communication.Server.Grpc.SetConfig_Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetConfig(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual global::Privito.Communication.Server.Grpc.SetConfig_Reply SetConfig(global::Privito.Communication.Server.Grpc.SetConfig_Request request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SetConfig, null, options, request);
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Privito.Communication.Server.Grpc.SetConfig_Reply> SetConfigAsync(global::Privito.Communication.Server.Grpc.SetConfig_Request request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetConfigAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      public virtual grpc::AsyncUnaryCall<global::Privito.Communication.Server.Grpc.SetConfig_Reply> SetConfigAsync(global::Privito.Communication.Server.Grpc.SetConfig_Request request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SetConfig, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
      protected override TordeNoGrpcClient NewInstance(ClientBaseConfiguration configuration)
      {
        return new TordeNoGrpcClient(configuration);
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static void __Helper_SerializeMessage(global::Google.Protobuf.IMessage message, grpc::SerializationContext context)
    {
      #if !GRPC_DISABLE_UNSAFE_BUFFER_SERIALIZATION
      if (message is global::Google.Protobuf.IBufferMessage)
      {
        context.SetPayloadLength(message.CalculateSize());
        global::Google.Protobuf.MessageExtensions.WriteTo(message, context.GetBufferWriter());
        context.Complete();
        return;
      }
      #endif
      context.Complete(global::Google.Protobuf.MessageExtensions.ToByteArray(message));
    }

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static class __Helper_MessageCache<T>
    {
      public static readonly bool IsBufferMessage = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::Google.Protobuf.IBufferMessage)).IsAssignableFrom(typeof(T));
    }

    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static T __Helper_DeserializeMessage<T>(grpc::DeserializationContext context, global::Google.Protobuf.MessageParser<T> parser) where T : global::Google.Protobuf.IMessage<T>
    {
      #if !GRPC_DISABLE_UNSAFE_BUFFER_SERIALIZATION
      if (__Helper_MessageCache<T>.IsBufferMessage)
      {
        return parser.ParseFrom(context.PayloadAsReadOnlySequence());
      }
      #endif
      return parser.ParseFrom(context.PayloadAsNewBuffer());
    }
  }
}
#endregion
