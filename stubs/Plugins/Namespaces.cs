// Stand-in for namespaces of studio and third-party libraries that some scripts import but take no type
// from (Hive.Config, Hive.EditorAdapter, AudioSwitch, NGame, AnimationOrTween). A namespace only exists
// in an assembly through a type, so each holds one empty internal marker.
namespace Hive.Config { internal static class Marker { } }
namespace Hive.EditorAdapter { internal static class Marker { } }
namespace AudioSwitch { internal static class Marker { } }
namespace NGame { internal static class Marker { } }
namespace AnimationOrTween { internal static class Marker { } }
