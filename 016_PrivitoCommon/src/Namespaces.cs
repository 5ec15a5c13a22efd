// Namespaces that other parts import with `using` but that hold no type of their own yet.
// A namespace exists only through a type, so each gets one internal marker type.
namespace Privito.Common.Processes { internal static class NamespaceMarker { } }
namespace Privito.Common.Enums { internal static class NamespaceMarker { } }
namespace Privito.Common.Log.Messages { internal static class NamespaceMarker { } }
namespace Privito.Common.Extensions { internal static class NamespaceMarker { } }
namespace Privito.Common.Units { internal static class NamespaceMarker { } }
namespace Privito.Common.Units.Optics { internal static class NamespaceMarker { } }
namespace Privito.Common.Interfaces { internal static class NamespaceMarker { } }
namespace Privito.Common.Database { internal static class NamespaceMarker { } }
namespace Privito.Common.Attributes { internal static class NamespaceMarker { } }
namespace Privito.Common.Resources { internal static class NamespaceMarker { } }
