using UnityEngine;

public class LeapOfFateEffectController : MonoBehaviour {

  //
  // Public
  //
  public LeapOfFateState myCurrentLeapOfFateState = LeapOfFateState.Inactive;
  public float myLeapOfFateEffectSlowedDuration = 0.25f;
  public float myLeapOfFateEffectIntroOutroMaxDuration = 0.2f;
  public float myLeapOfFateEffectTimeRatio = 0.75f;
  public float myCurrentLeapOfFateRatio = 1f;

  //
  // Private
  //
  private float mTimer = 0f;

  // SlowDown = true slows time down, false brings it back to normal
  public void InitLeapOfFate(bool SlowDown) {
    if (SlowDown) {
      // state handling
      // if we are slowing down again while speeding up, lets be more clever

      if (myCurrentLeapOfFateState == LeapOfFateState.Inactive || myCurrentLeapOfFateState == LeapOfFateState.Slowed) {
        mTimer = 0f;
      } else if (myCurrentLeapOfFateState == LeapOfFateState.SpeedUp){
        // Resuming a slow-down from a partial speed-up starts at the same time scale, e.g. ratio
        // 0.25 with max 0.2 gives timer 0.15, so the ramp continues without a jump.
        mTimer = (1 - myCurrentLeapOfFateRatio) * myLeapOfFateEffectIntroOutroMaxDuration;
      }

      if (myCurrentLeapOfFateState != LeapOfFateState.Slowed) {
        myCurrentLeapOfFateState = LeapOfFateState.SlowDown;
      }
    } else {
      //return to standard time
      if (myCurrentLeapOfFateState != LeapOfFateState.Inactive) {
        if (myCurrentLeapOfFateState == LeapOfFateState.Slowed) {
          mTimer = 0f;
        } else if (myCurrentLeapOfFateState == LeapOfFateState.SlowDown) {
          // Mirrors the slow-down case: speed-up starts from the current ratio instead of snapping
          // to the slowed scale.
          mTimer = (1 - myCurrentLeapOfFateRatio) * myLeapOfFateEffectIntroOutroMaxDuration;
        }

        myCurrentLeapOfFateState = LeapOfFateState.SpeedUp;
      }
    }
  }


  void FixedUpdate() {
    // Runs on the fixed step and uses fixedDeltaTime, so timings are in scaled game seconds.
    if (myCurrentLeapOfFateState != LeapOfFateState.Inactive) {
      UpdateLeapOfFateEffect();
    }
  }

  void UpdateLeapOfFateEffect() {
    mTimer += Time.fixedDeltaTime;

    switch (myCurrentLeapOfFateState) {
      // leap of fate intro
      // This makes everything slighlty slower so we can prepare a good strike
      case LeapOfFateState.SlowDown:
        myCurrentLeapOfFateRatio = Mathf.Clamp01(mTimer / myLeapOfFateEffectIntroOutroMaxDuration);
        // Eases linearly from 1 to the time ratio, e.g. ratio 0.5 with 0.75 gives scale 0.875.
        Time.timeScale = Mathf.Clamp01(1 - (myCurrentLeapOfFateRatio * (1 - myLeapOfFateEffectTimeRatio)));
        if (myCurrentLeapOfFateRatio >= 1) {
          mTimer = 0f;
          myCurrentLeapOfFateState = LeapOfFateState.Slowed;

        }
        break;

      // Leap of fate state
      case LeapOfFateState.Slowed:
        myCurrentLeapOfFateRatio = Mathf.Clamp01(mTimer / myLeapOfFateEffectSlowedDuration);
        Time.timeScale = myLeapOfFateEffectTimeRatio;
        if (myCurrentLeapOfFateRatio >= 1) {
          myCurrentLeapOfFateState = LeapOfFateState.SpeedUp;
          mTimer = 0f;
        }
        break;

      // Leap of fate end
      // Get out of slow motion, back to time
      case LeapOfFateState.SpeedUp:
        myCurrentLeapOfFateRatio = Mathf.Clamp01(mTimer / myLeapOfFateEffectIntroOutroMaxDuration);
        // Mirror of the intro ramp, going from the time ratio back up to 1.
        Time.timeScale = Mathf.Clamp01(myLeapOfFateEffectTimeRatio + (myCurrentLeapOfFateRatio * (1 - myLeapOfFateEffectTimeRatio)));

        if (myCurrentLeapOfFateRatio >= 1) {
          // Time.timeScale is left at 1 here by the last ramp step; Inactive no longer touches it.
          myCurrentLeapOfFateState = LeapOfFateState.Inactive;
          mTimer = 0f;
        }
        break;
    }
  }
}
