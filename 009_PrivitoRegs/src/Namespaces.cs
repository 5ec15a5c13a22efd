// Namespaces that other parts import with `using` but that hold no type of their own yet.
// A namespace exists only through a type, so each gets one internal marker type.
namespace Privito.Regs.Hif { internal static class NamespaceMarker { } }
namespace Privito.Regs.Protocol.Avc { internal static class NamespaceMarker { } }
namespace Privito.Regs.Protocol.APhy { internal static class NamespaceMarker { } }
namespace Privito.Regs.APhy { internal static class NamespaceMarker { } }
namespace Privito.Regs.Apb { internal static class NamespaceMarker { } }
namespace Privito.Regs.Common { internal static class NamespaceMarker { } }
namespace Privito.Regs.Processing { internal static class NamespaceMarker { } }
