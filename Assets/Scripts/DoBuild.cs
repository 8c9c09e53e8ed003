/*
 * Holds build settings for a target, an output location and executable name, development and
 * profiler flags, and an on switch, with no behaviour.
 */
using UnityEngine;

public class DoBuild : MonoBehaviour
{
  public EditorEnums.BuildTarget	buildTarget;	// USER-SETTING
  public string				buildLocation;	// USER-SETTING
  public string				buildExecName;  // USER_SETTING
  public bool				developmentBuild;	// USER-SETTING
  public bool				autoConnectProfiler; // USER-SETTING
  public bool				buildEnabled = true;  // USER-SETTING
  
}
