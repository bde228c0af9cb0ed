/*
 * Runs the game's loaders, timers and event bus against files in the test output folder. Each test
 * gets a fresh instance whose constructor resets the player loop and points streaming assets at
 * Parts/Data, and Dispose puts back the streaming path and asset root captured when the instance
 * was made. Coroutine-based loads go through Run, which hosts them on a throwaway MonoBehaviour
 * and steps the player loop until they finish. The CSV test writes only into a temporary copy, so
 * the shared data file stays unchanged.
 */
using System;
using System.Collections;
using System.IO;
using ALLATRO.Nuwa;
using UnityEngine;
using Xunit;

namespace Game.Tests.Parts
{
    // Loaders and data, timers and the event bus (002).
    public class LoaderTests : IDisposable
    {
        static readonly string Data = Path.Combine(AppContext.BaseDirectory, "Parts", "Data");
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the values from before
        /// streaming assets is redirected, which is what Dispose restores.
        /// </summary>
        readonly string streaming = Application.streamingAssetsPath, root = AssetDatabaseFiles.Root;

        class Runner : MonoBehaviour { }

        public LoaderTests()
        {
            PlayerLoop.Reset();
            Application.platform = RuntimePlatform.WindowsEditor;
            Application.streamingAssetsPath = Data;
        }

        public void Dispose()
        {
            Application.streamingAssetsPath = streaming;
            AssetDatabaseFiles.Root = root;
        }

        /// <summary>
        /// The test fails if the routine has not finished when RunUntil reaches its limit of 5;
        /// Then wraps the routine so the flag flips only after its last step.
        /// </summary>
        static void Run(IEnumerator routine)
        {
            bool done = false;
            new GameObject("runner").AddComponent<Runner>().StartCoroutine(Then(routine, () => done = true));
            Assert.True(PlayerLoop.RunUntil(() => done, 5));
        }

        /// <summary>
        /// Yielding the inner enumerator makes this coroutine wait for it to run to its end before
        /// end is called.
        /// </summary>
        static IEnumerator Then(IEnumerator routine, Action end)
        {
            yield return routine;
            end();
        }

        [Fact]
        public void DataManager_reads_the_node_table_from_its_json_file()
        {
            // A fresh manager reads from this test's folder (the shared one may have been made by a start-up elsewhere).
            var nodes = (NodeInfoDataManager)Activator.CreateInstance(typeof(NodeInfoDataManager), true);

            Run(nodes.UnityWebRequestReadLitJsonData());

            Assert.True(nodes.IsLoadFinish);
            Assert.Equal(2, nodes.DataObj[1].m_id);
            Assert.Equal("Root_0/Eye_L;Root_0/Eye_R", nodes.DataObj[1].m_path);
        }

        class ItemTable : CsvDataManager<ItemTable>
        {
            ItemTable() : base("items.csv") { }
            public string this[int row, string column]
            {
                get => m_DataListArr[row][m_TitleName[column]];
                set => m_DataListArr[row][m_TitleName[column]] = value;
            }
            /// <summary>
            /// Rereads the file with the same name and interval, so the assertions below see what
            /// SaveData wrote rather than the rows held in memory.
            /// </summary>
            public void Reload() => ReadFileData(m_ExlceFileName, m_Interval);
        }

        [Fact]
        public void CsvDataManager_reads_back_what_it_saved()
        {
            // A temporary copy takes the save, so items.csv in the test data keeps its original
            // values.
            var dir = Directory.CreateTempSubdirectory().FullName;
            File.Copy(Path.Combine(Data, "items.csv"), Path.Combine(dir, "items.csv"));
            Application.streamingAssetsPath = dir;
            var items = InnerClassSingleton<ItemTable>.GetInstance();

            items[1, "price"] = "50";
            items.SaveData();
            items.Reload();

            Assert.Equal("scarf", items[1, "name"]);
            Assert.Equal("50", items[1, "price"]);
            Assert.Equal("30", items[0, "price"]);
        }

        [Fact]
        public void LoadSpriteManager_makes_a_sprite_from_an_icon_file()
        {
            Sprite sprite = null;

            Run(LoadSpriteManager.GetInstance().Load("star.png", s => sprite = s));

            Assert.Equal(new Rect(0, 0, 3, 2), sprite.rect);
        }

        [Fact]
        public void GameObjectResourcesManager_puts_a_prefab_in_the_scene_once_and_gives_null_for_a_missing_one()
        {
            AssetDatabaseFiles.Root = Data;
            var prefabs = GameObjectResourcesManager.GetInstance();

            var cube = prefabs.Get("Cube");

            Assert.NotNull(cube.transform.Find("Top"));
            // The second Get returns the same object, so the prefab is put in the scene once and
            // then reused.
            Assert.Same(cube, prefabs.Get("Cube"));
            Assert.Null(prefabs.Get("Missing"));
        }

        [Fact]
        public void UpdateManager_runs_an_end_timer_once_and_an_update_timer_until_removed()
        {
            var updates = UpdateManager.GetInstance();
            int ended = 0, ticked = 0;
            updates.AddTimerEndEvents(1f, () => ended++);
            var tick = updates.AddTimerUpdateEvents(0.5f, () => ticked++);

            Frames(45);
            updates.RemoveCallBack(tick);
            Frames(20);

            Assert.Equal(1, ended);
            Assert.Equal(4, ticked);

            // Each frame steps the player loop and then calls RunCallBack, because the timers
            // advance only when RunCallBack is called; after RemoveCallBack, the last 20 frames
            // must add no ticks.
            void Frames(int n)
            {
                for (int i = 0; i < n; i++)
                {
                    PlayerLoop.Step();
                    updates.RunCallBack();
                }
            }
        }

        class Picked : EventArgs { public int id; }
        class Dropped : EventArgs { }

        [Fact]
        public void UnityEventManager_calls_the_listeners_of_the_triggered_args_type()
        {
            var events = UnityEventManager.GetInstance();
            int got = 0;
            UnityEngine.Events.UnityAction<EventArgs> listener = e => got += ((Picked)e).id;
            events.AddEvent<Picked>(listener);

            events.TriggerEvent(new Picked { id = 3 });
            events.TriggerEvent(new Dropped());
            events.RemoveEvent<Picked>(listener);
            events.TriggerEvent(new Picked { id = 5 });

            // Only the first Picked counts: Dropped has no listener, and id 5 arrives after
            // removal, so got = 0 + 3.
            Assert.Equal(3, got);
        }
    }
}
