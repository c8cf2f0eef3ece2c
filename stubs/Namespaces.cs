// Stand-ins for outside namespaces that the game's scripts name only in `using` lines: no type of theirs
// is used. A namespace is seen from another assembly only through a type in it, hence one internal
// marker type each.
namespace P31RestKit { internal static class NamespaceMarker { } }
namespace P31RestKit.Networking.JSON { internal static class NamespaceMarker { } }
namespace BitmapFontRenderer { internal static class NamespaceMarker { } }
namespace SkillEditor { internal static class NamespaceMarker { } }
namespace UnityUtils { internal static class NamespaceMarker { } }
namespace UIBarExtension { internal static class NamespaceMarker { } }
namespace Holoville.HOTween.Plugins.Core { internal static class NamespaceMarker { } }
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
namespace UnityEngine.AI { internal static class NamespaceMarker { } }
namespace UnityEngine.Experimental.PlayerLoop { internal static class NamespaceMarker { } }
namespace GooglePlayGames.BasicApi { internal static class NamespaceMarker { } }
namespace Live2D.Cubism.Core { internal static class NamespaceMarker { } }
namespace Live2D.Cubism.Framework.MouthMovement { internal static class NamespaceMarker { } }
namespace Live2D.Cubism.Framework.Motion { internal static class NamespaceMarker { } }
namespace Live2D.Presentation { internal static class NamespaceMarker { } }
namespace Live2DUnity { internal static class NamespaceMarker { } }
namespace DragonBones { internal static class NamespaceMarker { } }
namespace FullSerializer { internal static class NamespaceMarker { } }
namespace Boomlagoon.JSON { internal static class NamespaceMarker { } }
namespace B83.Image.NGIF { internal static class NamespaceMarker { } }
namespace B3.Inventory { internal static class NamespaceMarker { } }
namespace MiniJSON { internal static class NamespaceMarker { } }
namespace OrbCreationExtensions { internal static class NamespaceMarker { } }
namespace Envr { internal static class NamespaceMarker { } }
namespace Race.User.Logic { internal static class NamespaceMarker { } }
namespace Ankoku.ST.Model { internal static class NamespaceMarker { } }
namespace Rukkhadevata { internal static class NamespaceMarker { } }
namespace Scm.Common.Packet { internal static class NamespaceMarker { } }
namespace y3unity.MasterData { internal static class NamespaceMarker { } }
namespace y3unity.UserData { internal static class NamespaceMarker { } }
