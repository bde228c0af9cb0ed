// The start: a console program that does the host app's part and no more. It sets the platform,
// starts the game-server and speech-service stand-ins, boots the main app, loads the hot-fix and enters it
// (DllMain.DllLoaded(), then DllMain.Main(platform)), and runs frames until the start-up settles.
// Then it reads one input line at a time from standard input (echoed as "> line") in place of
// the controller, mouse and touch (and `show [PATH]`, which prints the texts on show, in place of
// the screen), and quits at the end of input after the pending frames.
//   HostApp [--platform N] [--account NAME] [--data FILE] [--build develop|audit]
//   N: 1 VR headset, 2 Android phone, 3 iOS phone, 4 Windows desktop (default), 5 macOS desktop, 0 editor/other.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Baidu.VR;
using Baidu.VR.Zion;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Baidu.VR.Zion.Server;

namespace HostApp
{
    public static class Program
    {
        /// <summary>Seconds without a server request or answer after which the program counts as settled.</summary>
        const float Quiet = 1.5f;
        const float MaxSettle = 60f;

        static readonly RuntimePlatform[] platforms =
        {
            RuntimePlatform.WindowsEditor, RuntimePlatform.Android, RuntimePlatform.Android,
            RuntimePlatform.IPhonePlayer, RuntimePlatform.WindowsPlayer, RuntimePlatform.OSXPlayer,
        };

        static System.Type dllMain;
        static int platform = 4;

        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            string account = null, data = null, build = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--platform": platform = int.Parse(args[i + 1]); break;
                    case "--account": account = args[i + 1]; break;
                    case "--data": data = args[i + 1]; break;
                    case "--build": build = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }

            Application.platform = platform >= 0 && platform < platforms.Length ? platforms[platform] : RuntimePlatform.WindowsEditor;
            GameServer.Start(data, account);
            using var speech = SpeechService.Start();
            ALLATRO.Avatariaw.WebSocketLink.Url = speech.Url;
            using var avatar = AvatarService.Start();
            ALLATRO.Nuwa.NetworkManager_SCI.Url = avatar.Url;
            using var votes = VoteService.Start();
            HttpProtocol.VoteUrl = votes.Url;
            AssetsCenter.Platform = platform;
            ClientManager.Instance.DevelopVersion = build == "develop";
            ClientManager.Instance.AuditVersion = build == "audit";
            using var qr = QRService.Start();
            HttpProtocol.QRCODE_URL = qr.Url;
            MainApp.Boot();
            dllMain = XRBehaviourUnity.FindClass("Hotfix.DllMain");
            if (dllMain == null) Debug.LogError("HostApp: the hot-fix has no Hotfix.DllMain");
            CallHotfix("DllLoaded");
            CallHotfix("Main", platform);
            Settle();
            // The mouse's laser from the player's camera: `mouse` and `point` lines aim and press it through 004's input module.
            // It hangs beside the camera, on a pivot in the camera's place, as the rig's first child: a taxi ride takes the
            // camera's first child for its fade shade, and the rig's last child for the avatar it hides.
            var camera = PlayerCamera();
            var pivot = new GameObject("Mouse").transform;
            pivot.SetParent(camera.transform.parent, false);
            pivot.SetAsFirstSibling();
            pivot.localPosition = camera.transform.localPosition;
            pivot.localRotation = camera.transform.localRotation;
            var laser = new GameObject("MouseLaser");
            laser.SetActive(false);
            laser.transform.SetParent(pivot, false);
            var pointer = laser.AddComponent<LaserPointer>();
            pointer.gazeType = Teleport.GazeType.Mouse;
            pointer.head = camera;
            pointer.layerMask = Physics.DefaultRaycastLayers;
            laser.SetActive(true);

            string line;
            while (!Application.quitRequested && (line = Console.In.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (line.Trim() == "quit") break;
                try { Execute(line.Trim()); }
                catch (Exception e) { Debug.LogException(e); }
            }
            if (!Application.quitRequested) Settle();
            CallHotfix("DllUnLoaded");
            return Application.quitRequested ? Application.quitExitCode : 0;
        }

