/// <summary>
/// Five panel kinds, implicitly numbered 0 to 4 in declaration order.
/// </summary>
public enum PanelType
{
    FunctionButtonsPanel,
    QuestPanel,
    ResourcesPanel,
    GameSpeedBar,
    MissionTitleBar
}
