// Stand-in for the studio's build-settings types (EditorEnums, MobileSettings). The editor build script
// that read them is not part of the project, so the enums hold no values and the holders no behaviour.
using UnityEngine;

public class EditorEnums
{
    public enum BuildTarget { }
    public enum AndroidTargetGraphics { }
    public enum AndroidSdkVersions { }
    public enum AndroidTargetDevice { }
}

/// <summary>Base of the per-platform build-settings holders (AndroidSettings).</summary>
public class MobileSettings : MonoBehaviour
{
}
