using UnityEngine;

public static class ColorHelper
{
    /// <summary>
    /// Components are 0..255 byte values divided by 255 to give Unity's 0..1 range.
    /// </summary>
    public static readonly Color PositiveNodeColor = new Color(1f / 255f, 69f / 255f, 118f / 255f);
    public static readonly Color NegativeNodeColor = new Color(168f / 255f, 65f / 255f, 19f / 255f);
    public static readonly Color GridBackgroundColor = new Color(243f / 255f, 231f / 255f, 210f / 255f);
    public static readonly Color ObjectiveColor = new Color(203f/255f, 192f/255, 176f/255);
    public static readonly Color DarkMainUIColor = new Color(50f/255f, 88f/255f, 120f/255f);
    public static readonly Color DarkSecondUIColor = new Color(73f/255f, 106f/255f, 134f/255f);
    public static readonly Color LightUIColor = new Color(242f/255f, 235f/255f, 229f/255f);
    public static readonly Color PositiveUIColor = new Color(181f/255f, 1f, 146f/255f);
    public static readonly Color NegativeUIColor = new Color(237f/255f, 95f/255f, 62f/255f);
    public static readonly Color DisabledHudUIColor = new Color(160f/255f, 160f/255f, 160f/255f);

    /// <summary>
    /// These colors are used in TextMeshPro in Node description and some locales. If you need to change this colors
    /// don't forget to update this colors on every locale in StreamingAssets (The Color code must be HEX):
    /// EXAMPLE: "ConstructionsInternalColor": "#EC6DFC"
    /// Current construction color code: "#D398FB"
    /// </summary>
    public static readonly Color ConstructionsInTextUIColor = new Color(211f/255f, 152f/255f, 251f/255);
    
    /// <summary>
    /// Current color code: "#FF9A81"
    /// </summary>
    public static readonly Color StuffInTextUIColor = new Color(1f, 154f/255f, 129f/255f);
    
    /// <summary>
    /// Current color code: "#68ABF3"
    /// </summary>
    public static readonly Color LocationsInTextUIColor = new Color(104f/255f, 171f/255f, 243f/255f) ;
    
    /// <summary>
    /// Current color code: "#AEEAB9"
    /// </summary>
    public static readonly Color ResourceZonesInTextUIColor = new Color(174f/255f, 234f/255f, 185f/255f);
    
    /// <summary>
    /// Current color code: "#F9D756"
    /// </summary>
    public static readonly Color ResearchInTextUIColor = new Color(249f/255f, 215f/255f, 86f/255f);

    /// <summary>
    /// Returns a six-digit RGB hex string with no leading '#' and no alpha, e.g. Research gives
    /// "F9D756". Any unknown or null category falls back to defaultColor.
    /// </summary>
    public static string GetColorByCategory(string category, Color defaultColor)
    {
        return category switch
        {
            "Construction" => ColorUtility.ToHtmlStringRGB(ConstructionsInTextUIColor),
            "Stuff" => ColorUtility.ToHtmlStringRGB(StuffInTextUIColor),
            "ResourceZones" => ColorUtility.ToHtmlStringRGB(ResourceZonesInTextUIColor),
            "Research" => ColorUtility.ToHtmlStringRGB(ResearchInTextUIColor),
            "Locations" => ColorUtility.ToHtmlStringRGB(LocationsInTextUIColor),
            _ => ColorUtility.ToHtmlStringRGB(defaultColor)
        };
    }
}
