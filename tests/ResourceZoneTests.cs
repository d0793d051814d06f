/*
 * Checks the resource zones, the forest and field tilemaps that harvesting buildings work on. The
 * tests cover a farm harvesting and replanting, a forester with nothing in reach, a node and a
 * link cutting forest cells, and a cut zone surviving a quick save. Tiles counts the cells that
 * hold a tile within a zone's tilemap bounds. Inspect and Toggle drive a node's inspector through
 * its pointer handlers and buttons, as a player would.
 */
using System.IO;
using System.Linq;
using CALLENEX.UI;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ResourceZoneTests
    {
        private static BaseResourceZone Zone(string id) =>
            ServiceLocator.Current.Get<ResourceZoneManager>().ResourceZones.Find(i => i.Config.ID == id);

        private static int Tiles(string id) =>
            Zone(id).Tilemap.cellBounds.allPositionsWithin.Count(i => Zone(id).Tilemap.HasTile(i));

        /// <summary>
        /// A click on the node by its pointer handlers (as the EventSystem delivers it) opens its inspector.
        /// </summary>
        private static UIInspector Inspect(BaseNode node)
        {
            node.OnPointerDown(HostInput.Pointer(Vector2.zero));
            node.OnPointerUp(HostInput.Pointer(Vector2.zero));
            GameRun.Frames(2);
            return ServiceLocator.Current.Get<UIManager>().GetWindowByType<UIInspector>(WindowType.Inspector);
        }

        /// <summary>
        /// The inspector's toggle row (0 planting, 1 harvesting) set to its on (0) or off (1) tab.
        /// </summary>
        private static void Toggle(UIInspector inspector, int row, int tab) =>
            HostInput.Click(inspector.GetComponentsInChildren<UITogglesInspectorWidgetElement>()[row]
                .GetComponentsInChildren<UISliderTabsElement>()[tab].GetComponent<UnityEngine.UI.Button>());

        [Fact]
        public void FarmHarvestsTheFieldIntoGrainAndPlantsItBack()
        {
            // Tier 2 (farms) unlocked in a save written by the game, as the quest that unlocks it would leave it.
            GameRun.StartPlaying();
            HostInput.Action("QuickSave");
            var savePath = Path.Combine(GameRun.DataPath, "quicksave.sav");
            var save = JObject.Parse(File.ReadAllText(savePath));
            ((JArray)save["UnlockedTiers"]).Add("tier.tier2");
            File.WriteAllText(savePath, save.ToString());
            GameRun.StartPlaying(GameRun.DataPath);

            var farm = GameRun.Build("construction.farm", new Vector2(12, -11));
            Assert.IsType<FarmConstruction>(farm.Construction);
            var inspector = Inspect(farm);
            // Turning planting off leaves only harvesting running during the next ten seconds.
            Toggle(inspector, 0, 1);
            GameRun.Seconds(10.1f);
            // Harvesting puts 4 grain into the farm's output and leaves 47 field cells.
            Assert.Equal(4, farm.Construction.OutcomeStorage[DataManager.GetConfig<StuffType>("stuff.grain")]);
            Assert.Equal(47, Tiles("resourcezone.field"));

            // Planting takes the free cells in the order of their noise.
            var quietest = SceneKit.Get<BaseResourceZonesConstruction.ResourceZoneRadiusTile[]>(farm.Construction, "_inRadiusTiles")
                .Where(i => !i.HasTile && !i.IsUnreachable).OrderBy(i => i.NoiseFactor).Take(2).Select(i => i.Position).ToArray();
            // With planting back on, 4.1 seconds adds two cells, from 47 to 49.
            Toggle(inspector, 0, 0);
            GameRun.Seconds(4.1f);
            Assert.Equal(49, Tiles("resourcezone.field"));
            // The two new cells are the free, reachable ones with the lowest noise factor.
            Assert.All(quietest, i => Assert.True(Zone("resourcezone.field").Tilemap.HasTile(i)));
        }

        [Fact]
        public void ForesterWithNothingInItsRadiusSaysSo()
        {
            GameRun.StartPlaying();
            // At this position, no forest cell lies within the forester's radius.
            var forester = GameRun.Build("construction.forester", new Vector2(-8, 12));
            var warning = Inspect(forester).GetComponentInChildren<UIWarningInspectorWidget>();
            // The status is NoResources, and the inspector's warning widget shows it as text.
            Assert.Equal(ProductionStatusType.NoResources, forester.Construction.ProductionStatus);
            Assert.Equal("Nothing to harvest", SceneKit.Get<TMPro.TextMeshProUGUI>(warning, "_textField").text);
        }

        [Fact]
        public void NodePlacedOnTheForestCutsItsTilesAndTheZoneIsSaved()
        {
            GameRun.StartPlaying();
            Assert.Equal(128, Tiles("resourcezone.forest"));
            // With wait set to false, the check runs straight after placing: the storage cuts 15
            // cells, from 128 to 113.
            GameRun.Build("construction.storage", new Vector2(-18, 1), wait: false);
            Assert.Equal(113, Tiles("resourcezone.forest"));

            HostInput.Action("QuickSave");
            GameRun.StartPlaying(GameRun.DataPath);
            Assert.Equal(113, Tiles("resourcezone.forest"));
            // This cell lies under the storage, and it stays empty after the reload.
            Assert.False(Zone("resourcezone.forest").Tilemap.HasTile(new Vector3Int(-17, 0, 0)));
        }

        [Fact]
        public void LinkAcrossTheForestCutsTheTilesUnderIt()
        {
            GameRun.StartPlaying();
            var depot = GameRun.Build("construction.storage", new Vector2(-17, 12));
            var sawmill = GameRun.Build("construction.sawmill", new Vector2(-17, -10));
            // Placing both buildings here leaves the forest untouched, so any cut that follows
            // comes from the link.
            Assert.Equal(128, Tiles("resourcezone.forest"));
            LinkTests.Link(LinkTests.Pin(depot, PinType.Out), LinkTests.Pin(sawmill, PinType.In));
            Assert.Single(LinkTests.Pin(sawmill, PinType.In).Links);
            Assert.Equal(104, Tiles("resourcezone.forest")); // a band along the link's S-curve
            Assert.False(Zone("resourcezone.forest").Tilemap.HasTile(new Vector3Int(-15, 0, 0)));
            // The cell at x -19 keeps its tile, so the cut stays close to the link.
            Assert.True(Zone("resourcezone.forest").Tilemap.HasTile(new Vector3Int(-19, 0, 0)));
        }
    }
}
