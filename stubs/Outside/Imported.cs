// Stand-in for libraries that src/ only imports with `using` (Spine runtime, DOTween, BezierSolution, Prime31,
// com.ixdenia, SimpleJSON, SimpleDB, MiniJSON, and AWS namespaces never called): a namespace needs one type to exist.
namespace Spine { public class Event { } }
namespace Spine.Unity { internal static class NamespaceMarker { } }
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace BezierSolution { internal static class NamespaceMarker { } }
namespace Prime31 { internal static class NamespaceMarker { } }
namespace com.ixdenia { internal static class NamespaceMarker { } }
namespace SimpleJSON { internal static class NamespaceMarker { } }
namespace SimpleDB { internal static class NamespaceMarker { } }
namespace ThirdParty.MiniJSON { internal static class NamespaceMarker { } }
namespace Amazon.S3.Util { internal static class NamespaceMarker { } }
namespace Amazon.S3.Model { internal static class NamespaceMarker { } }
namespace Amazon.DynamoDBv2.DocumentModel { internal static class NamespaceMarker { } }
