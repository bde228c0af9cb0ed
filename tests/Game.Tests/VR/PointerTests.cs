/*
 * Unit tests build small scenes in-process, such as a head camera with a LaserPointer, buttons
 * with TeleportEventListener, a world-space canvas and a stick. They drive the
 * LaserPointerInputModule made in the constructor with the mouse position and button, stepping
 * PlayerLoop so it can raycast and send events. Button's listeners write each hover and click,
 * tagged with the gaze type, to events, which the assertions compare in order. The HostApp tests
 * write prefab files to the temp folder, place them in a running host application, aim a hand or
 * the mouse at objects by path and check the logged lines.
 */
using System.Collections.Generic;
using System.Linq;
using Baidu.VR;
using Baidu.VR.Zion.Global.Event;
using UnityEngine;
using Xunit;

namespace Game.Tests.VR
{
    // VR pointer (004): the input module drives LaserPointer, the cursor's PointerEvent, Teleport
    // and TouchEventModule from the engine's mouse and touch input; ControllerStick draws the stick.
    public class PointerTests
    {
        // A smart-home hall as the scene holds it: the hot-fix's buttons are host TeleportEventListeners 5 m ahead of the head.
        const string Hall = @"
SmartHome
  : NetworkCustomStatus
  : XRBehaviourUnity scriptClassName=Hotfix.Custom.WorldCongress.ZhinengJiaJu ExtralDatas=[@Girl, @Rest, @Study, @Recreation, @GetUp]
  Girl
    : baidu_renwu2_controller
  Rest
    : Transform localPosition=1,1.6,5
    : BoxCollider
    : TeleportEventListener
  Study
    : TeleportEventListener
  Recreation
    : TeleportEventListener
  GetUp
    : TeleportEventListener
";
        /// <summary>
        /// The eye is 1.6 m up at x 1; Button() and the Hall's Rest at 1,1.6,5 both sit 5 m
        /// straight ahead of it, on the ray through the screen centre.
        /// </summary>
        static readonly Vector3 Eye = new Vector3(1, 1.6f, 0);
        /// <summary>
        /// xUnit makes a new instance for each test, so this list starts empty every time.
        /// </summary>
        readonly List<string> events = new List<string>();

        public PointerTests()
        {
            // The mouse starts at the screen centre, so a Mouse-gaze laser aims straight along +z
            // until a test moves it.
            PlayerLoop.Reset();
            new GameObject("EventSystem").AddComponent<LaserPointerInputModule>();
            Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
        }

        // A head camera at the eye, looking along +z, and its laser pointer.
        static LaserPointer Laser(Teleport.GazeType type, GameObject cursorPrefab = null)
        {
            var head = new GameObject("Head");
            head.transform.position = Eye;
            head.AddComponent<Camera>();
            var go = new GameObject("Laser");
            // The LaserPointer is added while its object is inactive and activated only after
            // gazeType and pointerPrefab are set, so its Awake and OnEnable run with them in
            // place.
            go.SetActive(false);
            go.transform.SetParent(head.transform, false);
            var laser = go.AddComponent<LaserPointer>();
            laser.gazeType = type;
            laser.pointerPrefab = cursorPrefab;
            go.SetActive(true);
            return laser;
        }

        // A button 5 m ahead whose hovers and clicks are written to events.
        TeleportEventListener Button()
        {
            var go = new GameObject("Button");
            // The default 1 m BoxCollider centred 5 m ahead lies on the centre ray, so a Mouse
            // laser at screen centre hovers it.
            go.transform.position = Eye + new Vector3(0, 0, 5);
            go.AddComponent<BoxCollider>();
            var button = go.AddComponent<TeleportEventListener>();
            button.onHoverEnter += t => events.Add("enter " + t);
            button.onHoverExit += t => events.Add("exit " + t);
            button.onTriggerClick += t => events.Add("click " + t);
            return button;
        }

        static void Click()
        {
            // Press in one frame and release in the next, so the module sees a down and then an
            // up.
            Input.SetMouseButton(0, true);
            PlayerLoop.Step();
            Input.SetMouseButton(0, false);
            PlayerLoop.Step();
        }

