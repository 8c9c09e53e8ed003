/*
 * Serializable payloads handed to a behavior when the player switches behaviors. The base class
 * carries the entry speed and direction, and each subclass adds what its target behavior needs,
 * mainly the anchor. A behavior's SetTransitionData casts the payload down to its own type, so a
 * wrong subclass arrives as null.
 */
using System;
using UnityEngine;

[Serializable]
public class TransitionData
{
    public float Speed = 0f;
    public Vector3 Direction = Vector3.up;
    /// <summary>
    /// Neither constructor sets this, so it stays None unless the caller assigns it.
    /// </summary>
    public BehaviorList TransitionFrom = BehaviorList.None;

    //-------------------------------------------------------------
    //
    public TransitionData(Vector3 Direction, float Speed)
    {
        this.Speed = Speed;
        this.Direction = Direction;
    }
}

[Serializable]
public class TransitionToGroundData : TransitionData
{
    public AnchorData AnchorData = null;

    //-------------------------------------------------------------
    //
    public TransitionToGroundData(Vector3 Direction, float Speed) : base(Direction, Speed)
    {
    }
}


[Serializable]
public class TransitionToInAirData : TransitionData
{ 
    public float LessGravityDuration = 0;
    public AnchorData AnchorData = null;

    public TransitionToInAirData(Vector3 Direction, float Speed) : base(Direction, Speed)
    {
    }
}

[Serializable]
public class TransitionToPendulumData : TransitionData
{
    //Pendulum
    public float WantedPendulumRopeLength = 0;
    public float CurrentPendulumRopeLength = 0;
    public Vector3 GroundedInitNormal = Vector3.zero;
    public Vector3 GroundedInitPosition = Vector3.zero;
    public AnchorData AnchorData = null;
    public bool IsGoingLeft = false;
    public bool IsPushingDoneInThisCycle = false;
    public bool IsPlayingSwitchingAnimation = false;
    public TransitionToPendulumData(Vector3 Direction, float Speed) : base(Direction, Speed)
    {
    }
}
