/*
 * Tests the camera rail through a simulated engine: sequences of waypoints move a camera rig,
 * gates hold it at a waypoint, and QTE markers, doors and sliding gates complete those gates. It
 * also covers switches that pick the next sequence and the camera feel components. AddRig builds
 * the rig, camera, crosshair controller and QTE canvas and fills _rig and _camera. It must run
 * inside the build before Sequence, which reads _rig. Waypoints all move at 4 units per second, so
 * the timings below follow from distance divided by 4.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Splines;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

/// <summary>
/// The camera rail, its gates, the QTE markers, doors and the camera feel.
/// </summary>
public class RailTests : SceneTest
{
    /// <summary>
    /// xUnit creates a new test class instance for each test, so these fields start unset in every
    /// test.
    /// </summary>
    private Transform _rig;
    private Camera _camera;

    /// <summary>
    /// The rig with its camera, the crosshair controller the waypoints set, and the QTE canvas.
    /// </summary>
    private void AddRig()
    {
        _rig = Go("Rig").transform;
        GameObject cameraObject = Go("Camera", _rig);
        cameraObject.tag = "MainCamera";
        _camera = Add<Camera>(cameraObject);
        GameObject canvas = Go("Canvas");
        // The crosshair controller gets the crosshair image's RectTransform, the Shoot and Reload
        // actions and the rig's camera.
        Add<CrosshairController>(canvas, ("_crosshairRect", Add<Image>(Go("Crosshair", canvas.transform)).GetComponent<RectTransform>()),
            ("_shootAction", Action("Shoot")), ("_reloadAction", Action("Reload")), ("_camera", _camera));
        GameObject marker = EngineHost.Prefab("Marker");
        // The marker prefab is given a 60 by 60 rect, so a click at its position lands inside it.
        Add<QtePointMarker>(marker).GetComponent<RectTransform>().sizeDelta = new Vector2(60f, 60f);
        Add<QteMarkerController>(canvas, ("_markerPrefab", marker), ("_camera", _camera));
    }

    private static Transform Ahead(string name, float z)
    {
        Transform target = Go(name).transform;
        // The height is 1 on the z axis the rig faces at rest, which places the target in front of
        // the camera.
        target.position = new Vector3(0f, 1f, z);
        return target;
    }

    private static CameraWaypoint Waypoint(string name, Vector3 position, params (string, object)[] fields)
    {
        GameObject gameObject = Go(name);
        gameObject.transform.position = position;
        // Every waypoint gets a speed of 4. For example, 0.5 s of running moves the rig 2 units.
        return Add<CameraWaypoint>(gameObject, fields.Prepend(("_speed", (object)4f)).ToArray());
    }

    private CameraTrackSequence Sequence(string name, CameraWaypoint[] waypoints, params (string, object)[] fields) =>
        Add<CameraTrackSequence>(Go(name), fields.Concat(new (string, object)[] { ("_cameraRig", _rig), ("_waypoints", waypoints) }).ToArray());

    private static QtePointMarker Marker() =>
        EngineHost.SceneObjects.Select(o => o.GetComponent<QtePointMarker>()).SingleOrDefault(m => m != null);

    private static void ClickMarker()
    {
        // The frame lets the marker move to its target's screen point before the mouse is placed
        // on it. A non-null Click result means something was hit.
        EngineHost.Frame();
        EngineHost.MousePosition = Marker().transform.position;
        Assert.NotNull(EngineHost.Click());
    }

    [Fact]
    public void TrackPlaysThroughItsWaypointsWaitsAndHandsOver()
    {
        CameraTrackSequence first = null;
        CameraTrackSequence next = null;
        CameraWaypoint waiting = null;
        Trigger startedTrigger = null;
        Trigger gateTrigger = null;
        CameraHeadBob headBob = null;
        Load(() =>
        {
            AddRig();
            headBob = Add<CameraHeadBob>(_camera.gameObject);
            // Started is fired by the waiting waypoint, and Gate releases the gated waypoint's
            // CameraTriggeredGate.
            startedTrigger = Add<Trigger>(Go("Started"));
            gateTrigger = Add<Trigger>(Go("Gate"));
            waiting = Waypoint("Wait", new Vector3(0f, 0f, 4f), ("_waitTime", 0.5f), ("_startedTrigger", startedTrigger));
            CameraWaypoint gated = Waypoint("Gated", new Vector3(0f, 0f, 8f), ("_continuation", CameraSequenceContinuation.AutoWithGate));
            Add<CameraTriggeredGate>(gated.gameObject, ("_trigger", gateTrigger));
            next = Sequence("Next", new[] { Waypoint("B0", new Vector3(0f, 0f, 12f)), Waypoint("B1", new Vector3(4f, 0f, 12f)) });
            first = Sequence("First", new[] { Waypoint("A0", Vector3.zero), waiting, gated }, ("_playOnStart", true), ("_headBob", headBob),
                ("_nextSequences", new[] { next }));
        });
        bool entered = false;
        waiting.Entered += _ => entered = true;
        bool started = false;
        startedTrigger.Triggered += () => started = true;

        // After 0.5 s at speed 4 the rig is at z 2, and the head bob speed follows the rail speed.
        EngineHost.Run(0.5f);
        Assert.True(first.IsPlaying);
        Assert.Equal(2f, _rig.position.z, 1);
        Assert.Equal(4f, headBob.Speed, 1);
        // At 1.2 s the rig has reached the waiting waypoint at z 4, which happened at 1.0 s. It is
        // still inside the 0.5 s wait, so Started has not fired yet.
        EngineHost.Run(0.7f);
        Assert.True(entered);
        Assert.False(started);
        Assert.Equal(4f, _rig.position.z, 3);
        // At 1.7 s the wait is over, Started has fired and the rig has moved on past z 4.1.
        EngineHost.Run(0.5f);
        Assert.True(started);
        Assert.True(_rig.position.z > 4.1f);

        // The rig reaches the gated waypoint at z 8 and holds there until the gate trigger fires.
        // The sequence then finishes and hands over to the next one.
        EngineHost.Run(2f);
        Assert.Equal(8f, _rig.position.z, 3);
        gateTrigger.FireTrigger();
        EngineHost.Run(1.5f);
        Assert.False(first.IsPlaying);
        Assert.True(next.IsPlaying);
        // TogglePlay pauses the sequence, so the rig does not move during the 0.5 s. A second call
        // resumes it until the rig reaches the last waypoint.
        next.TogglePlay();
        Vector3 stopped = _rig.position;
        EngineHost.Run(0.5f);
        AssertNear(stopped, _rig.position, 0f);
        next.TogglePlay();
        EngineHost.Run(1.5f);
        AssertNear(new Vector3(4f, 0f, 12f), _rig.position);
    }

    [Fact]
    public void PlayBlendsTheFirstSegmentsRotationBeforeItsEnd()
    {
        Load(() =>
        {
            AddRig();
            CameraWaypoint turned = Waypoint("Turned", new Vector3(0f, 0f, 4f));
            turned.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            // The start waypoint blends rotation over its final 2 units. At 0.75 s the rig is at z
            // 3, one unit into the blend, so its yaw lies partway toward 90 degrees.
            Sequence("Track", new[] { Waypoint("Start", Vector3.zero, ("_rotationBlendDistance", 2f)), turned }, ("_playOnStart", true));
        });

        EngineHost.Run(0.75f);
        Assert.InRange(_rig.rotation.eulerAngles.y, 30f, 60f);
    }

    [Fact]
    public void CursorPutsTheRigAtTheSampledPose()
    {
        CameraTrackSequence sequence = null;
        Load(() =>
        {
            AddRig();
            CameraWaypoint corner = Waypoint("Corner", new Vector3(0f, 0f, 4f));
            CameraWaypoint turned = Waypoint("Turned", new Vector3(4f, 0f, 4f));
            turned.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            sequence = Sequence("Track", new[] { Waypoint("Start", Vector3.zero), corner, turned });
        });

        // Cursor is the segment index plus the fraction along it. 0.5 is halfway to z 4, and 1.5
        // is halfway from (0,0,4) to (4,0,4), with no rotation yet. At 1.9375, close to the turned
        // waypoint, the blend has reached 45 degrees.
        sequence.Cursor = 0.5f;
        AssertNear(new Vector3(0f, 0f, 2f), _rig.position);
        sequence.Cursor = 1.5f;
        AssertNear(new Vector3(2f, 0f, 4f), _rig.position);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, _rig.rotation), 1);
        sequence.Cursor = 1.9375f;
        Assert.Equal(45f, _rig.rotation.eulerAngles.y, 1);
        // Cursor clamps to 2, one less than the number of waypoints, and takes the last waypoint's
        // 90 degree yaw.
        sequence.Cursor = 5f;
        Assert.Equal(2f, sequence.Cursor);
        Assert.Equal(90f, _rig.rotation.eulerAngles.y, 1);
    }

    [Fact]
    public void GatesHoldTheirWaypointUntilCompleted()
    {
        CameraTrackSequence sequence = null;
        Health enemy = null;
        Trigger qteTrigger = null;
        Load(() =>
        {
            AddRig();
            Add<SceneInfoManager>(Go("SceneInfo"), ("_player", Add<Player>(Go("Player"))));
            GameObject enemyPrefab = EngineHost.Prefab("Enemy");
            enemyPrefab.AddComponent<BoxCollider>();
            Add<Health>(enemyPrefab, ("_maxHp", 1));
            Add<Enemy>(enemyPrefab);
            Trigger wave = Add<Trigger>(Go("Wave"));
            SplineContainer path = Add<SplineContainer>(Go("Path"));
            path.Splines = new[] { new UnityEngine.Splines.Spline(new[] { new Vector3(0f, 0f, 20f), new Vector3(5f, 0f, 20f) }) };
            EnemyManager manager = Add<EnemyManager>(Go("Manager"), ("_trigger", wave), ("_enemyPrefabs", new[] { enemyPrefab.GetComponent<Enemy>() }), ("_paths", new[] { path }));
            // Entering this waypoint fires the wave trigger. The manager then spawns an enemy on
            // the path, and the cleared gate holds the rig until that enemy is gone.
            CameraWaypoint cleared = Waypoint("Cleared", new Vector3(0f, 0f, 4f), ("_continuation", CameraSequenceContinuation.AutoWithGate), ("_enteredTrigger", wave));
            Add<CameraEnemiesClearedGate>(cleared.gameObject, ("_enemySpawner", manager));
            qteTrigger = Add<Trigger>(Go("QteDone"));
            // A Manual waypoint waits here, and its QTE gate shows a marker on the Lock target at
            // z 10.
            CameraWaypoint qte = Waypoint("Qte", new Vector3(0f, 0f, 8f), ("_continuation", CameraSequenceContinuation.Manual));
            Add<CameraQteGate>(qte.gameObject, ("_qteMarkerTarget", Ahead("Lock", 10f)), ("_triggers", new[] { qteTrigger }));
            qte.gameObject.SetActive(false);
            sequence = Sequence("Track", new[] { Waypoint("Start", Vector3.zero), cleared, qte, Waypoint("End", new Vector3(0f, 0f, 12f)) },
                ("_playOnStart", true));
        });
        bool qteDone = false;
        qteTrigger.Triggered += () => qteDone = true;

        EngineHost.Run(3f);
        Assert.Equal(4f, _rig.position.z, 3);
        // The spawned enemy carries Unity's "(Clone)" suffix. One damage kills it, because its max
        // HP is 1.
        enemy = EngineHost.SceneObjects.Single(o => o.name == "Enemy(Clone)").GetComponent<Health>();
        enemy.TakeDamage(1);
        EngineHost.Run(3f);
        Assert.Equal(8f, _rig.position.z, 3);
        Assert.NotNull(Marker());

        // Clicking the marker fires the gate's trigger, and the rail moves on to z 12 in 1 s. The
        // marker is gone by the time the rig arrives.
        ClickMarker();
        Assert.True(qteDone);
        EngineHost.Run(1.5f);
        Assert.Equal(12f, _rig.position.z, 3);
        Assert.Null(Marker());
    }

    [Fact]
    public void EnteringAWaypointSetsTheCrosshairMode()
    {
        CameraWaypoint[] waypoints = null;
        Load(() =>
        {
            AddRig();
            waypoints = new[] { CameraSequenceControlMode.HoldFire, CameraSequenceControlMode.Cinematic, CameraSequenceControlMode.Free }
                .Select(mode => Waypoint(mode.ToString(), Vector3.zero, ("_controlMode", mode))).ToArray();
        });

        // Enter is called directly without a rail. HoldFire gives the mouse cursor, Cinematic
        // hides the crosshair and the system cursor, and Free restores the crosshair.
        waypoints[0].Enter();
        Assert.Equal(CrosshairMode.MouseCursor, CrosshairController.Instance.Mode);
        waypoints[1].Enter();
        Assert.Equal(CrosshairMode.Hidden, CrosshairController.Instance.Mode);
        Assert.False(Cursor.visible);
        waypoints[2].Enter();
        Assert.Equal(CrosshairMode.Crosshair, CrosshairController.Instance.Mode);
    }

    [Fact]
    public void SwitchChoosesTheNextSequenceByTheLastTrigger()
    {
        CameraTrackSequence sequence = null;
        CameraTrackSequence right = null;
        Trigger[] triggers = null;
        Load(() =>
        {
            AddRig();
            CameraTrackSequence left = Sequence("Left", new[] { Waypoint("L0", new Vector3(0f, 0f, 4f)), Waypoint("L1", new Vector3(-4f, 0f, 4f)) });
            right = Sequence("Right", new[] { Waypoint("R0", new Vector3(0f, 0f, 4f)), Waypoint("R1", new Vector3(4f, 0f, 4f)) });
            sequence = Sequence("Track", new[] { Waypoint("Start", Vector3.zero) }, ("_nextSequences", new[] { left, right }));
            triggers = new[] { Add<Trigger>(Go("ToRight")), Add<Trigger>(Go("ToLeft")), Add<Trigger>(Go("Broken")) };
            // The switch entries are a private nested type, so they are created and filled by
            // reflection. Each entry maps a trigger to an index into the sequence's next
            // sequences.
            Type entryType = typeof(CameraSequenceSwitch).GetNestedType("SequenceSwitchEntry", BindingFlags.NonPublic);
            object[] entries = triggers.Select((trigger, i) =>
            {
                object entry = Activator.CreateInstance(entryType);
                EngineHost.Set(entry, "Trigger", trigger);
                EngineHost.Set(entry, "NextSequenceIndex", new[] { 1, 0, 5 }[i]);
                return entry;
            }).ToArray();
            Add<CameraSequenceSwitch>(Go("Switch"), ("_sequence", sequence), ("_switches", entries));
        });

        // ToLeft (index 0) fires first, then ToRight (index 1). Broken's index of 5 is outside the
        // two next sequences, so it only logs an error and the last valid choice, 1 (Right),
        // stays.
        triggers[1].FireTrigger();
        triggers[0].FireTrigger();
        triggers[2].FireTrigger();
        Assert.Equal(1, sequence.NextSequenceIndex);
        Assert.Contains(EngineHost.Logs, l => l.StartsWith("Error: The next sequence index of 5"));

        // The track has only its start waypoint, so it hands over straight away to Right and ends
        // at (4,0,4).
        sequence.Play();
        EngineHost.Run(3f);
        AssertNear(new Vector3(4f, 0f, 4f), _rig.position);
    }

    [Fact]
    public void QteMarkerFollowsItsTargetOnScreenAndReportsClicks()
    {
        Transform target = null;
        QtePointMarker placed = null;
        Load(() =>
        {
            AddRig();
            target = Go("Target").transform;
            target.position = new Vector3(2f, 1f, 10f);
            GameObject canvas = EngineHost.SceneObjects.Single(o => o.name == "Canvas");
            placed = Add<QtePointMarker>(Go("Placed", canvas.transform), ("_target", target), ("_camera", _camera), ("_canvas", canvas.GetComponent<Canvas>()));
        });
        QteMarkerController.Instance.InstantiateQteMarker(target, out QtePointMarker marker);
        int clicks = 0;
        marker.Clicked += _ => clicks++;
        Image image = marker.GetComponent<Image>();

        EngineHost.Frame();
        // The marker sits at the target's screen projection with the depth of 10 removed. The
        // marker placed in the scene on the same target ends at the same point.
        AssertNear(_camera.WorldToScreenPoint(target.position) - new Vector3(0f, 0f, 10f), marker.transform.position);
        AssertNear(marker.transform.position, placed.transform.position);
        Assert.True(image.enabled);
        // Two samples 0.05 s apart differ, which shows the marker's scale pulses over time, here
        // within 0.75 to 1.25.
        EngineHost.Run(0.1f);
        float scale = marker.transform.localScale.x;
        EngineHost.Run(0.05f);
        Assert.NotEqual(scale, marker.transform.localScale.x);
        Assert.InRange(scale, 0.75f, 1.25f);

        EngineHost.MousePosition = marker.transform.position;
        EngineHost.Click();
        Assert.Equal(1, clicks);

        // A target behind the camera hides the marker image, and the click then hits nothing. A
        // target far to the side at x 50 hides it too.
        target.position = new Vector3(0f, 0f, -5f);
        EngineHost.Frame();
        Assert.False(image.enabled);
        Assert.Null(EngineHost.Click());
        target.position = new Vector3(50f, 0f, 5f);
        EngineHost.Frame();
        Assert.False(image.enabled);
    }

    [Fact]
    public void DoorOpensOnTheClickThenCompletesItsGate()
    {
        CameraWaypoint waypoint = null;
        DoorController door = null;
        Load(() =>
        {
            AddRig();
            waypoint = Waypoint("Door", Vector3.zero, ("_continuation", CameraSequenceContinuation.Manual));
            // With _completeWithClick false the click alone does not complete the waypoint. The
            // door completes it when it finishes opening.
            CameraQteGate gate = Add<CameraQteGate>(waypoint.gameObject, ("_qteMarkerTarget", Ahead("Handle", 5f)), ("_completeWithClick", false));
            GameObject doorObject = Go("DoorHinge");
            doorObject.transform.position = new Vector3(0f, 0f, 5f);
            door = Add<DoorController>(doorObject, ("_qteGate", gate), ("_openAngle", -90f), ("_durationSeconds", 1f));
        });
        int opened = 0;
        door.DoorOpened += () => opened++;

        // FinishWaiting is called before the click. At 0.5 s into the 1 s swing to -90 degrees the
        // yaw is partway, between 280 and 350.
        waypoint.FinishWaiting();
        ClickMarker();
        EngineHost.Run(0.5f);
        Assert.InRange(door.transform.rotation.eulerAngles.y, 280f, 350f);
        Assert.False(waypoint.CompletedRaised);
        EngineHost.Run(0.6f);
        // After the full second the yaw is 270, which is -90. Only now is the waypoint completed
        // and DoorOpened raised once.
        Assert.Equal(270f, door.transform.rotation.eulerAngles.y, 1);
        Assert.True(waypoint.CompletedRaised);
        Assert.Equal(1, opened);

        // Toggle closes the door back to identity. SetOpen(true) opens it again and raises
        // DoorOpened a second time.
        door.Toggle();
        EngineHost.Run(1.1f);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, door.transform.rotation), 1);
        door.SetOpen(true);
        EngineHost.Run(1.1f);
        Assert.Equal(2, opened);
    }

    [Fact]
    public void SlidingGateOpensOnTheClickAndCompletesFromItsAnimationEvent()
    {
        CameraWaypoint waypoint = null;
        SlidingGateController slidingGate = null;
        AudioSource source = null;
        Load(() =>
        {
            AddRig();
            waypoint = Waypoint("Gate", Vector3.zero, ("_continuation", CameraSequenceContinuation.Manual));
            CameraQteGate gate = Add<CameraQteGate>(waypoint.gameObject, ("_qteMarkerTarget", Ahead("Lever", 5f)), ("_completeWithClick", false));
            GameObject gateObject = Go("SlidingGate");
            source = Add<AudioSource>(gateObject);
            source.clip = Clip("grind", 2f);
            slidingGate = Add<SlidingGateController>(gateObject, ("_qteGate", gate), ("_audioSource", source));
            // An animation event at 1 s calls OnGateOpened, which is what completes the waypoint.
            // At 0.9 s it has not fired yet, and at 1.1 s it has.
            EngineHost.AddAnimationEvent(gateObject.GetComponent<Animator>(), "IsOpen", 1f, "OnGateOpened");
        });
        Animator animator = slidingGate.GetComponent<Animator>();
        int isOpen = Animator.StringToHash("IsOpen");

        waypoint.FinishWaiting();
        // The click sets the animator's IsOpen bool and starts the gate's audio.
        ClickMarker();
        Assert.True(animator.GetBool(isOpen));
        Assert.True(source.isPlaying);
        EngineHost.Run(0.9f);
        Assert.False(waypoint.CompletedRaised);
        EngineHost.Run(0.2f);
        Assert.True(waypoint.CompletedRaised);

        slidingGate.Toggle();
        Assert.False(animator.GetBool(isOpen));
    }

    [Fact]
    public void CameraFeelBobsKicksLooksAroundAndFacesTheCamera()
    {
        CameraHeadBob headBob = null;
        CameraRecoil recoil = null;
        Transform pivot = null;
        Transform billboard = null;
        Load(() =>
        {
            AddRig();
            headBob = Add<CameraHeadBob>(Go("Head", _rig), ("_speed", 6f));
            recoil = Add<CameraRecoil>(Go("Recoil", _rig));
            pivot = Go("Pivot", _rig).transform;
            Add<CameraConstrainedLookAround>(pivot.gameObject, ("_pivot", pivot));
            _camera.transform.position = new Vector3(10f, 10f, 0f);
            billboard = Add<Billboard>(Go("Sign"), ("_lockAxes", Billboard.LockAxis.X)).transform;
        });

        EngineHost.Run(0.3f);
        // A head bob speed of 6 lifts the camera within 0.3 s. At speed 0 it settles back to its
        // rest position within 2 s.
        Assert.True(headBob.transform.localPosition.y > 0.01f);
        headBob.Speed = 0f;
        EngineHost.Run(2f);
        Assert.True(headBob.transform.localPosition.magnitude < 0.005f);

        // The kick pitches the camera upward, which reads as an euler x above 300, and pushes it
        // back on z. Within 1.5 s it has recovered.
        recoil.PerformRecoilKick();
        EngineHost.Run(0.1f);
        Assert.True(recoil.transform.localRotation.eulerAngles.x > 300f);
        Assert.True(recoil.transform.localPosition.z < 0f);
        EngineHost.Run(1.5f);
        Assert.True(Quaternion.Angle(Quaternion.identity, recoil.transform.localRotation) < 0.1f);

        // With the mouse at x 1280 the pivot settles at 8 degrees of yaw. At x 700 it returns to
        // no rotation.
        EngineHost.MousePosition = new Vector2(1280f, 360f);
        EngineHost.Run(2f);
        Assert.Equal(8f, pivot.localRotation.eulerAngles.y, 1);
        EngineHost.MousePosition = new Vector2(700f, 360f);
        EngineHost.Run(2f);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, pivot.localRotation), 1);

        // The camera sits at (10,10,0) and the sign at the origin. Locking X removes the pitch
        // toward the raised camera, leaving only the 90 degree yaw toward it.
        Assert.Equal(0f, billboard.rotation.eulerAngles.x, 1);
        Assert.Equal(90f, billboard.rotation.eulerAngles.y, 1);
    }

    [Fact]
    public void WaypointCompletesOnceAndASingleTriggerFiresOnce()
    {
        CameraWaypoint waypoint = null;
        Trigger once = null;
        Load(() =>
        {
            AddRig();
            once = Add<Trigger>(Go("Once"), ("_singleTrigger", true));
            waypoint = Waypoint("Gate", Vector3.zero, ("_completedTrigger", once));
        });
        int completed = 0;
        int fired = 0;
        waypoint.Completed += _ => completed++;
        once.Triggered += () => fired++;

        // The second MarkComplete raises nothing. The single-fire trigger, fired once by the
        // completion, ignores the manual FireTrigger, so each count stays at 1.
        waypoint.MarkComplete();
        waypoint.MarkComplete();
        once.FireTrigger();

        Assert.Equal((1, 1), (completed, fired));
        Assert.True(once.HasBeenTriggered);
    }
}
