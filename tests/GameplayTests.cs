using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// The in-level jobs, each through a level loaded from its file with the real scripts: the player's gestures are
// touches on the screen, a button is pressed where its camera shows it.
public class GameplayTests
{
    // A finger moved across the screen toward a world direction (the camera is orthographic and upright).
    static void Swipe(Vector2 direction)
    {
        Vector2 start = new Vector2(480, 320);
        EngineHost.Touch(TouchPhase.Began, start);
        EngineHost.Frame();
        EngineHost.Touch(TouchPhase.Ended, start + direction.normalized * 200);
        EngineHost.Frame();
    }

    static void Tap()
    {
        Vector2 point = new Vector2(480, 320);
        EngineHost.Touch(TouchPhase.Began, point);
        EngineHost.Frame();
        EngineHost.Touch(TouchPhase.Ended, point + new Vector2(10, 0));
        EngineHost.Frame();
    }

    // Latches onto the level's hook and lets go once the swing has carried the player past x.
    static void SwingAndLetGoPast(PlayerController player, float x)
    {
        Swipe(Toward(player, "SphereHook"));
        Until(() => player.GetPlayerPosition().x > x);
        Tap();
    }

    static TongueController Tongue(PlayerController player)
    {
        return player.GetController<TongueController>(PlayerControllerList.Tongue);
    }

    static float Speed(PlayerController player)
    {
        Vector3 direction;
        float speed;
        player.GetCurrentBehavior().GetSpeedAndDirection(out direction, out speed);
        return speed;
    }

    static Vector2 Toward(PlayerController player, string name)
    {
        return GameObject.Find(name).transform.position - player.GetPlayerPosition();
    }

    static Transform Camera()
    {
        return GameObject.Find("Game Camera").transform;
    }

    // Job "frame tick": once the level is loaded, each frame updates the player's behaviour (the elements: MovingElementsFollowTheirPaths...).
    [Fact]
    public void TheLevelIsSetUpThenEachFrameMovesThePlayerAndTheElements()
    {
        PlayerController player = Play(3, 2, false);

        // The player drops from its spawn point and stands on the ledge.
        Assert.Equal(BehaviorList.InAir, player.myCurrentBehavior);
        Until(() => player.myCurrentBehavior == BehaviorList.Grounded);
        Assert.Equal(7.5f, player.GetPlayerPosition().y, 2);
        // The platforms know their neighbours.
        CubeElement floor = GameObject.Find("PlatformsContainer").GetComponentsInChildren<CubeElement>().First(c => c.transform.position == new Vector3(1.5f, 6f, 0f));
        Assert.NotNull(floor.myNeighborhood[(int)Neighborhood.Left]);
        Assert.NotNull(floor.myNeighborhood[(int)Neighborhood.Right]);
        Assert.Null(floor.myNeighborhood[(int)Neighborhood.Top]);
    }

    // Job "intro and hand-over of control": the camera shows the level between cinematic bars, then gives the
    // player control and follows it; the bars leave showing the buttons. A tap skips the intro.
    [Fact]
    public void TheIntroShowsTheLevelThenHandsControlToThePlayer()
    {
        PlayerController player = Play(3, 1, false);
        GameObject camera = Camera().gameObject;

        Until(() => GameController.Instance.CinematicPlaneController.IsActive());
        Assert.False(player.IsPlayerControlActivated);
        Assert.True(camera.GetComponent<CamIntro>().enabled);
        Assert.False(ReleaseBugButton.Instance.Displayed);
        Until(() => player.IsPlayerControlActivated);
        Assert.True(camera.GetComponent<CamFollow>().enabled);
        Assert.False(camera.GetComponent<CamIntro>().enabled);
        Until(() => !GameController.Instance.CinematicPlaneController.IsActive());
        Assert.True(ReleaseBugButton.Instance.Displayed);
        Assert.True(PendulumHelper.Instance.Displayed);

        // The restart starts the intro over; a tap ends it at once.
        GameController.Instance.ResetLevel();
        EngineHost.Frames(2);
        Assert.False(player.IsPlayerControlActivated);
        Assert.True(camera.GetComponent<CamIntro>().enabled);
        EngineHost.Touch(TouchPhase.Began, new Vector2(480, 320));
        EngineHost.Frame();
        Assert.True(player.IsPlayerControlActivated);
        Assert.True(camera.GetComponent<CamFollow>().enabled);
        // The bars, still coming in, turn back.
        Until(() => !GameController.Instance.CinematicPlaneController.IsActive(), 60);
    }

