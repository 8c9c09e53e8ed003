/*
 * Each update, turns the element's sphere collider on or off from two inputs: a wish set through
 * IsColliderActive, and a distance flag set by CheckColliderDistance against a rectangle the
 * caller passes in. The distance flag wins: while it is set the collider stays off. UpdateElement
 * also raises a refresh flag on a 0.25 s timer, and Start and Reset give that timer a random
 * phase. IsPlayerCastInsideAndTowardMe finds Player-tagged colliders inside the sphere and then
 * checks any BugElement or HookPointElement registered under the same game object ID.
 */
using System;
using System.Xml.Serialization;
using Hive.Config;
using Hive.EditorAdapter;
using AudioSwitch;
using UnityEngine;

public class PhysicElement : BaseElement
{
    /// <summary>
    /// Seconds between two raisings of the refresh flag in UpdateElement.
    /// </summary>
    private const float PhysicColliderEnablingFrequency = 0.25f;

    public SphereCollider myCollider;
    /// <summary>
    /// Set through IsInternalZoneDisabledByUser and cleared by Start and Reset. While true,
    /// IsPlayerCastInsideAndTowardMe returns false.
    /// </summary>
    public bool mIsInternalZoneDisabledByUser;

    //private
    private Vector3 mBoundSize = Vector3.zero;
    /// <summary>
    /// The collider state UpdateElement last wrote. It starts true whatever the component's real
    /// state is, so a collider that begins disabled is only written once the wish turns false and
    /// then true again.
    /// </summary>
    private bool mIsColliderEnabled = true;
    /// <summary>
    /// Set and cleared only by CheckColliderDistance. While true it overrides
    /// mColliderCouldBeActive.
    /// </summary>
    private bool mIsColliderDesactivatedByDistance = false;
    private bool mColliderCouldBeActive = true;

    private Transform mColliderTransform;

    /// <summary>
    /// The getter also needs the game object to be active. The setter only stores the wish, and the
    /// next UpdateElement applies it to the collider.
    /// </summary>
    public bool IsColliderActive { get { return mColliderCouldBeActive && gameObject.active; } set { mColliderCouldBeActive = value; } }   

    public bool IsInternalZoneDisabledByUser
    {
        set
        {
            mIsInternalZoneDisabledByUser = value;
        }
    }
    public bool IsColliderDesactivatedByDistance { get { return mIsColliderDesactivatedByDistance; } }

    /// <summary>
    /// Set each time the timer wraps. In this class only Reset clears it, so whoever reads it must
    /// also decide when it goes false.
    /// </summary>
    private bool mIsColliderNeedRefresh;
    public bool IsColliderNeedRefresh { get { return mIsColliderNeedRefresh; } }

    private float mColliderTimer = 0;

    public override void RegisterElement()
    {
        GameController.Instance.RegisterElementScript<PhysicElement>(ElementType.PhysicElement, this, gameObject.GetInstanceID());
    }
    public override bool IsUpdatable()
    {
        return true;
    }


    public override void Start()
    {

        base.Start();

        // Starts the timer anywhere from 0 to 0.25 s so that elements reach the wrap on different
        // frames. myCollider must be assigned before Start runs.
        mColliderTimer = UnityEngine.Random.value * PhysicColliderEnablingFrequency;
        mBoundSize = myCollider.bounds.size;
        mColliderTransform = myCollider.transform;
        mIsInternalZoneDisabledByUser = false;
    }

    public override void Reset()
    {
        base.Reset();
        mColliderTimer = UnityEngine.Random.value * PhysicColliderEnablingFrequency;
        mIsColliderNeedRefresh = false;
        mIsInternalZoneDisabledByUser = false;
    }

    /// <summary>
    /// Runs in play mode and in level-editor simulation, but not in plain level editing.
    /// </summary>
    public override void UpdateElement()
    {
        if ( ProjectConfig.IsLevelEditorSimulation || !ProjectConfig.IsLevelEditor )
        {
            base.UpdateElement();
        
            mColliderTimer += Time.deltaTime;

            // Subtracting the interval, instead of setting the timer to zero, keeps the overshoot.
            // Example: timer 0.24 plus delta 0.02 gives 0.26, which wraps to 0.01.
            if (mColliderTimer >= PhysicColliderEnablingFrequency)
            {
                mColliderTimer -= PhysicColliderEnablingFrequency;
                mIsColliderNeedRefresh = true;
            }

            // The cached flag makes the collider component be written only when its state actually
            // changes.
            if (!mIsColliderDesactivatedByDistance)
            {
                if (mColliderCouldBeActive && !mIsColliderEnabled)
                {
                    mIsColliderEnabled = true;
                    myCollider.enabled = true;
                }
                else if (!mColliderCouldBeActive && mIsColliderEnabled)
                {
                    mIsColliderEnabled = false;
                    myCollider.enabled = false;
                }
            }
            else
            {
                if (mIsColliderEnabled)
                {
                    mIsColliderEnabled = false;
                    myCollider.enabled = false;
                }
            }
        }
       
    }

