// Stand-in for outside libraries whose namespaces the scripts import but none of whose members they use:
// HOTween (Holoville.HOTween, Holoville.HOTween.Core), Prime31's plugins (Prime31, P31RestKit), PaperPlaneTools
// and UnityThreading. A namespace only exists once it holds a type, so each gets one empty internal placeholder.
namespace Holoville.HOTween { internal class NamespacePlaceholder { } }
namespace Holoville.HOTween.Core { internal class NamespacePlaceholder { } }
namespace Prime31 { internal class NamespacePlaceholder { } }
namespace PaperPlaneTools { internal class NamespacePlaceholder { } }
namespace P31RestKit { internal class NamespacePlaceholder { } }
namespace UnityThreading { internal class NamespacePlaceholder { } }
