// An example of the main app's library parts that nothing in the program calls: the speech client (001),
// the figure parts, loaders, data, events, states, timers and the toggle grid (002). Each part is called once
// on input made here (or in Assets/ beside it), frames run on the engine stand-in, and each result is printed.
//   dotnet run --project examples/MainAppParts
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using ALLATRO.Avatariaw;
using ALLATRO.Nuwa;
using Baidu.VR.Zion.Internal;
using Baidu.VR.Zion.Server;
using UnityEngine;
using UnityEngine.UI;

namespace MainAppParts
{
    public static class Program
    {
        /// <summary>
        /// The MainApp component made in Main. Speech and Loaders start their coroutines on it, so
        /// it has to exist before either of them runs.
        /// </summary>
        static MainApp app;

        public static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            // The main app's frame pump: it runs UpdateManager's callbacks each frame.
            app = new GameObject("[MainApp]").AddComponent<MainApp>();
            // The speech stand-in, as HostApp starts it.
            using var speech = SpeechService.Start();
            // WebSocketLink.Url is set before Speech makes its WebSocketOfVTA. The using
            // declaration keeps the speech service alive until Main returns, after all four parts
            // have run.
            WebSocketLink.Url = speech.Url;
            Speech();
            Figure();
            Loaders();
            Grid();
        }

        // Runs frames until done, in real time where the network answers.
        static void Until(Func<bool> done)
        {
            // Each pass steps one frame and sleeps 2 ms, capped at 5000 passes. If done never
            // becomes true, the loop still returns and the caller goes on with whatever state it
            // has.
            for (int i = 0; i < 5000 && !done(); i++) { PlayerLoop.Step(); Thread.Sleep(2); }
        }

        // Two texts to the speech stand-in, sent from a frame as the game does.
        static void Speech()
        {
            var vta = new WebSocketOfVTA();
            bool done = false;
            app.StartCoroutine(Speak(vta, () => done = true));
            Until(() => done);
            // Takes vta's SendHeartBeat off UpdateManager's callbacks, so the frames stepped later
            // in Loaders and Grid don't call it.
            UpdateManager.GetInstance().RemoveCallBack(vta.SendHeartBeat);
        }

        static IEnumerator Speak(WebSocketOfVTA vta, Action end)
        {
            // StartCoroutine runs the body up to its first yield at once. This yield moves the
            // first send into a frame stepped by Until.
            yield return null;
            foreach (var (text, gender) in new[] { ("你好", GenderType.Female), ("你好，世界", GenderType.Male) })
            {
                // subtitle and data are reset for each text, so each printed line only shows what
                // came back for that text.
                string subtitle = null;
                BlendShapesData data = null;
                vta.DownSubtitleAction = s => subtitle = s;
                // The callback fills data, and the loop below yields one frame at a time until it
                // does.
                vta.Send(text, gender, d => data = d);
                while (data == null) yield return null;
                Console.WriteLine($"speech {gender} \"{text}\": subtitle \"{subtitle}\", {data.BsValues.Length} blend-shape frames, audio {data.AudioClipMV.length:0.00} s at {data.AudioClipMV.frequency} Hz");
            }
            // Sets Speech's done flag, which ends its Until loop.
            end();
        }

        // The parts a caller writes to reach the protected shaping and swapping.
        class NosePart : FigureBonePart
        {
            /// <summary>
            /// The list { 1 } matches the m_id that Figure gives the node at Root_0/Nose.
            /// </summary>
            public NosePart(FigureObject owner) : base(owner, 0, new[] { 1 }) { }
            public void Shape(BonePointData data) => SetPartBoneData(data);
        }

