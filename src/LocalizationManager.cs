/*
 * Registers itself with I2 Localization as a parameter provider that expands translations
 * containing embedded "{[term]}" references, and rewrites the translation currently being applied
 * so category terms get color tags and inline sprites. Init must run first: it adds the manager to
 * I2's parameter managers, forces a full relocalization and caches the category list that
 * HighlightTermsInText iterates. HighlightTermsInText, GetStartReplaceInjectString and
 * ReplaceSuffixByLocale read and write I2's static Localize callback state (CallBackTerm,
 * MainTranslation, CurrentLocalizeComponent), so they only make sense while a Localize component
 * is being processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class for managing current LOC and params 
/// </summary>
public class LocalizationManager : MonoBehaviour, IMPTService, ILocalizationParamsManager
{
    /// <summary>
    /// Filled by Init; HighlightTermsInText loops over it, so calling that before Init throws a
    /// NullReferenceException.
    /// </summary>
    private List<string> _categories;

    /// <summary>
    /// Only a current language name of exactly "French" makes ReplaceSuffixByLocale add a leading
    /// space.
    /// </summary>
    public static bool IsNeedAddSpaceToSuffix =>
        I2.Loc.LocalizationManager.CurrentLanguage == "French";

    /// <summary>
    /// Initialize ILocalizationParamsManager
    /// </summary>
    /// <returns></returns>
    public LocalizationManager Init()
    {
        // The manager is added before LocalizeAll(true) so the forced refresh already has it
        // available for parameter lookups.
        I2.Loc.LocalizationManager.ParamManagers.Add(this);
        I2.Loc.LocalizationManager.LocalizeAll(true);

        _categories = I2.Loc.LocalizationManager.GetCategories();

        return this;
    }

    // I2 param
    public virtual string GetParameterValue(string locParam)
    {
        // A parameter name that is not a known term yields null instead of a translation.
        string translation = I2.Loc.LocalizationManager.GetTermsList().Contains(locParam)
            ? I2.Loc.LocalizationManager.GetTermTranslation(locParam)
            : null;

        // Only text containing both markers is expanded; plain text and null are returned
        // unchanged.
        if (translation != null && translation.Contains("{[") && translation.Contains("]}"))
        {
            return GetFinalTranslation(translation);
        }
        else
        {
            return translation;
        }
    }

    private string GetFinalTranslation(string source)
    {
        // Example: "Build {[A]} now" gives nextSourceTerm "A"; every "{[A]}" is replaced by A's
        // translation, and the call recurses while markers remain, so references inside inserted
        // text are expanded too.
        int startIndex = source.IndexOf("{[", 0, StringComparison.Ordinal) + 2;
        int endIndex = source.IndexOf("]}", startIndex, StringComparison.Ordinal);
        var nextSourceTerm = source.Substring(startIndex, endIndex - startIndex);
        var nextSource = I2.Loc.LocalizationManager.GetTranslation(nextSourceTerm);
        var nextTranslation = source.Replace("{[" + nextSourceTerm + "]}", nextSource);

        return nextTranslation.Contains("{[") && nextTranslation.Contains("]}")
            ? GetFinalTranslation(nextTranslation)
            : nextTranslation;
    }

    /// <summary>
    /// Follows a chain of terms whose whole translation is one "{[other]}" reference and returns
    /// the last term: if X translates to "{[Y]}" and Y to plain text, the result is "Y". Unknown
    /// terms come back unchanged.
    /// </summary>
    public static string GetLatestNestedTerm(string term)
    {
        string translation = I2.Loc.LocalizationManager.GetTermsList().Contains(term)
            ? I2.Loc.LocalizationManager.GetTermTranslation(term)
            : null;

        if (translation == null)
        {
            return term;
        }

        // True only when the text starts with "{[" and its first "]}" is the final two characters,
        // i.e. the translation is exactly one reference.
        if (translation.StartsWith("{[") && translation.IndexOf("]}", StringComparison.Ordinal) == translation.Length - 2)
        {
            return GetLatestNestedTerm(translation.Substring(2, translation.Length - 4));
        }
        else
        {
            return term;
        }
    }

    /// <summary>
    /// This method add hashtag-colors to terms
    /// </summary>
    public void HighlightTermsInText()
    {
        string term = Localize.CallBackTerm;
        string translation = Localize.MainTranslation;

        if (translation == null)
            return;


        // The first '/'-separated segment of the term is treated as its category.
        string[] termConfig = Localize.CallBackTerm.Split('/');

        if (termConfig.Length == 0)
        {
            Debug.LogError("Incorrect Term: " + term + $"|{translation}");
            Localize.MainTranslation = string.Empty;
            return;
        }

        var baseCategory = termConfig.First();
        // Because && binds tighter than ||, the "_desc" exclusion applies only to Research; terms
        // in these categories get their whole translation wrapped in one color span.
        if (baseCategory == "Construction" ||
            baseCategory == "Stuff" ||
            baseCategory == "ResourceZones" ||
            baseCategory == "Locations" ||
            baseCategory == "Research" && !term.Contains("_desc"))
        {
            translation =
                $"{GetStartReplaceInjectString(baseCategory)}{translation}</color>";
        }
        else
        {
            // For other terms each embedded "{[Category" reference gets an opening color tag
            // inserted before it, and every "]}" is followed by "</color>", so each reference is
            // colored on its own.
            foreach (var category in _categories)
            {
                var pattern = $"{{[{category}";
                translation = translation.Replace(pattern,
                    $"{GetStartReplaceInjectString(category)}{pattern}");
            }

            // The CONSTRUCTION_1 and CONSTRUCTION_2 reference prefixes are given the Construction
            // color and icon.
            translation = translation.Replace("{[CONSTRUCTION_1",
                    $"{GetStartReplaceInjectString("Construction")}{{[CONSTRUCTION_1")
                .Replace("{[CONSTRUCTION_2",
                    $"{GetStartReplaceInjectString("Construction")}{{[CONSTRUCTION_2");

            translation = translation.Replace("]}",
                $"]}}</color>");
        }


        Localize.MainTranslation = translation;
    }

    private string GetStartReplaceInjectString(string category)
    {
        // The light UI color is the fallback; a TextMeshPro UGUI target's own text color replaces
        // it before the category color is chosen.
        var baseColor = ColorHelper.LightUIColor;
        var localizeTarget = Localize.CurrentLocalizeComponent.mLocalizeTarget as LocalizeTarget_TextMeshPro_UGUI;

        if (localizeTarget != null)
            baseColor = localizeTarget.mTarget.color;

        var colorHtml = ColorHelper.GetColorByCategory(category, baseColor);

        var replace = $"<color=#{colorHtml}>";
        if (category == "Construction" ||
            category == "Stuff" ||
            category == "ResourceZones" ||
            category == "Research" ||
            category == "Locations")
        {
            // These five categories also get a tinted inline sprite named after the category.
            replace += $@"<sprite name=""{category}"" tint=1>";
        }

        return replace;
    }

    /// <summary>
    /// This method update suffix standart image by locale:
    /// French default - " image.png"
    /// English default - "image.png"
    /// </summary>
    public void ReplaceSuffixByLocale()
    {
        // The suffix is trimmed before the space is prefixed, so repeated calls never stack
        // spaces.
        Localize.CurrentLocalizeComponent.TermSuffix = IsNeedAddSpaceToSuffix
            ? $" {Localize.CurrentLocalizeComponent.TermSuffix.Trim()}"
            : Localize.CurrentLocalizeComponent.TermSuffix.Trim();
    }
}