        /// <summary>
        /// Compares positions within 1 mm and puts both vectors in the failure message.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"{expected} != {actual}");

        [Fact]
        public void The_mouse_ray_hits_a_collider_and_the_cursor_sits_at_the_hit_scaled_by_distance()
        {
            var box = new GameObject("Box");
            box.transform.position = Eye + new Vector3(2, 0, 8);
            box.AddComponent<BoxCollider>();
            var laser = Laser(Teleport.GazeType.Mouse, new GameObject("Cursor"));
            // 270 px right of centre on a 1080 px high screen with a 60° view: x/z = 0.25 * 2 tan 30°
            Input.mousePosition += new Vector3(270, 0);

            PlayerLoop.Step();

            Assert.Same(box, laser.CurHitObject);
            // The default 1 m box centred at z 8 has its near face at z 7.5, so the hit is 7.5 m
            // ahead at x = 7.5 × 0.5 × tan 30° ≈ 2.17 from the eye, inside the box's 1.5 to 2.5.
            var hit = Eye + new Vector3(7.5f * 0.5f * Mathf.Tan(30 * Mathf.Deg2Rad), 0, 7.5f);
            // The cursor sits pointerDistance beyond the hit along the ray from the eye.
            var cursor = hit + (hit - Eye).normalized * laser.pointerDistance;
            Near(cursor, laser.pointer.transform.position);
            // The expected scale is tan 30° / tan 60°, one third, of the cursor's distance from
            // the eye, times pointerScaleCoefficient.
            float scale = Mathf.Tan(30 * Mathf.Deg2Rad) / Mathf.Tan(60 * Mathf.Deg2Rad) * Vector3.Distance(cursor, Eye) * laser.pointerScaleCoefficient;
            Near(Vector3.one * scale, laser.pointer.transform.localScale);
        }

        [Fact]
        public void From_HostApp_the_mouse_lines_aim_and_press_the_pointer_onto_a_hall_button()
        {
            // The process id in the file name keeps concurrent runs from sharing one file.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"hall{System.Environment.ProcessId}.prefab");
            // The hall gets an AnimatorManager, a NetworkCustomStatus with Id 803 and a StartPoint
            // child, so a press on Rest is logged as a server status line for 803.
            System.IO.File.WriteAllText(file, Hall.Replace("  : NetworkCustomStatus", "  : AnimatorManager\n  : NetworkCustomStatus Id=803") + "  StartPoint\n");

            // On the desktop the third-person camera's ray to the button passes through the player's own body, which it ignores.
            string output = HostAppRun.Run("--platform 4", "place " + file, "point SmartHome/Rest", "mouse down", "mouse up");

            Assert.Contains("[Server] status 803 Rest", output);
        }

        [Fact]
        public void From_HostApp_a_hand_trigger_clicks_the_bracelet_a_window_and_a_seat_but_not_off_its_press()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"seat{System.Environment.ProcessId}.prefab");
            System.IO.File.WriteAllText(file, @"
Seat
  : Transform localPosition=0,0,6
  : XRBehaviourUnity scriptClassName=Hotfix.Standard.BigWorld.Apollo.Apollo_YunDaiJia ExtralDatas=[@Video, @Anchor, @Sit, @Stand]
  Video
    : Transform localPosition=0,3,0
    : VideoPlayer
  Anchor
    : Transform localPosition=-2,0,0
  Sit
    : Transform localPosition=0,1,0
    : BoxCollider
    : TeleportEventListener
  Stand
    : Transform localPosition=0,1,0
    : BoxCollider
    : TeleportEventListener
");
            const string Bracelet = "Player/LeftHand/Bracelet/", Friends = "Canvas/Window/FriendPanel/";

            // The hands aim by path and press their triggers under several button names; the first
            // press on Stand goes down there, moves to Video and comes up on it, then a full press
            // on Stand follows.
            string output = HostAppRun.Run("--platform 1", "place " + file,
                "aim right " + Bracelet + "Model", "aim right " + Bracelet + "PupWindowParent/BraceletMainPanel/Btns/Buttons/Friend", "button TRIGGER_R",
                "frames 3", "aim left " + Friends + "Tabs/Add", "button Trigger", "look " + Friends + "AddPage",
                "aim right Seat/Sit", "button RightTrigger",
                "aim right Seat/Stand", "button RightTrigger down", "aim right Seat/Video", "button RightTrigger up", "aim right Seat/Stand", "button RightTrigger");

            Assert.Contains("ShowFriendPanel", output);
            Assert.Contains("[Look] " + Friends + "AddPage: shown", output);
            Assert.Contains("[ApolloPark] 玩家坐下到 5G云驾驶", output);
            // A press on the stand button released off it clicks nothing; a press released on it stands.
            Assert.True(output.IndexOf("[ApolloPark] 玩家站起") > output.LastIndexOf("> aim right Seat/Stand"), output);
        }

