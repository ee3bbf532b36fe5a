// The host's part, standing in for the Unity scene and player: builds in code the objects that the
// game's scene would hold, with the real components from src/, sets the fields the scene would
// set, then runs frames while reading typed commands, one a line, and prints what the screen
// shows after each:
//   wait S | click TARGET | tap TARGET... | drag TARGET DX DY | lift | key K
// A TARGET is an object's name, a path A/B where names repeat, or X,Y in screen pixels.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Main builds the scene once with Build and keeps its Manager, then for each input line calls Run
/// and prints the screen with Show, even when Run threw. Run turns a command into one or more calls
/// of Step, setting the static Input fields before a step and clearing them after, so each press
/// and each release lasts one frame. Step hands Engine.Frame that step's touches plus the finger in
/// held, which stays down across commands from drag until lift. Point and Show both project through
/// Camera.main, so they rely on Build having tagged an active camera.
/// </summary>
public static class Program
{
    static Manager manager;
    /// <summary>
    /// The finger of a drag, kept down across commands until lift; null when no finger is held.
    /// </summary>
    static Touch? held;

    public static void Main()
    {
        manager = Build();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A blank line has no words and is skipped without a frame or a Show.
            if (words.Length == 0) continue;
            // A bad number, a missing word or an unknown target throws; the message is printed
            // after "? ", the loop goes on, and the screen is still shown.
            try { Run(words); }
            catch (Exception e) { Console.WriteLine("? " + e.Message); }
            Show();
        }
    }

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "wait":
                // Seconds times the frame rate, rounded: wait 0.5 at 60 frames a second runs 30
                // steps, while wait 0.005 rounds to 0 and runs none. A held drag finger is in each
                // of these frames.
                for (int n = (int)MathF.Round(float.Parse(w[1]) * Application.targetFrameRate); n > 0; n--) Step();
                break;
            case "click":
                // One frame with the button down at the target, then one reporting the release;
                // each flag is cleared after its frame so it is seen only once.
                Input.mousePosition = Point(w[1]);
                Input.mouseHeld = true;
                Step();
                Input.mouseHeld = false;
                Input.mouseUp = true;
                Step();
                Input.mouseUp = false;
                break;
            case "tap":
                // Each target is its own finger, numbered from 0 in order, so tap A B puts fingers
                // 0 and 1 down in one frame and lifts both in the next.
                var taps = w.Skip(1).Select((t, i) => new Touch { fingerId = i, phase = TouchPhase.Began, position = Point(t) }).ToArray();
                Step(taps);
                Step(taps.Select(t => t with { phase = TouchPhase.Ended }).ToArray());
                break;
            case "drag":
                var from = Point(w[1]);
                // Finger 10 goes down at the target in one frame and moves by DX,DY pixels in the
                // next, so drag Start 100 0 ends 100 pixels right of Start.
                held = new Touch { fingerId = 10, phase = TouchPhase.Began, position = from };
                Step();
                held = new Touch { fingerId = 10, phase = TouchPhase.Moved, position = from + new Vector2(float.Parse(w[2]), float.Parse(w[3])) };
                Step();
                // No step here: the finger stays Stationary in every later frame until lift.
                held = held.Value with { phase = TouchPhase.Stationary };
                break;
            case "lift":
                // With no drag held, Value throws InvalidOperationException, which Main prints.
                held = held.Value with { phase = TouchPhase.Ended };
                Step();
                // Cleared only after the Ended frame, so that frame still carries the finger.
                held = null;
                break;
            case "key":
                Input.keyDown = Enum.Parse<KeyCode>(w[1]);
                Step();
                Input.keyDown = null;
                break;
            default:
                throw new ArgumentException("unknown command " + w[0]);
        }
    }

    static void Step(params Touch[] taps)
    {
        // Taps first, the held finger last; with no arguments taps is empty, so touches is just
        // the held finger or nothing.
        Input.touches = held.HasValue ? taps.Append(held.Value).ToArray() : taps;
        Engine.Frame();
    }

    static Vector2 Point(string target)
    {
        var xy = target.Split(',');
        // Exactly one comma means pixel coordinates; anything else is looked up as a name.
        if (xy.Length == 2) return new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
        // The first active object in GameObject.all whose path ends in /TARGET, so Start matches
        // /MainMenu/Start, and a repeated name such as Ad needs FullScreenAd/Ad.
        var found = GameObject.all.FirstOrDefault(g => g.activeInHierarchy && PathOf(g).EndsWith("/" + target)) ?? throw new ArgumentException("no " + target);
        var p = Camera.main.WorldToScreenPoint(found.transform.position);
        return new Vector2(p.x, p.y);
    }

    /// <summary>
    /// A root gives /Name and each child appends /Name, so Start under MainMenu gives
    /// /MainMenu/Start; the leading slash is why Point's match on "/" + target never hits part of a
    /// name.
    /// </summary>
    static string PathOf(GameObject g) => (g.transform.parent ? PathOf(g.transform.parent.gameObject) : "") + "/" + g.name;

    /// <summary>The objects in front of the camera and inside the screen that are active with an enabled renderer.</summary>
    static void Show()
    {
        Console.WriteLine($"screen at {Time.time:0.00} s:");
        foreach (var g in GameObject.all.Where(g => g.activeInHierarchy && g.renderer && g.renderer.enabled))
        {
            var p = Camera.main.WorldToScreenPoint(g.transform.position);
            // Drops what is behind the camera (depth zero or less) or projects outside the pixel
            // area.
            if (p.z <= 0 || p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height) continue;
            // The parent's name is prefixed when any other object, active or not, has the same
            // name: the menu's Change button prints as MainMenu/Change because the camera's Change
            // group shares its name.
            var line = "  " + (g.transform.parent && GameObject.all.Count(o => o.name == g.name) > 1 ? g.transform.parent.gameObject.name + "/" : "") + g.name;
            var text = g.GetComponent<TextMesh>();
            if (text) line += $" \"{text.text}\"";
            var material = g.renderer.material;
            // Only a colour the game has set is printed, so untouched materials stay short.
            if (material.colorSet) line += $" color {material.color.r:0.00},{material.color.g:0.00},{material.color.b:0.00}";
            var offset = material.mainTextureOffset;
            if (offset.x != 0 || offset.y != 0) line += $" offset {offset.x:0.000},{offset.y:0.000}";
            var button = g.GetComponent<ClickAnimation>();
            // A button's scale as a share of its actualScale, so 1.2 against 1 prints x1.20;
            // skipped when the two are equal or when actualScale.x is 0, which would divide by
            // zero.
            if (button && button.actualScale.x != 0 && g.transform.localScale.x != button.actualScale.x) line += $" x{g.transform.localScale.x / button.actualScale.x:0.00}";
            Console.WriteLine(line);
        }
        Console.WriteLine($"  ride {Angles(manager.turn.transform)} head {Angles(manager.head.transform)}");
    }

    static string Angles(Transform t)
    {
        // Each angle is in [0, 360) and is printed rounded to whole degrees.
        var e = t.localRotation.eulerAngles;
        return $"{e.x:0},{e.y:0},{e.z:0}";
    }

    /// <summary>The scene: what Unity would load before it calls the scripts.</summary>
    public static Manager Build()
    {
        // Inactive, so everything under it is a template that is not active in the hierarchy and
        // is skipped by Show and Point.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var m = new GameObject("Manager").AddComponent<Manager>();
        // View(x, y, z, pitch, yaw): view 0 turns 180 degrees to face the menu at z -15, and the
        // others look along +z toward the ride.
        m.TargetLookat = new[] { View(0, 2, -10, 0, 180), View(0, 3, -8, 7, 0), View(0, 2.5f, -7, 4, 0), View(2, 2.5f, -6, 5, -18), View(0, 4, -9, 12, 0) };

        // The main menu, in view of TargetLookat[0], which looks along -z.
        var menu = Make("MainMenu", null, 0, 0, -15, false);
        Button("Start", menu, 0, 3.2f, 0, "Start", m);
        Button("Continue", menu, 0, 2, 0, "Continue", m);
        Button("Change", menu, 0, 0.8f, 0, "Change", m);
        Button("More", menu, 2.5f, 0.8f, 0, "More", m);
        Button("Quit", menu, -2.5f, 0.8f, 0, "Quit", m);
        // The icon holder has no renderer; its Ad child has a collider but starts inactive.
        m.iconAd = Make("IconAd", menu, -3.2f, 3.5f, 0, false).AddComponent<AdIcon>();
        m.iconAd.appNames = new[] { "game" };
        var icon = Make("Ad", m.iconAd.gameObject, 0, 0, 0);
        icon.AddComponent<BoxCollider>();
        icon.SetActive(false);

        // The ride, its head, the handle with its rope, and the six tethers.
        var ride = Make("Ride", null, 0, 1, 0);
        m.turn = ride.AddComponent<Turn>();
        m.turn.toAngle = Quaternion.identity;
        m.head = Make("Head", ride, 0, 0.6f, 1.2f).AddComponent<HeadTurn>();
        m.head.toAngle = Quaternion.identity;
        m.head.strokeAmount = 1;
        m.riderPos = Make("RiderPos", ride, 0, 0.9f, 0, false).transform;
        var handle = Make("Handle", ride, 0, 1.5f, 0.6f, false);
        m.handle = handle.transform;
        var rope = handle.AddComponent<RopeHandler>();
        rope.line = handle.AddComponent<LineRenderer>();
        rope.line.enabled = false;
        rope.start = handle.transform;

        var sounds = new GameObject("Sounds");
        var click = Sound(sounds, "click");
        var unchain = Make("UnchainEffect", prefabs, 0, 0, 0);
        m.attaches = Make("Attaches", ride, 0, 0, 0, false);
        string[] names = { "Hip", "Hand", "LeftLeg", "LeftFoot", "RightLeg", "RightFoot" };
        // Local x,y under Attaches for the name at the same index, so Hand sits at (1.5, 3.5); the
        // two arrays must stay in step.
        float[,] at = { { -1.5f, 3 }, { 1.5f, 3.5f }, { -1.9f, 1.5f }, { -1.2f, 0 }, { 1.9f, 2 }, { 1.2f, 0.5f } };
        for (int i = 0; i < names.Length; i++)
        {
            var attach = Make(names[i] + "Attach", m.attaches, at[i, 0], at[i, 1], 0, false);
            attach.AddComponent<SpringJoint>();
            var tether = Make(names[i] + "Tether", attach, 0, 0, 0);
            tether.tag = "Attacher";
            // Tethers share layer 9 with the gold nugget; buttons are on layer 8.
            tether.layer = 9;
            tether.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            tether.AddComponent<BoxCollider>();
            Make("Ring", tether, 0, 0, 0, false);
            var joints = tether.AddComponent<Joints>();
            joints.unchainEffect = unchain;
            joints.clicks = new[] { click };
            // Only the Hand tether is linked to the handle's rope.
            if (names[i] == "Hand") joints.CutTheRope = rope;
        }
        // Deactivated after its children are built, so all six tethers start hidden.
        m.attaches.SetActive(false);

        // Prefabs: the rope tail, the riders (riders[0] woman, riders[1] man), the gold.
        var ropeTail = Make("RopeTail", prefabs, 0, 0, 0, false);
        var ropeRoot = Make("RopeRoot", ropeTail, 0, 0, 0, false);
        ropeRoot.AddComponent<CharacterJoint>();
        var tail = ropeRoot.AddComponent<RopeHandler>();
        tail.line = ropeRoot.AddComponent<LineRenderer>();
        // The rope root's line ends at the tail object, its parent; both riders get this one tail
        // prefab.
        tail.finish = ropeTail.transform;
        m.riders = new[] { Rider("Woman", prefabs, ropeTail), Rider("Man", prefabs, ropeTail) };

        var gold = Make("Gold", prefabs, 0, 0, 0);
        gold.AddComponent<Rigidbody>();
        gold.AddComponent<BoxCollider>();
        var nugget = Make("Nugget", gold, 0, 0, 0, false);
        nugget.tag = "Gold";
        nugget.layer = 9;
        nugget.AddComponent<BoxCollider>();
        var pack = Make("GoldPack", prefabs, 2.5f, 1, -2, false).AddComponent<GoldPack>();
        pack.gold = gold;
        pack.amount = 10;
        m.goldPack = pack.gameObject;
        m.goldPick = new AudioClip { name = "goldPick" };

        var back = Make("Background", null, 0, 3, 12);
        var scroll = back.AddComponent<ScrolltextureOffset>();
        scroll.matObject = back;
        scroll.scroll = new Vector2(0.0005f, 0);

        // The camera and what hangs in front of it.
        var cam = Make("Camera", null, 0, 2, -10, false);
        cam.transform.rotation = m.TargetLookat[0].rotation;
        cam.tag = "MainCamera";
        m.camT = cam.transform;
        m.camMain = cam.AddComponent<Camera>();
        m.camTurn = cam.AddComponent<CameraTurn>();
        m.camTurn.enabled = false;
        m.camTurn.turnAround = ride.transform;
        m.camTurn.cameraT = cam.transform;

        // Children of the camera move with it and so stay on screen as it travels.
        var change = Make("Change", cam, 0, 0, 0, false);
        Button("ChangeIt", change, 0, -2.6f, 6, "ChangeIt", m);
        change.SetActive(false);
        Button("Menu", cam, -3.6f, 2.2f, 6, "Menu", m).SetActive(false);
        var board = Make("Board", cam, 0, 0, 0, false);
        m.timeText = Text("Time", board, -1.5f, 2.6f, 7, "1:30", true).GetComponent<TextMesh>();
        var score = Text("Score", board, 1.5f, 2.6f, 7, "0", true);
        m.scoreText = score.GetComponent<TextMesh>();
        m.scoreT = score.transform;
        board.SetActive(false);
        Button("NextLevel", cam, 0, -2.6f, 6, "Continue", m).SetActive(false);
        // FullScreenAd has no renderer; its Ad child, 8 units ahead, does, and the Close button
        // sits half a unit nearer the camera.
        var ad = Make("Ad", Make("FullScreenAd", cam, 0, 0, 0, false), 0, 0, 8);
        Button("Close", ad, -2, 2.5f, -0.5f, "CloseAd", m);
        // These texts are hidden by a disabled renderer, not by deactivation; Ready, Go, Over and
        // Completed share one spot.
        m.readyR = Text("Ready", cam, 0, 1, 6, "Ready", false);
        m.levelNoR = Text("Level", cam, 0, 0.3f, 6, "", false);
        m.goR = Text("Go", cam, 0, 1, 6, "Go", false);
        m.overR = Text("Over", cam, 0, 1, 6, "Over", false);
        m.completedR = Text("Completed", cam, 0, 1, 6, "Completed", false);
        m.joystick = Make("Joystick", cam, 0, 0, 0, false);
        Pad("LeftJoyPad", m.joystick, -3, 1, m);
        Pad("RightJoyPad", m.joystick, 3, 2, m);

        m.backMusic = sounds.AddComponent<AudioSource>();
        m.yehaw = Sound(sounds, "yehaw");
        m.screams = new[] { Sound(sounds, "ManScream1"), Sound(sounds, "ManScream2"), Sound(sounds, "WomanScream1"), Sound(sounds, "WomanScream2") };
        return m;
    }

    static GameObject Make(string name, GameObject parent, float x, float y, float z, bool visible = true)
    {
        var g = new GameObject(name);
        // The parent is set first so the coordinates that follow are local to it.
        if (parent != null) g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(x, y, z);
        g.transform.localRotation = Quaternion.identity;
        if (visible) g.AddComponent<Renderer>();
        return g;
    }

    static Transform View(float x, float y, float z, float pitch, float yaw)
    {
        var view = Make("View", null, x, y, z, false).transform;
        view.rotation = Quaternion.Euler(pitch, yaw, 0);
        return view;
    }

    static GameObject Button(string name, GameObject parent, float x, float y, float z, string command, Manager m)
    {
        // Buttons are visible, on layer 8, with a box collider, and hand their command string to
        // the Manager.
        var g = Make(name, parent, x, y, z);
        g.layer = 8;
        g.AddComponent<BoxCollider>();
        var click = g.AddComponent<ClickAnimation>();
        click.command = command;
        click.clickHandler = m;
        return g;
    }

    static Renderer Text(string name, GameObject parent, float x, float y, float z, string text, bool shown)
    {
        var g = Make(name, parent, x, y, z);
        g.AddComponent<TextMesh>().text = text;
        g.renderer.enabled = shown;
        return g.renderer;
    }

    static AudioSource Sound(GameObject g, string clip)
    {
        var source = g.AddComponent<AudioSource>();
        source.clip = new AudioClip { name = clip };
        return source;
    }

    static void Pad(string name, GameObject joystick, float x, int number, Manager m)
    {
        var pad = Make(name, joystick, x, -1.5f, 4);
        pad.AddComponent<BoxCollider>();
        // The knob is named from the pad, LeftJoyPad giving LeftJoyHead, at 0.6 scale.
        Make(name.Replace("Pad", "Head"), pad, 0, 0, 0).transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        var stick = pad.AddComponent<Joystick>();
        stick.joystickNo = number;
        stick.manager = m;
    }

    static GameObject Rider(string name, GameObject prefabs, GameObject ropeTail)
    {
        var rider = Make(name, prefabs, 0, 0, 0);
        var joints = rider.AddComponent<AttachJoints>();
        joints.ropeTail = ropeTail;
        // Each bone is invisible and has a Rigidbody; the array holds its transform and a null
        // second slot.
        Transform[] Joint(string bone, float x, float y)
        {
            var b = Make(bone, rider, x, y, 0, false);
            b.AddComponent<Rigidbody>();
            return new[] { b.transform, null };
        }
        joints.hipJoint = Joint("Hips", 0, 0.3f);
        joints.handJoint = Joint("LeftHand", 0.3f, 1.1f);
        Make("mixamorig:LeftHandIndex1", joints.handJoint[0].gameObject, 0, 0.1f, 0, false);
        joints.leftLegJoint = Joint("LeftUpLeg", -0.2f, 0);
        joints.leftFootJoint = Joint("LeftFoot", -0.3f, -0.6f);
        joints.rightLegJoint = Joint("RightUpLeg", 0.2f, 0);
        joints.rightFootJoint = Joint("RightFoot", 0.3f, -0.6f);
        return rider;
    }
}
