// Stand-in for namespaces the game only imports (DoozyUI, Coffee.UIExtensions, BehaviorDesigner.Runtime.Tasks,
// UnityEngine.UI, UnityEngine.Playables, UnityEngine.Rendering): one internal placeholder each so the namespace exists.
namespace DoozyUI { internal static class Placeholder { } }
namespace Coffee.UIExtensions { internal static class Placeholder { } }
namespace BehaviorDesigner.Runtime.Tasks { internal static class Placeholder { } }
namespace UnityEngine.UI { internal static class Placeholder { } }
namespace UnityEngine.Playables { internal static class Placeholder { } }
namespace UnityEngine.Rendering { internal static class Placeholder { } }