        [Fact]
        public void From_HostApp_the_hands_alone_open_the_big_map_and_a_building_press_the_settings_window_and_the_camera_shutter()
        {
            const string Menu = "Player/LeftHand/Bracelet/PupWindowParent/BraceletMainPanel/", Settings = "Canvas/Window/SettingsWindow/";

            // On the headset the bracelet model is aimed at for a second, then the map, area 101,
            // the settings window, its exit prompt's Cancel, Close (once released off it, once
            // fully) and the camera shutter are pressed in turn.
            string output = HostAppRun.Run("--platform 1", "aim right Player/LeftHand/Bracelet/Model", "wait 1",
                "aim right " + Menu + "Btns/OpenMap", "button RightTrigger", "aim right " + Menu + "OpenBigMap", "button RightTrigger", "frames 3",
                "aim right Canvas/Window/BigMap/Map/101", "button RightTrigger", "frames 3",
                "aim right Canvas/Window/ActivityPage/Page/Back", "button RightTrigger", "aim right Canvas/Window/BigMap/Close", "button RightTrigger",
                "aim right " + Menu + "Btns/Buttons/Setting", "button RightTrigger", "frames 3",
                "aim right " + Settings + "SettingTab/ExitLogin", "button RightTrigger", "frames 3",
                "aim right Canvas/Window/ServiceRetaining/Cancel", "button RightTrigger", "frames 3",
                "aim right " + Settings + "Close", "button RightTrigger down", "aim right " + Settings + "Title", "button RightTrigger up",
                "look Canvas/Window/SettingsWindow", "aim right " + Settings + "Close", "button RightTrigger", "look Canvas/Window/SettingsWindow",
                "aim right Player/LeftHand/Bracelet/Model", "wait 1", "aim right " + Menu + "Btns/Buttons/Camera", "button RightTrigger", "frames 3",
                "aim right Canvas/Panel/CameraShootPanel/CameraBtn", "button RightTrigger", "wait 5");

            Assert.DoesNotContain("[Exception]", output);
            // Pressing area 101 on the big map asks the server for that area's activity list in
            // space 1.
            Assert.Contains("[Server] GetActivityList space 1 area 101", output);
            Assert.Contains("[Dialog] warm_prompt: settings_prompt_exitLogin", output);
            Assert.Contains("hideWindow.......ServiceRetaining", output);
            // The press on Close released off it leaves the window open; the next press closes it.
            Assert.Contains("[Look] Canvas/Window/SettingsWindow: shown", output);
            Assert.Contains("[Look] Canvas/Window/SettingsWindow: hidden", output);
            // The shutter press must lead to a material upload within the five seconds waited.
            Assert.Contains("[Server] MATERIAL_UPLOAD", output);
        }

