// The tests' start: a new process's state, the store set owned by the test's own call, then the host's start.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using CALLENEX.UI;
using Host;
using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class GameRun
    {
        public static string DataPath { get; private set; }

        /// <summary>
        /// Starts the game as `dotnet run --project host` does, behind the store check, and steps until the boot
        /// queue waits on the player or is done.
        /// </summary>
        public static void Start(string dataPath = null, int frames = 60, bool storeOwned = true)
        {
            NewProcess();
            SteamAPI.SetOwnedForTest(storeOwned);
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Program.Start(DataPath);
            Frames(frames);
        }

        /// <summary>
        /// A start played up to the game: whatever the test sets before the first frame is done in beforeFrames; on a
        /// first start the consent window is answered (its toggle set to shareData) with its play button, then the intro
        /// runs until input is unblocked.
        /// </summary>
        public static void StartPlaying(string dataPath = null, bool shareData = false, Action beforeFrames = null)
        {
            Start(dataPath, 0);
            beforeFrames?.Invoke();
            Frames(900);
            var startPlay = ServiceLocator.Current.Get<UIManager>().GetWindowByType(WindowType.StartPlay);
            if (startPlay.gameObject.activeSelf)
            {
                var toggle = SceneKit.Get<Toggle>(startPlay, "_sharingDataToggle");
                if (toggle.isOn != shareData) HostInput.Toggle(toggle);
                HostInput.Click(SceneKit.Get<Button>(startPlay, "_playButton"));
            }
            Seconds(6f);
        }

        /// <summary>
        /// Builds as the player does: the OpenBuildMenu input, the construction's tier tab and chain button, its build
        /// button, the cursor moved to the node position (as level configs give it: the node's top-left corner) and a
        /// left click; then, if asked, waits its build time. Returns the node.
        /// </summary>
        public static BaseNode Build(string constructionId, Vector2 position, bool wait = true)
        {
            var config = DataManager.GetConfig<ConstructionData>(constructionId);
            var uiManager = ServiceLocator.Current.Get<UIManager>();
            var menu = uiManager.GetWindowByType<UIBuildMenu>(WindowType.BuildMenu);
            if (!uiManager.IsOpenedWindow(WindowType.BuildMenu)) HostInput.Action("OpenBuildMenu");
            for (var i = 0; i < 60 && !uiManager.IsOpenedWindow(WindowType.BuildMenu); i++) Frames(1);
            var tab = menu.GetComponentsInChildren<UISliderTabsElement>().First(i => i.BaseData == config.Tier);
            HostInput.Click(tab.GetComponent<Button>());
            var chain = menu.GetComponentsInChildren<UIBuildMenuChainButton>().First(i => i.TargetConfig == config);
            HostInput.Click(SceneKit.Get<Button>(chain, "_btn"));
            Frames(1);
            var button = menu.GetComponentsInChildren<UIBuildMenuButton>().First(i => i.CurrentConstruction == config);
            HostInput.Click(SceneKit.Get<Button>(button, "_button"));
            Click(position + config.Center);
            var node = DataManager.GraphData.GraphNodes.Last(i => i.Construction.Config == config && i.Generator.State != NodeGeneratorStateType.Cursor);
            if (wait) Seconds(config.BaseConstructionTime + 0.1f);
            return node;
        }

        /// <summary>
        /// The mouse moved to a world position (through the main camera), then a click of the given button.
        /// </summary>
        public static void Click(Vector2 worldPosition, bool right = false)
        {
            var camera = ServiceLocator.Current.Get<CameraManager>().MainCamera;
            HostInput.MoveMouse(camera.WorldToScreenPoint(worldPosition));
            Frames(1);
            var button = right ? Mouse.current.rightButton : Mouse.current.leftButton;
            button.SetPressed(true);
            Frames(1);
            button.SetPressed(false);
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count && !EngineLoop.QuitRequested; i++) EngineLoop.Step(Program.FRAME_TIME);
        }

        public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds / Program.FRAME_TIME));

        /// <summary>
        /// A fresh process: the engine's objects and scenes gone, every static of the game and the libraries as a new
        /// process has it (the values read from a second, untouched load of the assemblies; collections new and empty).
        /// </summary>
        private static void NewProcess()
        {
            EngineLoop.Reset();
            foreach (var assembly in new[] { typeof(GameManager).Assembly, typeof(SteamAPI).Assembly })
            {
                var fresh = Fresh.LoadFromAssemblyPath(assembly.Location);
                foreach (var type in assembly.GetTypes())
                {
                    if (type.IsGenericTypeDefinition || type.Namespace == "UnityEngine" || type.Namespace == "UnityEngine.SceneManagement") continue;
                    var freshType = fresh.GetType(type.FullName);
                    RuntimeHelpers.RunClassConstructor(freshType.TypeHandle);
                    foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (field.IsLiteral) continue;
                        var initial = freshType.GetField(field.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
                        if (field.IsInitOnly)
                        {
                            // A readonly collection cannot be replaced: one that a new process starts empty is emptied.
                            if (initial?.GetType().GetProperty("Count")?.GetValue(initial) is 0)
                                field.FieldType.GetMethod("Clear", Type.EmptyTypes)?.Invoke(field.GetValue(null), null);
                            continue;
                        }
                        field.SetValue(null, initial == null ? null
                            : initial.GetType().IsPrimitive || initial is string ? initial
                            : initial.GetType().IsEnum ? Enum.ToObject(field.FieldType, initial)
                            : Activator.CreateInstance(field.FieldType.IsInterface ? type.Assembly.GetType(initial.GetType().FullName) : field.FieldType, true));
                    }
                }
            }
        }

        private static readonly AssemblyLoadContext Fresh = new FreshContext();

        private class FreshContext : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name) =>
                name.Name == "Assembly-CSharp" || name.Name == "Stubs" ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }
    }
}
