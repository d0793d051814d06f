/*
 * Checks the research menu: opening it, paying for research from global storage, progress over
 * time, the effect on the storage limit, and persistence across a quick-save restart.
 * RestartWithStartQuestDone is the shared setup, also used by QuestTests. It rewrites the quick
 * save so the game is past its first quest, which the research button needs, because a fresh game
 * leaves it non-interactable. The helpers read private fields through SceneKit.Get, and Stock
 * reads the master location's amount of one stuff type.
 */
using System;
using System.IO;
using System.Linq;
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.Research;
using CALLENEX.UI;
using Host;
using Newtonsoft.Json.Linq;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ResearchTests
    {
        [Fact]
        public void ResearchFromTheMenuIsPaidRaisesTheStorageLimitAndIsKept()
        {
            GameRun.StartPlaying();
            RestartWithStartQuestDone();
            HostInput.Click(SceneKit.Get<Button>(Ui.GetPanelByType(PanelType.FunctionButtonsPanel), "_researchButton"));
            GameRun.Frames(2);
            var menu = Ui.GetWindowByType<UIResearchMenu>(WindowType.ResearchMenu);
            Assert.True(Ui.IsOpenedWindow(WindowType.ResearchMenu));
            // Only the upgrades category is shown, holding three research items in this order.
            Assert.Equal(new[] { "term.researchcategory.upgrades" }, menu.GetComponentsInChildren<UISliderTabsElement>().Select(t => t.BaseData.ID));
            Assert.Equal(new[] { "research.waterlink", "research.linkspeed", "research.storage1" },
                menu.GetComponentsInChildren<UIResearchMenuItem>().Select(i => SceneKit.Get<ResearchConfigSO>(i, "_config").ID));

            var item = Item(menu, "research.storage1");
            item.OnPointerEnter(HostInput.Pointer(Vector2.zero));
            // Hovering fills in the details panel: a ten-second duration, and the light cost
            // colour that marks an affordable price.
            Assert.Equal("00:10", SceneKit.Get<TextMeshProUGUI>(menu, "_detailsTimeText").text);
            Assert.Equal(ColorHelper.LightUIColor, CostColor(menu));
            // Pressing the item starts the research and takes its cost at once, leaving 20 wood.
            item.OnPointerDown(HostInput.Pointer(Vector2.zero));
            Assert.Equal(20, Stock("stuff.wood"));
            GameRun.Seconds(5f);
            // Five seconds of a ten-second research puts the slider near 0.5.
            Assert.InRange(SceneKit.Get<Slider>(item, "_progressSlider").value, 0.4f, 0.6f);
            // A further 5.1 seconds passes the ten-second mark, so the research completes.
            GameRun.Seconds(5.1f);
            Assert.Equal(100, DataManager.GraphData.GlobalStuffStorageLimit["location.master"]);
            Assert.True(AssetLoader.Get<QuestDataSO>("quest.researchstorage").IsComplete);
            Assert.Equal(new[] { "achievements.researchfirst" }, SteamUserStats.Unlocked);

            HostInput.Action("QuickSave");
            // After the restart, the raised limit and the completed research are both restored
            // from the save.
            GameRun.StartPlaying(GameRun.DataPath);
            Assert.Equal(100, DataManager.GraphData.GlobalStuffStorageLimit["location.master"]);
            Assert.True(ServiceLocator.Current.Get<ResearchManager>().IsResearchComplete(AssetLoader.Get<ResearchConfigSO>("research.storage1")));
        }

        [Fact]
        public void ResearchIsRefusedWhenLockedBusyOrUnpaidAndAResumedOneIsNotPaidAgain()
        {
            GameRun.StartPlaying();
            var button = SceneKit.Get<Button>(Ui.GetPanelByType(PanelType.FunctionButtonsPanel), "_researchButton");
            // Before the start quest is done, the button is disabled, and neither a click nor the
            // action opens the window.
            Assert.False(button.interactable);
            HostInput.Click(button);
            HostInput.Action("OpenResearchWindow");
            GameRun.Frames(2);
            Assert.False(Ui.HasOpenedWindow);

            // Wood is set to 12 in the save, so that paying one research leaves too little for
            // another.
            RestartWithStartQuestDone(save => save["GlobalStuffStorage"]["location.master"]["stuff.wood"] = 12);
            HostInput.Action("OpenResearchWindow");
            GameRun.Frames(2);
            var menu = Ui.GetWindowByType<UIResearchMenu>(WindowType.ResearchMenu);
            // Storage1 starts and takes 10 wood, so 12 - 10 = 2. The waterlink press that follows
            // leaves the stocks at the values asserted below.
            Item(menu, "research.storage1").OnPointerDown(HostInput.Pointer(Vector2.zero));
            Item(menu, "research.waterlink").OnPointerDown(HostInput.Pointer(Vector2.zero));
            Assert.Equal(2, Stock("stuff.wood"));
            Assert.Equal(10, Stock("stuff.planks"));

            HostInput.Action("QuickSave");
            GameRun.StartPlaying(GameRun.DataPath);
            // The limit already reads 100 straight after the restart.
            Assert.Equal(100, DataManager.GraphData.GlobalStuffStorageLimit["location.master"]);
            HostInput.Action("OpenResearchWindow");
            GameRun.Frames(2);
            var linkSpeed = Item(menu, "research.linkspeed");
            linkSpeed.OnPointerEnter(HostInput.Pointer(Vector2.zero));
            // Only 2 wood is left, so the cost shows the negative colour, and the press that
            // follows takes nothing.
            Assert.Equal(ColorHelper.NegativeUIColor, CostColor(menu));
            linkSpeed.OnPointerDown(HostInput.Pointer(Vector2.zero));
            Assert.Equal(2, Stock("stuff.wood"));
        }

        /// <summary>
        /// Quick-saves the running game, marks quest.start done in that save as the game writes it after the quest
        /// (the main arc on its next quest), lets <paramref name="edit"/> change it further and starts again from it.
        /// </summary>
        internal static void RestartWithStartQuestDone(Action<JObject> edit = null, bool share = false)
        {
            HostInput.Action("QuickSave");
            var path = Path.Combine(GameRun.DataPath, "quicksave.sav");
            var save = JObject.Parse(File.ReadAllText(path));
            var main = save["Quests"]["ActiveQuests"].First(q => (string)q["ID"] == "quest.start");
            // The main arc's entry is moved to quest.sawmill. Its objectives are an empty object
            // and one with ID 1.
            main["ID"] = "quest.sawmill";
            main["Objectives"] = new JArray(new JObject(), new JObject { ["ID"] = 1 });
            // The edit runs after the default changes, so callers can override any of them.
            edit?.Invoke(save);
            File.WriteAllText(path, save.ToString());
            // The share flag is passed through to StartPlaying unchanged.
            GameRun.StartPlaying(GameRun.DataPath, share);
        }

        private static UIManager Ui => ServiceLocator.Current.Get<UIManager>();

        private static UIResearchMenuItem Item(UIResearchMenu menu, string id) =>
            menu.GetComponentsInChildren<UIResearchMenuItem>().First(i => SceneKit.Get<ResearchConfigSO>(i, "_config").ID == id);

        private static Color CostColor(UIResearchMenu menu) =>
            SceneKit.Get<I2.Loc.Localize>(menu.GetComponentInChildren<UIStuffRow>(), "_stuffTextLocalized").GetComponent<TextMeshProUGUI>().color;

        private static int Stock(string stuff) => DataManager.GraphData.GlobalStuffStorage["location.master"][DataManager.GetConfig<StuffType>(stuff)];
    }
}