        static void CallHotfix(string method, params object[] args)
        {
            try { dllMain?.GetMethod(method, BindingFlags.Public | BindingFlags.Static)?.Invoke(null, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Runs frames until the game server has been quiet for a while (or the program quits).</summary>
        static void Settle()
        {
            PlayerLoop.RunUntil(() => Application.quitRequested ||
                (GameServer.Instance.LastActivity >= 0 && Time.time - GameServer.Instance.LastActivity >= Quiet), MaxSettle);
        }

        static void Execute(string line)
        {
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string first = rest.Split(' ')[0];
            string second = rest.Contains(' ') ? rest.Substring(rest.IndexOf(' ') + 1).Trim() : null;
            switch (command)
            {
                case "": case "#": break;
                case "frames": PlayerLoop.Step(int.Parse(rest)); break;
                case "wait": PlayerLoop.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "click": Click(Find(rest)); break;
                case "ui": UIEvent(first, second == null ? null : Find(second)); break;
                case "type":
                    var field = Find(first).GetComponent<InputField>();
                    field.text = second ?? "";
                    field.onEndEdit.Invoke(field.text);
                    break;
                case "scroll": Find(first).GetComponent<ScrollRect>().verticalNormalizedPosition = float.Parse(second, CultureInfo.InvariantCulture); break;
                case "slide": Slide(Find(first), float.Parse(second, CultureInfo.InvariantCulture)); break;
                case "drag": Drag(Find(first), second.Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray()); break;
                case "enter": Physics.MoveIn(Find(first), Body(second)); break;
                case "exit": Physics.MoveOut(Find(first), Body(second)); break;
                case "say": ASRHelper.Instance.Recognize(rest); break;
                case "mouse":
                    // The pointer in screen pixels (origin bottom left), or its button; one frame reads it.
                    if (first == "down" || first == "up") Input.SetMouseButton(0, first == "down");
                    else Input.mousePosition = new Vector3(float.Parse(first, CultureInfo.InvariantCulture), float.Parse(second, CultureInfo.InvariantCulture), 0);
                    PlayerLoop.Step();
                    break;
                case "look": Look(rest); break;
                case "point": Point(Find(rest)); break;
                case "server": Debug.Log("[Server] " + GameServer.Instance.Execute(rest)); break;
                case "show": Show(rest == "" ? null : Find(rest)); break;
                case "place": PrefabFile.Parse(System.IO.File.ReadAllText(rest)); break;
                case "key":
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
                    Input.PressKey(key);
                    PlayerLoop.Step();
                    Input.ReleaseKey(key);
                    break;
                case "axis":
                    string axis = rest.Substring(0, rest.LastIndexOf(' '));
                    Input.SetAxis(axis, float.Parse(rest.Substring(axis.Length + 1), CultureInfo.InvariantCulture));
                    PlayerLoop.Step();
                    Input.SetAxis(axis, 0);
                    break;
                case "button":
                    // A motion-controller button: pressed for a frame, then released for a frame (`down` or `up`: only that).
                    var button = (KeyEnums)Enum.Parse(typeof(KeyEnums), first, true);
                    var controller = UnityEngine.Object.FindObjectOfType<DeviceInputController>();
                    if (second != "up")
                    {
                        controller?.Press(button);
                        PlayerLoop.Step();
                    }
                    if (second == "down") break;
                    controller?.Release(button);
                    MotionController.Released.Add(button);
                    PlayerLoop.Step();
                    MotionController.Released.Remove(button);
                    break;
                case "aim": Aim(first == "left" ? Player.Instance.leftHand : Player.Instance.rightHand, Find(second)); break;
                default: Debug.LogError("HostApp: unknown input " + command); break;
            }
        }

        /// <summary>An active object by path from a root, "Canvas/Window(Clone)/Ok"; "(Clone)" may be left out, "Item[2]" is the third Item.</summary>
        static GameObject Find(string path, bool inactive = false)
        {
            var names = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            Transform found = null;
            foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && Is(t, names[0])))
            {
                found = root;
                foreach (var name in names.Skip(1))
                {
                    int open = name.EndsWith("]") ? name.LastIndexOf('[') : -1, nth = open > 0 ? int.Parse(name[(open + 1)..^1]) : 0;
                    found = Enumerable.Range(0, found.childCount).Select(found.GetChild)
                        .Where(c => (inactive || c.gameObject.activeInHierarchy) && Is(c, open > 0 ? name[..open] : name)).Skip(nth).FirstOrDefault();
                    if (found == null) break;
                }
                if (found != null) break;
            }
            if (found == null) throw new ArgumentException("HostApp: no active object at " + path);
            return found.gameObject;
        }

        /// <summary>What the screen shows of an object: whether it is shown, its text, whether its button takes clicks, where it
        /// sits (a world object: its place, turn and scale in its parent), the texture it shows and its media player's file and state.</summary>
        static void Look(string path)
        {
            GameObject go;
            try { go = Find(path, true); }
            catch (ArgumentException) { Debug.Log($"[Look] {path}: none"); return; }
            var text = go.GetComponent<InputField>()?.text ?? go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_Text>()?.text;
            var button = go.GetComponent<Button>();
            var t = go.transform;
            var at = (t as RectTransform)?.anchoredPosition ?? Vector2.zero;
            var texture = go.GetComponent<RawImage>()?.texture ?? go.GetComponent<Renderer>()?.sharedMaterial?.mainTexture;
            var media = go.GetComponent<MediaPlayerCtrl>();
            Debug.Log($"[Look] {path}: {(go.activeInHierarchy ? "shown" : "hidden")}{(text == null ? "" : $" \"{text}\"")}" +
                $"{(button != null && !button.interactable ? " disabled" : "")}{(at == Vector2.zero ? "" : $" at {at.x:0.#},{at.y:0.#}")}" +
                (t is RectTransform ? "" : (t.localPosition == Vector3.zero ? "" : $" at {Xyz(t.localPosition)}") +
                    (t.localRotation == Quaternion.identity ? "" : $" turned {Xyz(t.localEulerAngles)}") + (t.localScale == Vector3.one ? "" : $" scale {Xyz(t.localScale)}")) +
                (texture == null ? "" : $" texture {(texture.name != "" ? texture.name : $"{texture.width}x{texture.height}")}") +
                (media == null ? "" : $" media {(media.m_strFileName == "" ? "" : media.m_strFileName + " ")}{media.GetCurrentState()}"));
        }