        // A list's rows lie one under another, so the hand presses the row it aims at (the last row drawn took every press).
        [Fact]
        public void From_HostApp_the_hands_press_a_lists_own_row_in_the_friend_window_the_share_picker_and_the_avatar_editor()
        {
            const string Bracelet = "Player/LeftHand/Bracelet/", Menu = Bracelet + "PupWindowParent/BraceletMainPanel/Btns/Buttons/";
            const string Friends = "Canvas/Window/FriendPanel/", Album = "Canvas/Panel/panel_PhotoAlbum/", Picker = "Canvas/Window/PhotoShoreFriendListBG/";
            // Press turns each path into an aim, a right-trigger press and a one-second wait.
            static string[] Press(params string[] paths) => paths.SelectMany(p => new[] { "aim right " + p, "button RightTrigger", "wait 1" }).ToArray();
            string[] open = { "aim right " + Bracelet + "Model", "wait 1" };

            // The friend run searches for a name and applies, has two other accounts apply to
            // 1001, then presses the first rows of the request and friend lists.
            string friends = HostAppRun.Run("--platform 1", open.Concat(Press(Menu + "Friend", Friends + "Tabs/Add"))
                .Append($"type {Friends}AddPage/Find/Name 星河").Concat(Press(Friends + "AddPage/Find/Search", Friends + "AddPage/AddView/Content/Found[0]/Add"))
                .Concat(new[] { "server as 1003 apply 1001", "server as 1002 apply 1001", "wait 1" })
                .Concat(Press(Friends + "Tabs/Request", Friends + "RequestView/Content/Request[0]/Agree", Friends + "Tabs/List", Friends + "ListView/Content/Friend[0]/Call")).ToArray());
            Assert.Contains("[Server] 云端探索者 applies to 星河漫游者", friends);
            // The latest request and the online friend come first.
            Assert.Contains("[Server] 云端探索者 accepts 小度同学", friends);
            Assert.Contains("[Server] 云端探索者 calls 小度同学", friends);

            // The two server lines come before the bracelet opens; the share then picks photo p4
            // and the picker's first friend.
            string share = HostAppRun.Run("--platform 1", new[] { "server as 1004 apply 1001", "server as 1001 reply 1004 yes" }.Concat(open)
                .Concat(Press(Menu + "Album", Album + "Top/Friend", Album + "CreateView/FriendShareView/Viewport/Content/p4", Album + "Preview/ShareOrDelete/Share",
                    Picker + "List/Content/Friend[0]", Picker + "Send")).ToArray());
            Assert.Contains("[Server] MATERIAL_SHARE p4 to 1005 shared", share);

            const string W = "Canvas/Window/", Editor = W + "CharacterEditorPanel/";
            // A newcomer is named through AvatarTests.Named, given an auto avatar and taken to the
            // editor, where a part, an icon and Store are pressed; the single role update line
            // must hold "EYE":1 at the end of its JSON.
            string avatar = HostAppRun.Run("--platform 1 --account newcomer", Game.Tests.Avatar.AvatarTests.Named("新人乙", "click " + W + "ChooseGenderWindow/Auto", "wait 3",
                "click " + W + "AutoCreateAvatar/ToEdit", "wait 2").Concat(Press(Editor + "Parts/PartsItem[2]", Editor + "Icons/CharacterIcon[1]", Editor + "Store")).ToArray());
            Assert.Contains("\"EYE\":1}", HostAppRun.Lines(avatar, "[Server] UDPATE_ROLE_SUCCESS").Single());
        }

        [Fact]
        public void Hover_and_trigger_click_reach_the_hot_fix_buttons()
        {
            new GameObject("StartPoint");
            var hall = PrefabFile.Parse(Hall);
            // Rest sits at 1,1.6,5, 5 m straight ahead of the eye, so the centre mouse ray hovers
            // it.
            var rest = hall.transform.Find("Rest").GetComponent<TeleportEventListener>();
            rest.onHoverEnter += t => events.Add("enter " + t);
            rest.onHoverExit += t => events.Add("exit " + t);
            Laser(Teleport.GazeType.Mouse);

            PlayerLoop.Step();
            Click();
            // Moving the mouse to the screen corner turns the ray off Rest, which ends the hover.
            Input.mousePosition = Vector3.zero;
            PlayerLoop.Step();

            Assert.Equal(new[] { "enter Mouse", "exit Mouse" }, events);
            // The click on Rest reaches the Hotfix script, and the Girl's controller records Rest
            // as its last action.
            Assert.Equal("Rest", hall.transform.Find("Girl").GetComponent<baidu_renwu2_controller>().LastAction);
        }

