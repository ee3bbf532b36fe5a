using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that play rests on, run in this process on the engine stand-in, frame by frame.</summary>
public class RuleTests
{
    public RuleTests()
    {
        // Destroying a root also kills its children. Deactivating it first keeps the cleanup frame
        // from running their Start or Update, since only active objects are run.
        foreach (var root in GameObject.all.Where(g => g.transform.parent == null).ToList())
        {
            root.SetActive(false);
            UnityEngine.Object.Destroy(root);
        }
        Input.touches = new Touch[0];
        // A Destroy with no delay falls due at the current Time.time, so this one frame removes
        // the old objects.
        Engine.Frame();
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    static Camera NewCamera() => new GameObject("Camera").AddComponent<Camera>();

    /// <summary>
    /// Engine.Call finds methods by name, private ones included, so this private ButtonCommand
    /// receives the command.
    /// </summary>
    public class Recorder : MonoBehaviour
    {
        public string command;
        void ButtonCommand(string command) => this.command = command;
    }

    [Fact]
    public void A_button_fires_only_when_the_release_is_over_it()
    {
        var camera = NewCamera();
        var button = new GameObject("Button") { layer = 8 };
        button.transform.position = new Vector3(0, 0, 5);
        button.AddComponent<BoxCollider>();
        var click = button.AddComponent<ClickAnimation>();
        var recorder = button.AddComponent<Recorder>();
        click.command = "Go";
        click.clickHandler = recorder;
        Frames(20);
        var over = camera.WorldToScreenPoint(button.transform.position);
        // Presses over the button for one frame, then releases at the given point on the next
        // frame. Each flag is cleared so it holds for a single frame.
        void Click(Vector3 release)
        {
            Input.mousePosition = over;
            Input.mouseHeld = true;
            Engine.Frame();
            Input.mouseHeld = false;
            Input.mousePosition = release;
            Input.mouseUp = true;
            Engine.Frame();
            Input.mouseUp = false;
        }
        // Releasing at (10,10), away from the button, must fire nothing, even though the press
        // began over it.
        Click(new Vector3(10, 10, 0));
        Assert.Null(recorder.command);
        Click(over);
        Assert.Equal("Go", recorder.command);
    }

    [Fact]
    public void A_tether_drains_faster_when_fewer_remain_and_a_tap_never_lifts_it_past_full()
    {
        var attach = new GameObject("Attach");
        var spring = attach.AddComponent<SpringJoint>();
        var tether = new GameObject("Tether");
        tether.transform.parent = attach.transform;
        tether.AddComponent<Renderer>();
        new GameObject("Ring").transform.parent = tether.transform;
        var joints = tether.AddComponent<Joints>();
        joints.clicks = new[] { attach.AddComponent<AudioSource>() };
        // Manager.started is false, so no drain happens while the tether is set up and first
        // tapped.
        Manager.started = false;
        Frames(1);
        joints.ButtonCommand(string.Empty);
        Frames(1);
        // A tap on a full tether leaves the spring at 2000.
        Assert.Equal(2000f, spring.spring);
        float Drained(float attachers)
        {
            // Twenty taps refill the tether before each run, so both runs start from 2000.
            for (int i = 0; i < 20; i++) joints.ButtonCommand(string.Empty);
            Manager.started = true;
            Manager.gameSpeed = 1f;
            Manager.activeAttacher = attachers;
            // Sixty frames at game speed 1 are run. The drain is the spring lost from 2000, and
            // with 2 attachers left it must be more than twice the drain with 6.
            Frames(60);
            Manager.started = false;
            return 2000f - spring.spring;
        }
        try
        {
            float six = Drained(6), two = Drained(2);
            Assert.True(six > 0 && two > 2 * six, $"six {six}, two {two}");
        }
        finally
        {
            Manager.started = false;
        }
    }

    [Fact]
    public void Joystick_deflection_stops_at_the_pad_edge_and_a_locked_axis_stays_0()
    {
        var camera = NewCamera();
        var holder = new GameObject("Manager");
        // The holder is inactive, so the Manager, Turn and HeadTurn added to it get no OnEnable,
        // Start or Update; only the Joystick acts on them.
        holder.SetActive(false);
        var manager = holder.AddComponent<Manager>();
        manager.turn = holder.AddComponent<Turn>();
        manager.head = holder.AddComponent<HeadTurn>();
        var pad = new GameObject("Pad");
        pad.transform.position = new Vector3(0, 0, 4);
        pad.AddComponent<BoxCollider>();
        new GameObject("Head").transform.parent = pad.transform;
        var stick = pad.AddComponent<Joystick>();
        stick.joystickNo = 1;
        stick.manager = manager;
        Frames(1);
        var centre = camera.WorldToScreenPoint(pad.transform.position);
        void Finger(TouchPhase phase, float x, float y)
        {
            // Each call puts one touch at the given offset from the pad's screen centre and runs a
            // frame.
            Input.touches = new[] { new Touch { phase = phase, position = new Vector2(centre.x + x, centre.y + y) } };
            Engine.Frame();
        }
        Vector3 Tilt(float x, float y)
        {
            Finger(TouchPhase.Began, 0, 0);
            Finger(TouchPhase.Moved, x, y);
            // The angles are read while the finger is still down, because ending the touch
            // recentres them.
            var angles = manager.turn.toAngle.eulerAngles;
            Finger(TouchPhase.Ended, x, y);
            return angles;
        }
        // Drags of 2000 and 8000 pixels both give 330, so the tilt is capped at the pad's edge. A
        // 2-pixel drag gives only a small tilt, between 331 and 359.9.
        Assert.Equal(330f, Tilt(2000, 0).z, 2);
        Assert.Equal(330f, Tilt(8000, 0).z, 2);
        Assert.InRange(Tilt(2, 0).z, 331f, 359.9f);
        stick.moveAxis = Joystick.Axis.HORIZONTAL;
        var locked = Tilt(2000, 2000);
        // With the stick locked to HORIZONTAL, the vertical half of a diagonal drag leaves x at 0
        // while z still tilts.
        Assert.Equal(0f, locked.x, 2);
        Assert.InRange(locked.z, 300f, 340f);
    }

    [Fact]
    public void A_gold_pack_bursts_between_half_its_amount_and_one_less()
    {
        var prefabs = new GameObject("Prefabs");
        // The inactive parent keeps the template Gold from running. Instantiate gives each clone
        // no parent, so the clones are active.
        prefabs.SetActive(false);
        var gold = new GameObject("Gold");
        gold.transform.parent = prefabs.transform;
        gold.AddComponent<Rigidbody>();
        int Pieces() => GameObject.all.Count(g => g.name == "Gold(Clone)");
        var counts = Enumerable.Range(0, 40).Select(_ =>
        {
            var pack = new GameObject("Pack").AddComponent<GoldPack>();
            pack.gold = gold;
            pack.amount = 6;
            int before = Pieces();
            Engine.Frame();
            return Pieces() - before;
        }).Distinct().OrderBy(c => c).ToArray();
        Assert.Equal(new[] { 3, 4, 5 }, counts);
    }

    [Fact]
    public void Continue_from_the_menu_and_after_a_win_set_the_speed_by_level()
    {
        // A fresh temporary folder is set as the persistent data path before the game is built.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("game").FullName);
        var manager = Program.Build();
        PlayerPrefs.SetInt("LastLevel", 3);
        manager.ButtonCommand("Continue");
        Assert.Equal(3, manager.level);
        // Speed is 0.4 + 0.15 × level, so level 3 gives 0.85.
        Assert.Equal(0.4f + 3 * 0.15f, Manager.gameSpeed, 4);
        manager.level = 4;
        // The second Continue gives level 4's speed of 1.0, though LastLevel still holds 3, so it
        // uses the manager's current level.
        manager.ButtonCommand("Continue");
        Assert.Equal(0.4f + 4 * 0.15f, Manager.gameSpeed, 4);
    }

    [Fact]
    public void Ad_config_decimals_read_the_same_in_a_comma_locale()
    {
        Manager.me = Program.Build();
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // In de-DE the comma is the decimal separator, so "1.5" read by the current culture would
        // not give 1.5. The old culture is put back in finally.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            AdsManager.ParseConfig("<Ads InterstitialSpan=\"1.5\" />");
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal(1.5f, AdsManager.interstitialSpan);
    }
}