    // The end reached while the intro's bars leave: they come back for the outro, and the buttons stay hidden. Level 2-1
    // with its end moved onto the first swing's way.
    [Fact]
    public void TheBarsLeavingAfterTheIntroComeBackForAnEndReachedMeanwhile()
    {
        string level = EditorTests.CopyData(2, 1);
        File.WriteAllText(level, File.ReadAllText(level).Replace("EndTrigger\n16.5\n7.5\n", "EndTrigger\n3\n7.5\n"));
        Load("InGame");
        Until(() => GameController.Instance.Player != null && GameController.Instance.Player.IsPlayerControlActivated);
        EngineHost.Frame();
        PlayerController player = GameController.Instance.Player;
        CinematicPlaneController bars = GameController.Instance.CinematicPlaneController;

        Swipe(Toward(player, "SphereHook"));
        Until(() => player.IsLevelOutroStarted, 30);
        EngineHost.Frames(30);
        Assert.Equal(CinematicBarAction.Active, bars.myCurrentCinematicState);
        Assert.False(ReleaseBugButton.Instance.Displayed);
    }

    // Job "tap and swipe": a touch that moves 50 pixels or less is a tap, a longer one a swipe, which shoots the
    // tongue and starts the level's clock.
    [Fact]
    public void ATouchIsATapUpTo50PixelsAndASwipeBeyond()
    {
        PlayerController player = Play(3, 1);

        Vector2 start = new Vector2(480, 320);
        EngineHost.Touch(TouchPhase.Began, start);
        EngineHost.Frame();
        EngineHost.Touch(TouchPhase.Ended, start + new Vector2(0, 50));
        EngineHost.Frames(10);
        Assert.Equal(TongueState.Inactive, Tongue(player).myCurrentTongueState);
        Assert.False(ScoreManager.Instance.IsLevelStarted);

        EngineHost.Touch(TouchPhase.Began, start);
        EngineHost.Frame();
        EngineHost.Touch(TouchPhase.Ended, start + new Vector2(0, 51));
        EngineHost.Frame();
        Assert.NotEqual(TongueState.Inactive, Tongue(player).myCurrentTongueState);
        Assert.True(ScoreManager.Instance.IsLevelStarted);
        Assert.Equal(1, player.mTongueThrow);
    }

    // Job "tongue shoot, latch, retract": the tongue goes its full length and back on a miss, latches onto a hook,
    // handing the player over to the swing, and comes back when a tap cuts it.
    [Fact]
    public void TheTongueRetractsOnAMissLatchesOntoAHookAndComesBackWhenCut()
    {
        PlayerController player = Play(2, 1);
        TongueController tongue = Tongue(player);

        Swipe(new Vector2(-1f, 1f));
        Until(() => tongue.myCurrentTongueState == TongueState.DecreasingLength);
        Assert.False(tongue.mTargetAnchor.IsValidTarget);
        Assert.Equal(player.myTongueLength, Vector3.Distance(tongue.mTargetAnchor.GetAnchorPosition(), tongue.myTongueTransform.position), 1);
        Until(() => tongue.myCurrentTongueState == TongueState.Inactive);
        Assert.Equal(BehaviorList.Grounded, player.myCurrentBehavior);

        Swipe(Toward(player, "SphereHook"));
        Until(() => tongue.myCurrentTongueState == TongueState.Active);
        Assert.Equal(BehaviorList.ToPendulum, player.myCurrentBehavior);
        Assert.Equal(GameObject.Find("SphereHook").transform, tongue.mTargetAnchor.TransformTarget);
        EngineHost.Frames(10);
        Tap();
        Assert.Equal(BehaviorList.InAir, player.myCurrentBehavior);
        Assert.Equal(TongueState.DecreasingLength, tongue.myCurrentTongueState);
    }

