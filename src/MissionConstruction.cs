/*
 * Replaces the inspector buttons set by the base class with one go-to-mission button that switches
 * the camera to the configured mission location with a fade, reports the click to the quest system
 * and closes the inspector.
 */
using CALLENEX.Quests;
using ScriptableObjects;
using ScriptableObjects.ConstructionData;
using Tokyo;
using UnityEngine;

public class MissionConstruction : BaseConstruction
{
    private bool _blockGoToMissionFlag;

    public override void Init(ConstructionData config, BaseNode baseNode)
    {
        base.Init(config, baseNode);
        InitHandleInspector();
    }

    private void InitHandleInspector()
    {
        InspectorButtonHandlers.Clear();
        InspectorButtonHandlers.Add(new UIConstructionInspectorButtonHandler("Terms/term.gotomission", false, true,
            handler =>
            {
                if (Config.goToMissionLocation == null || _blockGoToMissionFlag) return;
                // Blocks repeat clicks until the camera command completes; the flag is only
                // cleared in its completion handler.
                _blockGoToMissionFlag = true;
                var cameraCommand = new SwitchToMissionZoneWithFadeCommand(ServiceLocator.Current.Get<CameraManager>(),
                    Config.goToMissionLocation);
                cameraCommand.AddCompleteHandler(_ => { _blockGoToMissionFlag = false; });
                cameraCommand.Execute();
                ServiceLocator.Current.Get<QuestManager>().SendEvent(QuestEventType.UI,
                    DataManager.QuestUIEventTypes.MoveToMissionClick, Config.goToMissionLocation);
                ServiceLocator.Current.Get<UIManager>().CloseWindow(WindowType.Inspector);
            }));
    }
}
