// Stand-in for I2 Localization's Localize component and its TextMeshPro targets (library, rebuilt): shows a term's translation.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public abstract class ILocalizeTarget
    {
        public abstract void DoLocalize(string translation);
    }

    public class LocalizeTarget_TextMeshPro_UGUI : ILocalizeTarget
    {
        public TextMeshProUGUI mTarget;

        public override void DoLocalize(string translation) => mTarget.text = translation;
    }

    public class LocalizeTarget_TextMeshPro_Label : ILocalizeTarget
    {
        public TextMeshPro mTarget;

        public override void DoLocalize(string translation) => mTarget.text = translation;
    }

    public class Localize : MonoBehaviour
    {
        // Set for the LocalizeCallBack while a component localizes; the callback may change MainTranslation.
        public static string CallBackTerm;
        public static string MainTranslation;
        public static Localize CurrentLocalizeComponent;

        internal static readonly List<Localize> Live = new List<Localize>();

        [SerializeField] private string _term = string.Empty;
        public string TermSuffix = string.Empty;
        // The library's EventCallback sits in the game's own assembly (src/I2/Loc), which this one can't see;
        // the field holds it as an object and its Execute(Object) is called by name.
        public object LocalizeCallBack;
        public ILocalizeTarget mLocalizeTarget;

        private string _localizedLanguage;

        public string Term
        {
            get => _term;
            set
            {
                _term = value;
                OnLocalize(true);
            }
        }

        private void OnEnable()
        {
            Live.Add(this);
            OnLocalize(true);
        }

        private void Start()
        {
            OnLocalize();
        }

        private void OnDisable()
        {
            Live.Remove(this);
        }

        // Translation of Term, then the callback, then {[NAME]} parameters, then TermSuffix, set on the
        // TextMeshPro text of this object. A term without translation leaves the text as it is.
        public void OnLocalize(bool Force = false)
        {
            if (!isActiveAndEnabled || string.IsNullOrEmpty(_term)) return;
            if (!Force && _localizedLanguage == LocalizationManager.CurrentLanguage) return;
            if (mLocalizeTarget == null) mLocalizeTarget = FindTarget();
            if (mLocalizeTarget == null) return;

            _localizedLanguage = LocalizationManager.CurrentLanguage;
            CurrentLocalizeComponent = this;
            CallBackTerm = _term;
            MainTranslation = LocalizationManager.GetTranslation(_term);
            LocalizeCallBack?.GetType().GetMethod("Execute")?.Invoke(LocalizeCallBack, new object[] { this });
            if (MainTranslation == null) return;

            mLocalizeTarget.DoLocalize(ApplyParams(MainTranslation) + TermSuffix);
        }

        private ILocalizeTarget FindTarget()
        {
            var ugui = GetComponent<TextMeshProUGUI>();
            if (ugui != null) return new LocalizeTarget_TextMeshPro_UGUI { mTarget = ugui };
            var label = GetComponent<TextMeshPro>();
            if (label != null) return new LocalizeTarget_TextMeshPro_Label { mTarget = label };
            return null;
        }

        // Fills each {[NAME]} from this object's LocalizationParamsManager, then the global ParamManagers
        // (first non-null value). A value that is itself a term is translated; placeholders inside a value
        // are filled too. Placeholders without a value stay as they are.
        private string ApplyParams(string text)
        {
            var managers = new List<ILocalizationParamsManager> { GetComponent<LocalizationParamsManager>() };
            managers.AddRange(LocalizationManager.ParamManagers);

            var start = 0;
            for (var guard = 0; guard < 1000; guard++)
            {
                var open = text.IndexOf("{[", start, StringComparison.Ordinal);
                if (open < 0) break;
                var close = text.IndexOf("]}", open + 2, StringComparison.Ordinal);
                if (close < 0) break;

                var value = GetParamValue(text.Substring(open + 2, close - open - 2), managers);
                if (value == null)
                {
                    start = close + 2;
                    continue;
                }

                text = text.Substring(0, open) + value + text.Substring(close + 2);
                start = open;
            }

            return text;
        }

        private static string GetParamValue(string name, List<ILocalizationParamsManager> managers)
        {
            foreach (var manager in managers)
            {
                if (manager == null || manager is UnityEngine.Object unityObject && unityObject == null) continue;
                var value = manager.GetParameterValue(name);
                if (value != null) return LocalizationManager.GetTranslation(value) ?? value;
            }

            return null;
        }
    }
}
