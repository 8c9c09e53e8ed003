/*
 * Drives the GameController singleton from Unity's frame loop: it initializes the controller
 * lazily, then forwards Update and LateUpdate each frame. Disabling clears the controller and
 * forces a collection, and enabling turns metrics off.
 */
using UnityEngine;
using System;

public class GameControllerUpdater : MonoBehaviour {

  public const int myFrameCountForGC = 60;

  private int mFrameCountSinceGC;

  #region MONO BEHAVIOUR
  // Update is called once per frame
  void Update() {
    // The check runs every frame, so initialization happens before the first controller Update and
    // is retried if IsInitialized still reports false.
    if (!GameController.Instance.IsInitialized()) {
      GameController.Instance.Initialize();
    }

    GameController.Instance.Update();
  }

  void LateUpdate() {
    GameController.Instance.LateUpdate();
  }
  #endregion

  void OnDisable() {
    MetricsManagerScript.Enable();
    GameController.Instance.ClearAll(true);
    System.GC.Collect();
  }

  void OnEnable() {
    MetricsManagerScript.Disable();
  }

  void OnDrawGizmos() {
    if (ProjectConfig.IsDebugActive) {
      GameController.Instance.DrawExtendedZone();
    }
  }
}
