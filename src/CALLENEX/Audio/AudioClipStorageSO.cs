/*
 * Asset mapping each SFX type to a list of clips; AudioManager.GetClip takes the first matching
 * entry and picks one of its clips at random.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALLENEX.Audio
{
    [CreateAssetMenu(fileName = "AudioClipStorage", menuName = "EVNOBEX/AudioClip Storage", order = 2)]
    public class AudioClipStorageSO : ScriptableObject
    {
        [System.Serializable]
        public class SFXItem
        {
            public SFXType SFXType;
            public List<AudioClip> Clips;
        }

        public List<SFXItem> SFXList = new();
    }
}
