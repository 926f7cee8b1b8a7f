// Namespaces the code imports without using a type from them; a namespace exists only if it holds a type.
namespace RaldaNo.Sway { internal static class NamespaceMarker { } }
namespace RaldaNo.Ranking { internal static class NamespaceMarker { } }
namespace RaldaNo.Sound { internal static class NamespaceMarker { } }
namespace RaldaNo.Graphic.Effect { internal static class NamespaceMarker { } }
namespace RaldaNo.Graphic.Blur { internal static class NamespaceMarker { } }
namespace RaldaNo.Net.DataStore { internal static class NamespaceMarker { } }
namespace RaldaNo.Network.Packet { internal static class NamespaceMarker { } }
namespace RaldaNo.SocialNetwork { internal static class NamespaceMarker { } }