    // Job "pulled to a slingshot": the tongue pulls the player to a slingshot hook, which flings it on at the
    // speed of the pull.
    [Fact]
    public void ASlingshotHookFlingsThePlayerOnAtTheSpeedOfThePull()
    {
        PlayerController player = Play(2, 4);
        Vector3 hook = GameObject.Find("SphereHookSlingshot").transform.position;

        Swipe(Toward(player, "SphereHookSlingshot"));
        Until(() => player.myCurrentBehavior == BehaviorList.ToSurface);
        float speed = 0f;
        while (player.myCurrentBehavior == BehaviorList.ToSurface)
        {
            speed = Speed(player);
            EngineHost.Frame();
        }
        Assert.Equal(BehaviorList.InAir, player.myCurrentBehavior);
        Assert.True(Vector2.Distance(hook, player.GetPlayerPosition()) < 1f);
        Assert.True(speed > player.myTongueWithCameleonInitSpeed);
        Assert.Equal(speed, Speed(player), 0);
        Assert.NotEqual(TongueState.Active, Tongue(player).myCurrentTongueState);
    }

    // Job "pendulum swing and push": latched on a hook the player swings around it on a rope eased to its
    // length; the swing button, pressed near the bottom, pushes the swing faster through the bottom and back.
    [Fact]
    public void ThePlayerSwingsAroundTheHookAndThePushMakesItFaster()
    {
        PlayerController player = Play(2, 5);
        Vector3 hook = GameObject.Find("SphereHook").transform.position;

        Swipe(Toward(player, "SphereHook"));
        Until(() => player.myCurrentBehavior == BehaviorList.ToPendulum);
        float unpushed = 0f;
        while (player.myCurrentBehavior == BehaviorList.ToPendulum)
        {
            unpushed = Mathf.Max(unpushed, Speed(player));
            EngineHost.Frame();
        }
        Assert.Equal(BehaviorList.Pendulum, player.myCurrentBehavior);
        Assert.Equal(player.myPendulumRopeLength, Vector3.Distance(hook, player.GetPlayerPosition()), 1);

        Until(() => PendulumHelper.Instance.IsAvailable && Vector3.Angle(player.GetPlayerPosition() - hook, Vector3.down) < player.myPendulumPushingBestAngle);
        TestGame.Tap("PendulumHelper", 1);
        Animation animation = player.GetController<PlayerAnimationController>(PlayerControllerList.Animation).AnimationContainer;
        Assert.True(animation.IsPlaying("PendulumLeftBoost") || animation.IsPlaying("PendulumRightBoost"));
        Assert.Equal(BehaviorList.Pendulum, player.myCurrentBehavior);
        float pushed = 0f;
        for (int i = 0; i < 90; i++)
        {
            pushed = Mathf.Max(pushed, Speed(player));
            EngineHost.Frame();
        }
        Assert.True(pushed > unpushed + 0.5f);
    }

    // Past the best zone (15 degrees off the bottom) the push falls off toward the window's edge (35 degrees): a
    // push just past the best angle swings the player higher than one at the edge.
    [Fact]
    public void APushJustPastTheBestAngleSwingsHigherThanOneAtTheWindowsEdge()
    {
        Assert.True(PeakAfterPush(17f) > PeakAfterPush(35f) + 1f);
    }

    // On level 2-5's hook, the highest angle off the bottom the swing reaches after a push once below the angle.
    static float PeakAfterPush(float angle)
    {
        PlayerController player = Play(2, 5);
        Vector3 hook = GameObject.Find("SphereHook").transform.position;
        Func<float> swing = () => Vector3.Angle(player.GetPlayerPosition() - hook, Vector3.down);
        Swipe(Toward(player, "SphereHook"));
        Until(() => player.myCurrentBehavior == BehaviorList.Pendulum);
        Until(() => PendulumHelper.Instance.IsAvailable && swing() < angle);
        TestGame.Tap("PendulumHelper", 1);
        Until(() => swing() < 5f);
        float peak = 0f;
        for (int i = 0; i < 90; i++, EngineHost.Frame())
            peak = Mathf.Max(peak, swing());
        return peak;
    }

    // Job "fly, fall, land, rebound": the player drops onto a spongy floor and bounces; pulled against it at a
    // slant, it rebounds with its body turning to the surface, and flies on.
    [Fact]
    public void ThePlayerBouncesOnASpongyFloorTurningToItsSurface()
    {
        PlayerController player = Play(2, 8, false);

        Until(() => player.myCurrentBehavior == BehaviorList.Rebound);
        Until(() => player.IsPlayerControlActivated);
        Until(() => player.myCurrentBehavior == BehaviorList.InAir && player.GetPlayerPosition().y > 6f);
        Swipe(new Vector2(0.6f, -1f));
        Until(() => player.myCurrentBehavior == BehaviorList.ToSurface);
        Until(() => player.myCurrentBehavior == BehaviorList.Rebound);
        EngineHost.Frames(4);
        // One of the body's eight directions faces the floor.
        float angle = Vector3.Angle(Vector3.up, player.transform.up);
        Assert.True(Mathf.Abs(angle - Mathf.Round(angle / 45f) * 45f) < 1f);
        Until(() => player.myCurrentBehavior == BehaviorList.InAir);
        Assert.True(Speed(player) > player.myMinimalSpeedForRebound);
    }

