// Stand-in for I2 Localization's parameter managers (library, rebuilt): named values for {[NAME]} placeholders.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string param);
    }

    public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
    {
        [Serializable]
        public class Parameter
        {
            public string Name;
            public string Value;
        }

        [SerializeField] private List<Parameter> _params = new List<Parameter>();

        public string GetParameterValue(string param)
        {
            return _params.Find(p => p.Name == param)?.Value;
        }

        // With localize, the Localize component on this object is refreshed at once.
        public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
        {
            var entry = _params.Find(p => p.Name == ParamName);
            if (entry == null) _params.Add(new Parameter { Name = ParamName, Value = ParamValue });
            else entry.Value = ParamValue;

            var localizeComponent = GetComponent<Localize>();
            if (localize && localizeComponent != null) localizeComponent.OnLocalize(true);
        }
    }
}