        static string Xyz(Vector3 v) => FormattableString.Invariant($"{v.x:0.###},{v.y:0.###},{v.z:0.###}");

        /// <summary>The pointer onto an object in the world, where the player's camera shows it (its body's centre), for one frame.</summary>
        static void Point(GameObject go)
        {
            var cam = PlayerCamera();
            var body = go.GetComponentInChildren<Collider>();
            Input.mousePosition = cam.WorldToScreenPoint(body != null ? body.bounds.center : go.transform.position);
            PlayerLoop.Step();
        }

        /// <summary>Turns a hand (its laser) onto an object, at its body's centre or its rectangle's, for one frame.</summary>
        static void Aim(Hand hand, GameObject go)
        {
            var body = go.GetComponentInChildren<Collider>();
            var rect = go.transform as RectTransform;
            var at = body != null ? body.bounds.center : rect != null ? rect.TransformPoint(rect.rect.center) : go.transform.position;
            hand.transform.rotation = Quaternion.LookRotation(at - hand.transform.position);
            PlayerLoop.Step();
        }

        static Camera PlayerCamera() => platform == 1 ? Player.Instance.hmdTransform.GetComponent<Camera>() : Player.Instance.GetComponent<PlayerThirdCamera>().GetThirdCamera();

        static bool Is(Transform t, string name) => t.name == name || t.name == name + "(Clone)";

        /// <summary>Prints the texts on show under go (or everywhere): what the screen would show.</summary>
        static void Show(GameObject go)
        {
            var roots = go != null ? new[] { go.transform } : UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray();
            foreach (var (graphic, text) in roots.SelectMany(r => r.GetComponentsInChildren<Graphic>())
                .Select(g => (g, (g as Text)?.text ?? (g as TMP_Text)?.text)).Where(g => !string.IsNullOrEmpty(g.Item2)))
                Debug.Log($"[Show] {PathOf(graphic.transform)}: {text}");
        }

        static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        static void Click(GameObject go)
        {
            // A press: pointer down, up, then click on the object's handlers (a button, a toggle, an event trigger…).
            var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            var handlers = go.GetComponents<Component>();
            if (!handlers.Any(h => h is IPointerClickHandler || h is IPointerDownHandler)) throw new ArgumentException("HostApp: nothing to click on " + go.name);
            foreach (var h in handlers.OfType<IPointerDownHandler>()) h.OnPointerDown(click);
            foreach (var h in handlers.OfType<IPointerUpHandler>()) h.OnPointerUp(click);
            foreach (var h in handlers.OfType<IPointerClickHandler>()) h.OnPointerClick(click);
        }

        /// <summary>A drag of the slider at go to value: its drag starts, its value moves (its handlers hear it), its drag ends.</summary>
        static void Slide(GameObject go, float value)
        {
            var drag = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(drag);
            go.GetComponent<Slider>().value = value;
            foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(drag);
        }

        /// <summary>A drag on go by delta (screen pixels): its handlers hear the drag start, one move by delta, and its end.</summary>
        static void Drag(GameObject go, float[] delta)
        {
            var drag = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, delta = new Vector2(delta[0], delta[1]) };
            if (!go.GetComponents<IDragHandler>().Any()) throw new ArgumentException("HostApp: nothing to drag on " + go.name);
            foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(drag);
            foreach (var h in go.GetComponents<IDragHandler>()) h.OnDrag(drag);
            foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(drag);
        }

        static void UIEvent(string eventType, GameObject go)
        {
            if (go != null ? UIEventSender.Send(go, eventType)
                : UnityEngine.Object.FindObjectsOfType<XRBehaviourUnity>().Any(h => !h.OnUIEventListener(eventType, h.gameObject))) return;
            Debug.LogWarning("HostApp: nobody handled the UI event " + eventType);
        }

        // The collider of the object at the path, or the player rig's body.
        static Collider Body(string otherPath) =>
            otherPath != null ? Find(otherPath).GetComponentInChildren<Collider>() : Player.Instance.transform.Find("PlayerCollider").GetComponent<Collider>();
    }
}
