// The scene `game`, built in code as Unity would load it: GraphManager with its prefabs, zones, locations and sound texts.
using System.Collections.Generic;
using CALLENEX.Data;
using CALLENEX.SoundText;
using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.U2D;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Builds the scene `game` in code around one GraphManager object: its data assets, the node
    /// and link prefabs, a resource zone manager with three painted zones, a sound text manager,
    /// two location bounds and one node objective.
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// Each AssetLoader.Get here reads the set from the last LoadAll and throws
        /// KeyNotFoundException when a name has no file in Assets/Data, so every asset name used
        /// below must exist as a data file.
        /// </summary>
        public static void Build()
        {
            var graphData = AssetLoader.Get("GraphData");
            var graphObject = Go("GraphManager");
            var graphManager = graphObject.AddComponent<GraphManager>();
            Set(graphManager, "GraphData", graphData);
            Set(graphManager, "_endGameQuest", AssetLoader.Get("quest.endgame"));

            // Prefabs are kept under an object that is never active, as prefab assets are never live in Unity.
            var prefabs = Go("Prefabs");
            prefabs.SetActive(false);
            // NodePrefab and LinkPrefab both run after the Prefabs parent is already inactive, so
            // their objects are created under an inactive parent from the start.
            Set(graphManager, "_emptyNodePrefab", NodePrefab(prefabs.transform, graphData));
            Set(graphManager, "_linkPrefab", LinkPrefab(prefabs.transform, graphData));

            var zoneManager = Add<ResourceZoneManager>(graphObject.transform, "ResourceZoneManager");
            Set(zoneManager, "_graphData", graphData);
            // Each zone is a config asset name and a cell rectangle (x, y, width, height); forest,
            // for example, paints cells -20 to -13 across and -8 to 7 up, 8 × 16 = 128 tiles, and
            // water paints a 2 × 40 strip starting at column 6.
            Set(zoneManager, "ResourceZones", new List<BaseResourceZone>
            {
                Zone(zoneManager.transform, "resourcezone.forest", -20, -8, 8, 16),
                Zone(zoneManager.transform, "resourcezone.field", 12, -10, 8, 6),
                Zone(zoneManager.transform, "resourcezone.water", 6, -20, 2, 40),
            });
            var zonesFilter = new ContactFilter2D();
            // The mask has a single bit, the ResourceZone layer that Zone gives each zone object,
            // so this filter selects the zones just listed.
            zonesFilter.SetLayerMask(new LayerMask { value = 1 << LayerMask.NameToLayer("ResourceZone") });
            Set(zoneManager, "_overlapResourceZonesFilter", zonesFilter);
            var linksFilter = new ContactFilter2D();
            // The same single-bit mask for the Link layer, which LinkPrefab gives the link prefab.
            linksFilter.SetLayerMask(new LayerMask { value = 1 << LayerMask.NameToLayer("Link") });
            Set(zoneManager, "_tileOverlapLinkFilter", linksFilter);
            Set(graphManager, "_resourceZoneManager", zoneManager);

            var soundTexts = Add<SoundTextManager>(graphObject.transform, "SoundTextManager");
            // The sound text template comes from the manager's own field, is made inactive, and
            // gets a Localize added on the object of its TextMeshPro text.
            var soundText = Get<SoundTextItem>(soundTexts, "_soundTextProto");
            soundText.gameObject.SetActive(false);
            Set(soundText, "_localize", Get<TMPro.TextMeshPro>(soundText, "_text").gameObject.AddComponent<I2.Loc.Localize>());
            Set(graphManager, "_soundTextManager", soundTexts);

            // The two bounds do not overlap: each box is centred on its position with the given
            // size, so master spans x -40 to 40 and y -30 to 30, and island spans x 80 to 120 and
            // y -20 to 20.
            Set(graphManager, "LocationColliders", new List<GraphManager.LocationBoundsCollider>
            {
                Location(graphObject.transform, "location.master", new Vector2(0f, 0f), new Vector2(80f, 60f)),
                Location(graphObject.transform, "location.island", new Vector2(100f, 0f), new Vector2(40f, 40f)),
            });
            // One objective, for the forester construction, placed at (-12, 6) and tied to
            // quest.start.
            NodeObjective(graphObject.transform, "construction.forester", "quest.start", new Vector2(-12f, 6f));
        }

        /// <summary>
        /// The node template: collider, BaseNode, NodeGenerator and NodeView on one object, each
        /// passed to Wire, plus an inactive default pin child that the generator holds as its pin
        /// template, and an empty pin list.
        /// </summary>
        private static GameObject NodePrefab(Transform prefabs, Object graphData)
        {
            var node = Go("EmptyNode", prefabs);
            node.AddComponent<BoxCollider2D>();
            var baseNode = node.AddComponent<BaseNode>();
            node.AddComponent<NodeGenerator>();
            node.AddComponent<NodeView>();
            Wire(baseNode);
            Wire(node.GetComponent<NodeGenerator>());
            Wire(node.GetComponent<NodeView>());
            var pin = Add<BasePin>(node.transform, "DefaultPin");
            Set(pin, "_mouseOverPinData", AssetLoader.Get("MouseOverPinData"));
            pin.gameObject.SetActive(false);
            Set(node.GetComponent<NodeGenerator>(), "_defaultPin", pin.gameObject);
            Set(baseNode, "_pinsList", new List<BasePin>());
            // The radius outline's spline gets eight points, all at the origin, inserted at
            // indexes 0 to 7 in turn.
            var radius = Get<SpriteShapeController>(baseNode.RadiusShape, "_sh").spline;
            for (var i = 0; i < 8; i++) radius.InsertPointAt(i, Vector3.zero);
            return node;
        }

        /// <summary>
        /// The link template: a spline of two points, a polygon collider with a generator of size
        /// 0.3, a BaseLink holding its assets, a view, and a follower child that runs along the
        /// same spline.
        /// </summary>
        private static GameObject LinkPrefab(Transform prefabs, Object graphData)
        {
            var link = Go("Link", prefabs);
            link.layer = LayerMask.NameToLayer("Link");
            var spline = link.AddComponent<SplineComputer>();
            spline.SetPoints(new[] { new SplinePoint(Vector3.zero), new SplinePoint(Vector3.zero) });
            link.AddComponent<PolygonCollider2D>();
            link.AddComponent<PolygonColliderGenerator>().size = 0.3f;
            var baseLink = link.AddComponent<BaseLink>();
            Set(baseLink, "_graphData", graphData);
            Set(baseLink, "_mouseOverPinData", AssetLoader.Get("MouseOverPinData"));
            // Building a link costs 2 of the stuff.wood asset; Get<StuffType> throws if that asset
            // is of another type.
            Set(baseLink, "_buildCost", new CostElement { Stuff = AssetLoader.Get<StuffType>("stuff.wood"), Amount = 2 });
            Set(baseLink, "_waterResourceZoneConfig", AssetLoader.Get("resourcezone.water"));
            Set(baseLink, "_waterLinkResearchConfig", AssetLoader.Get("research.waterlink"));
            Set(baseLink, "_researchSpeedModifiers", new[] { AssetLoader.Get("research.linkspeed") });
            var overlapFilter = new ContactFilter2D();
            // << binds tighter than |, so the mask is the Default bit and the ResourceZone bit
            // together, and the filter picks up colliders on either layer.
            overlapFilter.SetLayerMask(new LayerMask { value = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("ResourceZone") });
            Set(baseLink, "_overlapFilter", overlapFilter);
            var view = (LinkView)Wire(link.AddComponent<LinkView>());
            // The renderer's colour modifier gets four default colour keys.
            Get<PathGenerator>(view, "_renderer").colorModifier.keys = new[] { new ColorModifier.ColorKey(), new ColorModifier.ColorKey(), new ColorModifier.ColorKey(), new ColorModifier.ColorKey() };
            Set(baseLink, "View", view);

            var follower = Go("Follower", link.transform);
            follower.AddComponent<SplineFollower>().spline = spline;
            follower.AddComponent<BoxCollider2D>().isTrigger = true;
            follower.AddComponent<Rigidbody2D>();
            var linkFollower = follower.AddComponent<LinkFollower>();
            Set(linkFollower, "_followerCollider", follower.GetComponent<BoxCollider2D>());
            // Follower is set on BaseLink before Wire(baseLink) runs, as View was above.
            Set(baseLink, "Follower", Wire(linkFollower));
            Wire(baseLink);
            return link;
        }

        /// <summary>
        /// Only the zone's own Tilemap gets tiles; the LevelOne and LevelTwo child tilemaps start
        /// empty. A width or height of zero or less paints nothing, since the loops never run.
        /// </summary>
        private static BaseResourceZone Zone(Transform parent, string config, int x, int y, int width, int height)
        {
            var zone = Go(config, parent);
            zone.layer = LayerMask.NameToLayer("ResourceZone");
            var tilemap = zone.AddComponent<Tilemap>();
            zone.AddComponent<TilemapCollider2D>();
            zone.AddComponent<CompositeCollider2D>();
            var resourceZone = zone.AddComponent<BaseResourceZone>();
            Set(resourceZone, "_config", AssetLoader.Get(config));
            Set(resourceZone, "_levelOneTilemap", Go("LevelOne", zone.transform).AddComponent<Tilemap>());
            Set(resourceZone, "_levelTwoTilemap", Go("LevelTwo", zone.transform).AddComponent<Tilemap>());
            Wire(resourceZone);
            // The tile is read back from the config asset just stored in _config, so each zone is
            // painted with its own config's TileBase.
            var tile = SceneKit.Get<ResourceZoneDataSO>(resourceZone, "_config").TileBase;
            for (var i = x; i < x + width; i++)
                for (var j = y; j < y + height; j++)
                    tilemap.SetTile(new Vector3Int(i, j, 0), tile);
            return resourceZone;
        }

        // A placement hint shown while its quest runs: outline, title and collider laid out by its Setup, as the
        // editor's setup leaves it in the scene.
        private static void NodeObjective(Transform parent, string construction, string quest, Vector2 position)
        {
            var go = Go(construction + ".objective", parent);
            go.layer = LayerMask.NameToLayer("Objective");
            go.transform.position = position;
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            var objective = go.AddComponent<CALLENEX.Graph.NodeObjective>();
            Set(objective, "_nodeConfig", AssetLoader.Get(construction));
            Set(objective, "_initialQuest", AssetLoader.Get(quest));
            // The same quest asset fills both _initialQuest and _finalQuest.
            Set(objective, "_finalQuest", AssetLoader.Get(quest));
            var title = Go("Title", go.transform, true);
            Set(objective, "_title", title.AddComponent<TMPro.TextMeshPro>());
            Set(objective, "_titleLocalize", title.AddComponent<I2.Loc.Localize>());
            Set(objective, "_titleRect", title.transform);
            Wire(objective);
            var outline = Get<SpriteShapeController>(objective, "_sh").spline;
            for (var i = 0; i < 8; i++) outline.InsertPointAt(i, Vector3.zero);
            // Setup runs last, after every field is set, Wire has run and the outline has its
            // eight points.
            objective.Setup();
        }

        /// <summary>
        /// The bounds object is named after the config plus ".bounds" and is a trigger box of the
        /// given size at the given centre; the entry pairs it with the LocationData of that name, a
        /// cast that throws if the asset is of another type.
        /// </summary>
        private static GraphManager.LocationBoundsCollider Location(Transform parent, string config, Vector2 center, Vector2 size)
        {
            var bounds = Go(config + ".bounds", parent).AddComponent<BoxCollider2D>();
            bounds.transform.position = center;
            bounds.size = size;
            bounds.isTrigger = true;
            return new GraphManager.LocationBoundsCollider { Location = AssetLoader.Get<LocationData>(config), Collider = bounds };
        }
    }
}
