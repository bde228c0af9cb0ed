/*
 * Builds a three-column toggle grid and checks that ToggleItemManager creates items from a prefab
 * once, shows or hides them on later calls, joins them to the grid's ToggleGroup and sizes the
 * parent to the shown rows.
 */
using ALLATRO.Nuwa;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Parts
{
    // Toggle grid (002 ToggleItemManager): the smallest subclass a caller would write.
    public class ToggleGridTests
    {
        class Tab : ToggleItem
        {
            public Tab(Toggle toggle, int index, UnityAction<bool> action) : base(toggle, index, action) { }
        }

        class Tabs : ToggleItemManager<Tabs, Tab>
        {
            Tabs() : base(0) { }
            public void SetPrefab(GameObject prefab) => m_prefab = prefab;
        }

        [Fact]
        public void ShowItem_fills_the_grid_reuses_hidden_items_and_sizes_the_parent()
        {
            PlayerLoop.Reset();
            var grid = PrefabFile.Parse(@"
Grid
  : RectTransform
  : ToggleGroup
  : GridLayoutGroup constraint=FixedColumnCount constraintCount=3 cellSize=100,100 spacing=10,10 padding.top=5 padding.bottom=5
").GetComponent<RectTransform>();
            var prefab = PrefabFile.Parse("!Tab\n  : RectTransform\n  : Toggle\n");
            int clicks = 0;
            var tabs = InnerClassSingleton<Tabs>.GetInstance();
            tabs.SetPrefab(prefab);
            tabs.SetParent(grid, on => clicks++);

            // The first ShowItem makes seven items; the later calls with 2 and 5 only change which
            // are active, so the child count stays 7.
            tabs.SetItemLenght(7);
            tabs.ShowItem(7);
            tabs.ShowItem(2);
            tabs.ShowItem(5);

            Assert.Equal(7, grid.childCount);
            Assert.True(grid.GetChild(4).gameObject.activeSelf);
            Assert.False(grid.GetChild(5).gameObject.activeSelf);
            // Five shown items in three columns make 2 rows: 2 × 100 + 10 spacing + 5 top + 5
            // bottom padding = 220.
            Assert.Equal(220, grid.rect.height, 3);
            var toggle = grid.GetChild(1).GetComponent<Toggle>();
            Assert.Same(grid.GetComponent<ToggleGroup>(), toggle.group);
            // Turning a toggle on calls the action given to SetParent once and leaves the toggle
            // no longer interactable.
            toggle.isOn = true;
            Assert.Equal(1, clicks);
            Assert.False(toggle.interactable);
        }
    }
}
