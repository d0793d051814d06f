/// <summary>
/// Eight window kinds, implicitly numbered 0 to 7 in declaration order.
/// </summary>
public enum WindowType
{
    StartPlay,
    Inspector,
    BuildMenu,
    PauseMenu,
    DemoEndWindow,
    SettingsMenu,
    CreditsWindow,
    ResearchMenu
}
