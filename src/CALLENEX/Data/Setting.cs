/*
 * Stores one integer setting in PlayerPrefs under a key derived from the asset name. Reads fall
 * back to a default when the key is unset, and each write notifies listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "Settings", menuName = "CALLENEX/Data/Settings", order = 700)]
    public class Setting : BaseDataSO
    {
        public Action<Setting, int> OnValueUpdate;
        [field: SerializeField] public UITerm Category { get; private set; }
        
        [Space]
        [SerializeField] private string PPKey;
        [SerializeField] protected int _defaultValue;
        
        public int Value {
            // Only while the key is absent does this call GetDefaultValue, which subclasses
            // override.
            get => PlayerPrefs.HasKey(PPKey) ? PlayerPrefs.GetInt(PPKey) : GetDefaultValue();
            set
            {
                PlayerPrefs.SetInt(PPKey, value);
                PlayerPrefs.Save();
                OnValueUpdate?.Invoke(this, value);
            }
        } 
        protected virtual int GetDefaultValue() { return _defaultValue; }
        public virtual List<string> GetValues() { return null; }
        /// <summary>
        /// After the key is deleted, Value returns the default again; OnValueUpdate is not raised.
        /// </summary>
        public void ResetToDefaultValue()
        {
            PlayerPrefs.DeleteKey(PPKey);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// An asset named Audio.Volume gets ID term.audio.volume and PlayerPrefs key
        /// CALLENEX_AUDIO_VOLUME.
        /// </summary>
        public override void OnValidate()
        {
            ID = "term." + name.ToLower();
            PPKey = "CALLENEX_" + name.ToUpper().Replace('.', '_');
        }

        public override string LocTerm()
        {
            return $"Terms/{ID}";
        }
    }
}
