/*
 * Adds Android graphics, SDK version and target device choices from editor enums to the mobile
 * settings.
 */
using UnityEngine;

public class AndroidSettings : MobileSettings
{
  public EditorEnums.AndroidTargetGraphics	targetGraphics;
  public EditorEnums.AndroidSdkVersions		sdkVersions;
  public EditorEnums.AndroidTargetDevice	targetDevice;
}