        [Fact]
        public void A_laser_click_on_a_registered_world_canvas_clicks_the_button_under_it()
        {
            // The OK button fills the canvas centre 3 m ahead, and its label sits 1 cm nearer the
            // eye, so the laser's first hit is the label.
            var canvas = PrefabFile.Parse(@"
Canvas
  : RectTransform localPosition=1,1.6,3 sizeDelta=2,2
  : Canvas renderMode=WorldSpace
  : GraphicRaycaster
  : AddEventSystemGUI
  Ok
    : RectTransform sizeDelta=1,1
    : Image
    : Button
    Label
      : RectTransform sizeDelta=1,0.5 localPosition=0,0,-0.01
      : Text text=OK
");
            int clicks = 0;
            canvas.transform.Find("Ok").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => clicks++);
            var laser = Laser(Teleport.GazeType.Mouse);
            PlayerLoop.Step();

            Click();

            // The hit object is the label, yet the click still goes to the button beneath it,
            // exactly once.
            Assert.Equal("Label", laser.CurHitObject.name);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void The_count_down_reticle_clicks_once_after_two_seconds()
        {
            var cursor = new GameObject("Reticle");
            cursor.AddComponent<MeshRenderer>();
            cursor.AddComponent<ReticleCountDown>();
            Button();
            Laser(Teleport.GazeType.ReticleCountDown, cursor);

            // At 1.9 s no click has happened; Assert.Single after 3 s more also rules out a second
            // click.
            PlayerLoop.Run(1.9f);
            Assert.DoesNotContain("click ReticleCountDown", events);
            PlayerLoop.Run(3f);

            Assert.Single(events, "click ReticleCountDown");
        }

        [Fact]
        public void A_quick_tap_in_the_editor_is_a_touch_click()
        {
            // The editor platform is set before the Touch laser is made.
            Application.platform = RuntimePlatform.WindowsEditor;
            Button();
            Laser(Teleport.GazeType.Touch);
            PlayerLoop.Step();

            Click();

            Assert.Contains("click Touch", events);
        }

        [Fact]
        public void Lowering_the_hand_limit_to_zero_ends_the_hover()
        {
            var button = Button();
            Laser(Teleport.GazeType.Mouse);
            PlayerLoop.Step();

            // No frame is stepped: lowering HandLimit to zero must end the hover at once.
            button.HandLimit = 0;

            Assert.Equal(new[] { "enter Mouse", "exit Mouse" }, events);
        }

        /// <summary>
        /// Two key points, the origin and 1 m forward, give a stick of two rings.
        /// </summary>
        class Drawer : MonoBehaviour, IStickDrawer
        {
            public bool IsValid() => true;
            public List<Vector3> GetKeyPoints() => new List<Vector3> { Vector3.zero, Vector3.forward };
        }

        [Fact]
        public void The_stick_rings_have_the_set_point_count_and_uv_v_stays_within_one()
        {
            var hand = new GameObject("Hand");
            hand.AddComponent<Drawer>();
            var stick = new GameObject("Stick");
            stick.transform.SetParent(hand.transform, false);
            stick.AddComponent<MeshFilter>();
            stick.AddComponent<MeshRenderer>();
            // circlePointCount is set on the new stick before the first frame builds its mesh.
            stick.AddComponent<ControllerStick>().circlePointCount = 12;

            PlayerLoop.Step();

            var mesh = stick.GetComponent<MeshFilter>().mesh;
            // Two rings of 12 points give 24 vertices, and the largest uv v must lie between 0.9
            // and 1.
            Assert.Equal(2 * 12, mesh.vertices.Length);
            Assert.InRange(mesh.uv.Max(uv => uv.y), 0.9f, 1f);
        }
    }
}
