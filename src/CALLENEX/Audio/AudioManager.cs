/*
 * Plays music and sound effects through an audio mixer. Init has to run before any positional
 * effect, because it builds the pool of copies of the prototype source. Taking a copy from the
 * pool activates it, and returning it resets pitch and position and deactivates it. Effects come
 * from the clip storage and, by SFX type, go either to the single UI source or to a pooled world
 * source, which a realtime coroutine returns to the pool when the clip ends. Music is a coroutine
 * that loops the playlist endlessly.
 */
using System.Collections;
using System.Collections.Generic;
using CALLENEX.Data;
using Tokyo.Math;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Pool;

namespace CALLENEX.Audio
{
    public class AudioManager : MonoBehaviour, IMPTService
    {
        public enum MixerChannel { None, Master, Music, SFX }
        
        [SerializeField] private AudioMixer _mixer;
        
        [Space]
        [SerializeField] AudioSource _audioSourceProto;
        
        [Space]
        [SerializeField] private AudioSource _musicSource;
        [SerializeField] private AudioSource _uiSource;
        
        [Space]
        [SerializeField] private AudioClipStorageSO _storage;
        
        [Space]
        [SerializeField] private List<AudioClip> _musicPlaylist = new ();
        
        [Space]
        [SerializeField] private Transform _poolParent;
        private IObjectPool<AudioSource> _sfxPool;
     

        public AudioManager Init() {
            // Collection checking is on, so releasing a source that is already in the pool throws;
            // at most 10000 idle sources are kept.
            _sfxPool = new ObjectPool<AudioSource>(CreatePooledItem,
                OnTakeFromPool, OnReturnedToPool, null,
                true, 10, 10000);
            
            return this;
        }
        
        AudioSource CreatePooledItem ()
        {
            return Instantiate(_audioSourceProto, _poolParent);
        }
        void OnTakeFromPool (AudioSource item)
        {
            item.gameObject.SetActive(true);
        }
        void OnReturnedToPool (AudioSource item)
        {
            item.pitch = 1;
            item.transform.position = Vector3.zero;
            item.gameObject.SetActive(false);
        }

        /// <summary>
        /// Adjust the volume of the selected audio mixer channel
        /// </summary>
        /// <param name="channel">The audio mixer channel to adjust</param>
        /// <param name="volume">Value between 0-10</param>
        public void AdjustVolume(MixerChannel channel, float volume) {
            // Mathf.Lerp clamps its factor, so whatever the easing returns for volume/10, the
            // decibel value stays between -80 and 0.
            float vol = Mathf.Lerp(-80f, 0f, TokyoEasings.Ease(volume/10f, EaseType.OutQuad));

            switch (channel) {
                case MixerChannel.None:
                    break;
                case MixerChannel.Master: {
                    _mixer.SetFloat("VolumeMaster", vol);
                    break;
                }
                case MixerChannel.Music: {
                    _mixer.SetFloat("VolumeMusic", vol);
                    break;
                }
                case MixerChannel.SFX: {
                    // The SFX slider also drives the UI parameter, so the UI source follows it.
                    _mixer.SetFloat("VolumeSFX", vol);
                    _mixer.SetFloat("VolumeUI", vol);
                    break;
                }
                default:
                    break;
            }
        }

        #region MUSIC
        
        public void PlayMusic() {
            StartCoroutine(PlayMusicSequence());
        }
        
        private IEnumerator PlayMusicSequence() {
            // Waits one frame first; with an empty playlist this is the only wait, so the sequence
            // restarts once per frame.
            yield return null;
            
            foreach (var track in _musicPlaylist) {
                
                _musicSource.clip = track;
                _musicSource.Play();

                while (_musicSource.isPlaying) {
                    yield return null;
                }
            }
            
            //Restart playing songs again
            StartCoroutine(PlayMusicSequence());
        }
        
        #endregion
        
        #region SFX

        /// <summary>
        /// Always goes to the UI source, whatever the type's number.
        /// </summary>
        public void Play(SFXType sfxType) {
            var clip = GetClip(sfxType);
            if (clip == null) {
                return;
            }
            
            PlayUI(clip);
        }
        
        public void Play(SFXType sfxType, Vector3 position) {
            var clip = GetClip(sfxType);
            if (clip == null) {
                return;
            }
            
            var type = (int)sfxType;
            // Types 1 to 299 use the UI source and types from 300 up use a pooled source at the
            // position, e.g. 120 versus 310; 0 or less finds a clip but plays nothing.
            if (type > 0 && type < 300) {
                PlayUI(clip);
            }
            else if (type >= 300) {
                PlaySoundText(clip, position);
            }
        }
        
        private void PlayUI(AudioClip clip) {
            _uiSource.clip = clip;
            // The one UI source restarts on each call, cutting off any clip still playing, while a
            // pitch of 0.9 to 1.1 varies repeats.
            _uiSource.pitch = Random.Range(0.9f, 1.1f);
            _uiSource.Play();
        }
        
        private void PlaySoundText(AudioClip clip, Vector3 position) {
            var source = _sfxPool.Get();
            source.transform.position = position;
            source.clip = clip;
            source.pitch = Random.Range(0.9f, 1.1f);
            source.Play();
            
            StartCoroutine(OnPlayCompleted(source, () => {
                _sfxPool.Release(source);
            }));
        }
        
        private IEnumerator OnPlayCompleted(AudioSource audioSource, System.Action callback) {

            if (audioSource.clip == null || audioSource.clip.length == 0)
            {
                callback();
                yield break;
            }

            // Realtime waiting keeps sources returning to the pool while timeScale is 0. The pitch
            // stretches or shortens the playback.
            yield return new WaitForSecondsRealtime(audioSource.clip.length / audioSource.pitch);

            // For example, a 2 s clip at pitch 0.9 waits about 2.22 s before the source is
            // released.
            callback();
        }
        
        private AudioClip GetClip(SFXType sfxType) {
            var item = _storage.SFXList.Find((i) => i.SFXType  == sfxType);
            if (item != null) {
                // The integer Range excludes its upper bound, so the index falls within 0 to
                // Count-1; the entry must hold at least one clip.
                return item.Clips[Random.Range(0, item.Clips.Count)];
            }
            
            Debug.LogError($"No clip found for {sfxType}");
            return null;
        }
        
        #endregion
    }
}