        class HairPart : FigureMeshPart
        {
            /// <summary>
            /// Parent is the figure's Root_0 bone object, and the print in Figure shows the worn
            /// hair's parent name.
            /// </summary>
            public HairPart(FigureObject owner) : base(owner, 1) { Parent = owner.Bones.GetBoneObject("Root_0"); }
            public void Wear(Transform hair) => SetPartMeshData(hair);
            // The base leaves SetColor(Color) to the part: this one colours its gender's material, where GetColor reads.
            public override void SetColor(Color color) => ColorData.m_material[m_gender].SetColor(ColorData.m_materialsIndexName[m_gender], color);
        }

        static void Figure()
        {
            var prefabs = GameObjectResourcesManager.GetInstance();
            var head = prefabs.Get("Head").transform;
            var figure = new FigureObject(GenderType.Male, head, head.Find("Root_0"), new[] { new NodeInfoData { m_id = 1, m_path = "Root_0/Nose" } });
            figure.SetAction(true);

            // One row of three AxisValueData triples for the one name "Nose". The print below
            // reports where they left the Nose's local position and y angle.
            new NosePart(figure).Shape(new BonePointData
            {
                m_name = new System.Collections.Generic.List<string> { "Nose" },
                m_faceNodeDatas = new[] { new[] { new AxisValueData(0.02, 0, 0), new AxisValueData(0, 15, 0), new AxisValueData() } },
            });
            // Nose is found after Shape, so the printed values are the shaped ones.
            var nose = head.Find("Root_0/Nose");
            Console.WriteLine($"bone part: Nose at {nose.localPosition}, turned {nose.localEulerAngles.y:0} degrees");

            var hair = new HairPart(figure)
            {
                ColorData = new PartColorData
                {
                    m_material = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) },
                    m_materialsIndexName = new[] { "_Color", "_HairColor" },
                    m_colors = new[] { Color.black, new Color(0.6f, 0.3f, 0.1f) },
                },
            };
            var first = prefabs.Get("Hair_1").transform;
            var second = prefabs.Get("Hair_2").transform;
            hair.Wear(first);
            // Wearing second after first is the swap. The print compares both objects' activeSelf
            // to show which one is shown.
            hair.Wear(second);
            // An int argument can't become a Color, so this call goes to a SetColor overload other
            // than the Color override above. GetColor in the print shows the colour it leaves.
            hair.SetColor(1);
            // The renderer's rootBone is compared with the nose transform to show the hair was
            // skinned to the figure.
            var strands = second.Find("Strands").GetComponent<SkinnedMeshRenderer>();
            Console.WriteLine($"mesh part: swapped {first.name} (shown {first.gameObject.activeSelf}) for {second.name} (shown {second.gameObject.activeSelf}) " +
                $"under {second.parent.name}, skinned to the figure's nose {strands.rootBone == nose}; colour {hair.GetColor()}");
        }

        // A table, a state, an event and the loaders and timers.
        class Items : CsvDataManager<Items>
        {
            /// <summary>
            /// The constructor is private, so the instance only comes through
            /// InnerClassSingleton&lt;Items&gt;.GetInstance in Loaders.
            /// </summary>
            Items() : base("items.csv") { }
            /// <summary>
            /// Pairs each row's cells with m_TitleArr by index. For example, titles id,name and row
            /// 1,hat give "id=1, name=hat". Rows are joined with "; ".
            /// </summary>
            public string Rows => string.Join("; ", m_DataListArr.Select(row => string.Join(", ", m_TitleArr.Select((title, i) => title + "=" + row[i]))));
        }

        enum Mood { Idle, Happy }

        class HappyState : BaseState<Mood>
        {
            /// <summary>
            /// Sets m_stateType so that StateType prints as Happy in OnEnter and OnExit.
            /// </summary>
            public HappyState(UnityEngine.Object owner) : base(owner) { m_stateType = Mood.Happy; }
            public override void OnEnter() => Console.WriteLine($"state: {Owner.name} enters {StateType}");
            public override void OnUpdate() { }
            public override void OnRepeat() { }
            public override void OnExit() => Console.WriteLine($"state: {Owner.name} leaves {StateType}");
        }

        /// <summary>
        /// The handler in Loaders receives the args as a base type, hence its cast back to Picked.
        /// </summary>
        class Picked : EventArgs { public string name; }

        static void Loaders()
        {
            Sprite sprite = null;
            app.StartCoroutine(LoadSpriteManager.GetInstance().Load("star.png", s => sprite = s));
            // Frames are stepped until the load callback has set sprite.
            Until(() => sprite != null);
            Console.WriteLine($"sprite: star.png as {sprite.rect.width}x{sprite.rect.height}");

            var items = InnerClassSingleton<Items>.GetInstance();
            Console.WriteLine($"csv items.csv ({items.Count} lines): {items.Rows}");

            var grid = GameObjectResourcesManager.GetInstance().Get("Grid");
            Console.WriteLine($"prefab: Prefab/Grid put in the scene as {grid.name}, with {grid.GetComponent<GridLayoutGroup>().constraintCount} columns");

            UnityEventManager.GetInstance().AddEvent<Picked>(e => Console.WriteLine($"event: picked {((Picked)e).name}"));
            UnityEventManager.GetInstance().TriggerEvent(new Picked { name = "scarf" });

            // The grid object is the state's owner, and its name is what OnEnter and OnExit print.
            var state = new HappyState(grid);
            state.OnEnter();
            state.OnExit();

            var updates = UpdateManager.GetInstance();
            // ended stays at -1 until the end timer fires, which is what the Until condition below
            // waits on.
            float start = Time.time, ended = -1;
            int ticks = 0;
            updates.AddTimerEndEvents(1f, () => ended = Time.time);
            // With a 0.3 s period against the 1 s end timer, ticks can reach about three (0.3,
            // 0.6, 0.9 s) before the end fires.
            var tick = updates.AddTimerUpdateEvents(0.3f, () => ticks++);
            Until(() => ended >= 0);
            // Removes the repeating tick so it doesn't run during the frames Grid steps.
            updates.RemoveCallBack(tick);
            Console.WriteLine($"timers: a 1 s end timer set at {start:0.00} s ended at {ended:0.00} s; a 0.3 s update timer ran {ticks} times until then");
        }

        // The grid's item and manager a caller writes.
        class Tab : ToggleItem
        {
            public Tab(Toggle toggle, int index, UnityEngine.Events.UnityAction<bool> action) : base(toggle, index, action) { }
            protected override void OnValueChanged(bool value)
            {
                // The base handling runs first, so the print reads m_toggle.interactable as it is
                // afterwards.
                base.OnValueChanged(value);
                Console.WriteLine($"grid: item {m_index} toggled {(value ? "on" : "off")}, clickable {m_toggle.interactable}");
            }
        }

        class Tabs : ToggleItemManager<Tabs, Tab>
        {
            /// <summary>
            /// m_prefab is set in the constructor from the Tab prefab, before Grid calls
            /// SetItemLenght and ShowItem.
            /// </summary>
            Tabs() : base(0) { m_prefab = GameObjectResourcesManager.GetInstance().Get("Tab"); }
        }

        static void Grid()
        {
            var grid = GameObjectResourcesManager.GetInstance().Get("Grid").GetComponent<RectTransform>();
            var tabs = InnerClassSingleton<Tabs>.GetInstance();
            tabs.SetParent(grid, null);
            tabs.SetItemLenght(2);
            tabs.ShowItem(2);
            // Runs one frame after the items are shown, before a toggle is set and the grid's size
            // is read.
            PlayerLoop.Step();
            // Turning child 1 on goes through the Toggle's value change. Single in the print
            // throws unless exactly one child is on afterwards.
            grid.GetChild(1).GetComponent<Toggle>().isOn = true;
            Console.WriteLine($"grid: {grid.childCount} items, {grid.rect.height} high; on: item {Enumerable.Range(0, grid.childCount).Single(i => grid.GetChild(i).GetComponent<Toggle>().isOn)}");
        }
    }
}