    // Job "stick and drop": pulled to a sticky wall the player sticks to it; a tap drops it off in an arc, and it
    // falls onto the ledge below. Under a sticky ceiling it hangs upside down, and a tap drops it too.
    [Fact]
    public void ThePlayerSticksToAStickyWallOrCeilingAndATapDropsIt()
    {
        PlayerController player = Play(7, 1);

        Swipe(new Vector2(1f, 0f));
        Until(() => player.myCurrentBehavior == BehaviorList.ToSurface);
        Until(() => player.myCurrentBehavior == BehaviorList.Grounded);
        Assert.Equal(6f, player.GetPlayerPosition().x, 2);
        EngineHost.Frames(10);
        Assert.Equal(-1f, player.transform.up.x, 2);
        Assert.Equal(BehaviorList.Grounded, player.myCurrentBehavior);

        Tap();
        Until(() => player.myCurrentBehavior == BehaviorList.InAir);
        Until(() => player.myCurrentBehavior == BehaviorList.Grounded);
        Assert.Equal(4.5f, player.GetPlayerPosition().y, 2);

        // Level 2-3: from its wall, up to the ceiling.
        player = Play(2, 3);
        Swipe(new Vector2(1f, 0f));
        Until(() => player.myCurrentBehavior == BehaviorList.Grounded && player.GetPlayerPosition().x > 5f);
        Swipe(new Vector2(0f, 1f));
        Until(() => player.myCurrentBehavior == BehaviorList.ToSurface);
        Until(() => player.myCurrentBehavior == BehaviorList.Grounded);
        EngineHost.Frames(10);
        Assert.Equal(-1f, player.transform.up.y, 2);
        Tap();
        Until(() => player.myCurrentBehavior == BehaviorList.InAir);
    }

    // Job "slide on ice": landing on ice at a slant the player slides along it until it leaves it.
    [Fact]
    public void ThePlayerSlidesAlongTheIce()
    {
        PlayerController player = Play(2, 7);

        SwingAndLetGoPast(player, 7f);
        Until(() => player.myCurrentBehavior == BehaviorList.Slide);
        Vector3 start = player.GetPlayerPosition();
        EngineHost.Frames(5);
        Vector3 moved = player.GetPlayerPosition() - start;
        Assert.True(moved.magnitude > 0.5f);
        Assert.Equal(BehaviorList.Slide, player.myCurrentBehavior);
        Until(() => player.myCurrentBehavior != BehaviorList.Slide);
    }

    // Job "eat, spit and release bugs": bugs touched are eaten; the big juicy bug fills the mouth (no tongue
    // then); the release button spits it, then the bugs, which fly back home.
    [Fact]
    public void EatenBugsAreSpitOutHomeByTheReleaseButtonTheBigOneFirst()
    {
        PlayerController player = Play(1, 2);
        BigJuicyBugElement big = GameObject.Find("BigBug").GetComponent<BigJuicyBugElement>();

        // A resting bug slings the player on through the others.
        Swipe(new Vector2(6f, 9f) - (Vector2)player.GetPlayerPosition());
        Until(() => player.GetPlayerPosition().x > 12f && Tongue(player).myCurrentTongueState == TongueState.Inactive);
        Assert.True(player.BugCount > 0);
        Swipe(Toward(player, "BigBug"));
        Until(() => player.IsJuicyBugInMouth());
        Assert.Equal(1, player.BigBugCount);
        Assert.False(big.gameObject.active);
        Until(() => player.myCurrentBehavior == BehaviorList.Grounded && Tongue(player).myCurrentTongueState == TongueState.Inactive);
        Swipe(new Vector2(-1f, 0f));
        Assert.Equal(TongueState.Inactive, Tongue(player).myCurrentTongueState);

        int eaten = player.BugCount;
        TestGame.Tap("ReleaseBugButton", 1);
        Assert.False(player.IsJuicyBugInMouth());
        Assert.True(big.gameObject.active);
        Assert.True(big.IsReturningHome());
        Assert.Equal(eaten, player.BugCount);
        EngineHost.Frame();
        TestGame.Tap("ReleaseBugButton", 1);
        Assert.Equal(eaten - 1, player.BugCount);
    }