    public void OnDrawGizmos()
    {
        if (myCollider != null && mTransform != null && ProjectConfig.IsDebugActive)
        {

            if (myCollider.enabled)
            {
                Gizmos.color = Color.green;
            }
            else
            {
                Gizmos.color = Color.red;
            }

            // The cube is centred on the element's transform, not on the collider's transform, and
            // uses the size captured in Start.
            Gizmos.DrawWireCube(mTransform.position, mBoundSize);

        }
    }

    /// <summary>
    /// Determines if is my [PhysicElement] collider inside raycast and the player data
    /// </summary>
    /// <param name="RaycastDirection">raycast source direction</param>
    /// <returns>
    /// true if the player is inside the collider and cast toward it, unless the bug is going home
    /// or the slingshotable hook point would be reached too quickly.
    /// </returns>
    public bool IsPlayerCastInsideAndTowardMe( Vector3 RaycastDirection )
    {
        // Uses the cached state from UpdateElement, not myCollider.enabled.
        if (mIsColliderEnabled && !mIsInternalZoneDisabledByUser)
        {
            // Both vectors are unit length only if RaycastDirection is normalised by the caller.
            // Only then does the 0.5 dot threshold mean an angle under 60 degrees.
            Vector3 dirToDeterminer = (mTransform.position - GameController.Instance.PlayerTransform.position).normalized;

            // We tolerate 60° cone in front of the raycast. 
            if (Vector3.Dot(RaycastDirection, dirToDeterminer) > 0.5f)
            {
                // Only the layer the player's colliders are on.
                Collider[] rcol = Physics.OverlapSphere(mColliderTransform.position, myCollider.radius,
                                                        1 << LayerMask.NameToLayer("Ignore Raycast"));
                // if inside our player collider  
                foreach (Collider collider in rcol)
                {
                    // The first Player-tagged collider decides the result; any others found by the
                    // sphere overlap are not examined.
                    if (collider.tag == "Player")
                    {
                        // Is BugElement
                        BugElement bug = GameController.Instance.GetElementScript<BugElement>(ElementType.BugElement, gameObject.GetInstanceID());
                        // The lookup uses this game object's ID, so it finds a BugElement only if
                        // one is registered on the same object.
                        if (bug != null)
                        {
                            if (bug.IsReturningHome())
                            {
                                return false;
                            }
                        }

                        //Is HookPoint
                        if (GameController.Instance.Player.myCurrentBehavior == BehaviorList.ToSurface)
                        {
                            // The hook point test happens only while the player's behaviour is
                            // ToSurface.
                            HookPointElement hp = GameController.Instance.GetElementScript<HookPointElement>(ElementType.HookPointElement, gameObject.GetInstanceID());
                            if (hp != null)
                            {
                                if (hp.IsSlingShotable())
                                {
                                    // if the player is reaching the target.
                                    float dist = Vector2.Distance(hp.gameObject.transform.position, GameController.Instance.Player.GetPlayerPosition());
                                    float speed;
                                    Vector3 direction;
                                    GameController.Instance.Player.GetCurrentBehavior().GetSpeedAndDirection(out direction, out speed);
                                    // Distance over speed gives the time left to arrive. Example:
                                    // 3 units at speed 6 is 0.5 s; if the minimum reach duration
                                    // is 1, the cast is refused.
                                    if (dist / speed < GameController.Instance.Player.myMinimalReachDuration)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                        // Reached when neither the bug nor the hook point vetoes the cast.
                        return true;
                    }
                }
            }
            
        }

        return false;

    }
    /// <summary>
    /// Compares this element's XY box, built from its position and the size captured in Start, with
    /// the given rectangle. Being fully outside on either axis counts as out. Example: x = 10 and
    /// width 2 give the span 9 to 11; with ExtendedRectMin.x = 12 the element is out.
    /// </summary>
    public void CheckColliderDistance( Vector2 ExtendedRectMin, Vector2 ExtendedRectMax )
    {
        Vector3 pos = mTransform.position;

        Vector2 MinSelf = new Vector2( pos.x - (mBoundSize.x / 2), pos.y - (mBoundSize.y / 2) );
        Vector2 MaxSelf = new Vector2( pos.x + (mBoundSize.x / 2), pos.y + (mBoundSize.y / 2) );

      

        bool FullXOut = (MaxSelf.x < ExtendedRectMin.x || MinSelf.x > ExtendedRectMax.x);
        bool FullYOut = (MaxSelf.y < ExtendedRectMin.y || MinSelf.y > ExtendedRectMax.y);

        if ( FullXOut || FullYOut )
        {
            // The flag is raised only while the collider is on. If the collider is already off,
            // the flag keeps whatever value it had.
            if (myCollider.enabled)
            {              
                mIsColliderDesactivatedByDistance = true;
            }
        }
        else if( !FullXOut && !FullYOut)
        {
            // This branch runs whenever the element overlaps the rectangle on both axes, so the
            // distance override is dropped.
            mIsColliderDesactivatedByDistance = false;
        }
    }
}