    // Job "collect stars": passing through a star scores it; a star of a group moves up a layer and stays faint
    // and closed until every star of the group has passed that layer.
    [Fact]
    public void AGroupedStarMovesUpALayerAndWaitsForItsGroup()
    {
        PlayerController player = Play(6, 2);
        StarElement star = GameObject.Find("PlatformsContainer").GetComponentsInChildren<StarElement>().First(s => s.transform.position == new Vector3(6.75f, 8.25f, 0f));

        Swipe(Toward(player, "SphereHook"));
        Until(() => ScoreManager.Instance.GetStarCatched(StarElement.StarLayer.Layer1) == 1);
        Assert.Equal(StarElement.StarLayer.Layer2, star.GetCurrentStarLayer());
        Assert.True(star.gameObject.active);
        Assert.Equal(0.25f, star.myAnimatedSprite.alpha, 2);
        // Swinging back past it scores nothing while the group waits for its other stars.
        Until(() => player.myCurrentBehavior == BehaviorList.Pendulum);
        Until(() => player.GetPlayerPosition().x < 5f);
        Assert.Equal(0, ScoreManager.Instance.GetStarCatched(StarElement.StarLayer.Layer2));
        Assert.Equal(StarElement.StarLayer.Layer2, star.GetCurrentStarLayer());
    }

    // Job "colour change": a colour shape gives the player its colour, which opens the hooks of that colour to
    // the tongue.
    [Fact]
    public void AColourShapeGivesThePlayerItsColour()
    {
        PlayerController player = Play(4, 1, false);
        HookPointElement hook = GameObject.Find("SphereHook").GetComponent<HookPointElement>();

        // The shapes of a colour are merged into one trigger; the player starts inside it.
        Assert.Equal(CameleonColor.ReboundType, GameObject.Find("Trigger_ReboundType").GetComponent<ColorChanger>().GetColor());
        Until(() => player.GetController<PlayerColorController>(PlayerControllerList.Color).CurrentColor == CameleonColor.ReboundType);
        Assert.True(hook.IsColorActive);
        Assert.True(GameController.Instance.GetElementScript<PhysicElement>(ElementType.PhysicElement, hook.gameObject.GetInstanceID()).IsColliderActive);
    }

    // Job "hazards": touching a hazard restarts the level: the player back at its spawn, the clock reset, the
    // intro again.
    [Fact]
    public void TouchingAHazardRestartsTheLevel()
    {
        PlayerController player = Play(2, 10);

        // Let go too early, the player falls short onto the carrot.
        SwingAndLetGoPast(player, 6f);
        Assert.True(ScoreManager.Instance.IsLevelStarted);
        Until(() => !player.IsPlayerControlActivated);
        Assert.Equal(new Vector3(0f, 7.5f, 0f), player.GetPlayerPosition());
        Assert.Equal(BehaviorList.InAir, player.myCurrentBehavior);
        Assert.False(ScoreManager.Instance.IsLevelStarted);
        Assert.True(Camera().GetComponent<CamIntro>().enabled);
    }

    // Job "camera follow and clamp": the camera follows the player across the level, widening its view in a fast
    // flight, and never shows past the level's ends.
    [Fact]
    public void TheCameraFollowsThePlayerInsideTheLevel()
    {
        PlayerController player = Play(3, 4);
        CamController camera = GameController.Instance.GameCamera;
        float x = Camera().position.x;

        Swipe(Toward(player, "SphereHook"));
        Until(() => player.myCurrentBehavior == BehaviorList.Pendulum);
        Until(() => player.GetPlayerPosition().x > 8f);
        Tap();
        float size = 0f;
        for (int i = 0; i < 60; i++)
        {
            EngineHost.Frame();
            size = Mathf.Max(size, Camera().camera.orthographicSize);
            Assert.True(CamController.myCameraToWorldMinPosition.x >= camera.GetMinPos().x - 0.01f);
            Assert.True(CamController.myCameraToWorldMaxPosition.x <= camera.GetMaxPos().x + 0.01f);
        }
        Assert.True(Camera().position.x > x + 2f);
        Assert.True(size > Camera().GetComponent<CamFollow>().myCameraMinOrthoSize + 0.5f);
    }

    // Left-handed, standing near the level's left end the camera keeps its grounded framing: only the right end
    // lowers it. Level 2-1 with a cube high over its far end, so the view no longer holds the level's whole height.
    [Fact]
    public void TheGroundedCameraIsLoweredOnlyNearTheRightEndWhenLeftHanded()
    {
        string level = EditorTests.CopyData(2, 1);
        File.WriteAllText(level, File.ReadAllText(level).Replace("Version:17\n17\n60\n", "Version:17\n18\n60\n<ElementObject>\n" +
            "LevelEditor/Elements/Platforms/Cube01\nCube01\n18\n22\n0\n-1\n<ColorWearerBase>\nGrey\n</ColorWearerBase>\n" +
            "<PlatformBaseElement>\nFalse\nNormal\nWall\n</PlatformBaseElement>\n</ElementObject>\n"));
        TestGame.Tap("OptionsButton");
        TestGame.Tap("HandedButton");
        Load("InGame");
        Until(() => GameController.Instance.Player != null && GameController.Instance.Player.IsPlayerControlActivated);
        PlayerController player = GameController.Instance.Player;
        EngineHost.Frames(180);

        Assert.Equal(BehaviorList.Grounded, player.myCurrentBehavior);
        Assert.Equal(player.GetPlayerPosition().y + 5f, Camera().position.y, 1);
    }

    // Job "moving and rotating elements": a hook and a bug go along their paths; a hazard's sprite spins.
    [Fact]
    public void MovingElementsFollowTheirPathsAndRotatingOnesSpin()
    {
        Play(3, 2, false);
        MovingElement hook = GameObject.Find("SphereHookSlingshot").GetComponent<MovingElement>();
        MovingElement bug = GameObject.Find("Bug").GetComponent<MovingElement>();
        // The hook goes from (7.5, 9) to (7.5, 10.5) and back.
        Until(() => hook.transform.position.y > 10.49f);
        Until(() => hook.transform.position.y < 9.01f);
        Assert.Equal(7.5f, hook.transform.position.x, 3);
        Vector3 start = bug.transform.position;
        EngineHost.Frames(20);
        Assert.NotEqual(start, bug.transform.position);

        Play(5, 3, false);
        Transform sprite = GameObject.Find("Aubergine").GetComponent<RotatingElement>().myRotationTransform;
        Quaternion rotation = sprite.rotation;
        EngineHost.Frames(10);
        Assert.Equal(30f, Quaternion.Angle(rotation, sprite.rotation), 0);
    }

    // Job "tutorial prompts": a prompt shows its hand only while the player is inside its area in one of its
    // behaviours (here: swinging).
    [Fact]
    public void ATutorialPromptShowsWhileThePlayerSwingsInItsArea()
    {
        PlayerController player = Play(2, 2);
        TutoTapElement prompt = GameObject.Find("TutoTap").GetComponent<TutoTapElement>();

        Assert.Equal(GameObject.Find("SphereHook").GetComponent<HookPointElement>(), prompt.myTutorialLinkedElement);
        Assert.False(prompt.mySprite.gameObject.active);
        Swipe(Toward(player, "SphereHook"));
        Until(() => player.myCurrentBehavior == BehaviorList.ToPendulum && prompt.mySprite.gameObject.active);
        Until(() => player.myCurrentBehavior == BehaviorList.Pendulum);
        Assert.True(prompt.mySprite.gameObject.active);
        Tap();
        Until(() => player.myCurrentBehavior == BehaviorList.InAir);
        EngineHost.Frame();
        Assert.False(prompt.mySprite.gameObject.active);
    }

    // Job "slow motion": leaving a rope for the air slows time down for a moment.
    [Fact]
    public void LeavingTheRopeSlowsTimeForAMoment()
    {
        PlayerController player = Play(2, 1);

        Swipe(Toward(player, "SphereHook"));
        Until(() => player.myCurrentBehavior == BehaviorList.Pendulum);
        Assert.Equal(1f, Time.timeScale);
        Tap();
        Until(() => Time.timeScale <= 0.75f);
        Until(() => Time.timeScale == 1f);
        Assert.Equal(BehaviorList.InAir, player.myCurrentBehavior);
    }

}
