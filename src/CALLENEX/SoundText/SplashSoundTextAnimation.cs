/*
 * Plays the ST_Fisherman sound with a pop-and-spread label. It derives from
 * BasicSoundTextAnimation but replaces both overrides. The label gets a random offset and tilt and
 * starts at half scale. After a random 0 to 1.5 second wait the sound plays. Over the first tenth
 * of Lifetime the label fades in and scales up to 1. Over the remaining nine tenths it fades out
 * while growing to 1.5.
 */
using Tokyo;
using Tokyo.Command;
using UnityEngine;

namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "SplashSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/SplashSoundTextAnimation", order = 1)]
    public class SplashSoundTextAnimation : BasicSoundTextAnimation
    {
        protected override void PlaySFX()
        {
            CALLENEX.Audio.AudioManager audioManager = ServiceLocator.Current.Get<CALLENEX.Audio.AudioManager>();
            audioManager.Play(CALLENEX.Audio.SFXType.ST_Fisherman , Label.transform.position);
        }

        public override QueueCommand GetSequence()
        {
            AddRandomPosition();
            AddRandomSwingRotation();
            Label.transform.localScale = Vector3.one * 0.5f;

            QueueCommand firstPhase = new QueueCommand();
            firstPhase.Add(new DelayCommand(UnityEngine.Random.Range(0f, 1.5f), true));
            firstPhase.Add(new CallbackCommand(PlaySFX));
            ParallelCommand scale1 = new ParallelCommand();
            scale1.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.1f, easeType: Tokyo.Math.EaseType.InOutExpo));
            // With Lifetime 1.5, the pop lasts 0.15 s and the fade-and-grow that follows lasts
            // 1.35 s.
            scale1.Add(new TransformScaleCommand(Label.transform, Vector3.one, Lifetime * 0.1f, easeType: Tokyo.Math.EaseType.InOutCubic));

            firstPhase.Add(scale1);

            ParallelCommand scale2 = new ParallelCommand();
            scale2.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.9f, easeType: Tokyo.Math.EaseType.OutExpo));
            scale2.Add(new TransformScaleCommand(Label.transform, Vector3.one * 1.5f, Lifetime * 0.9f, easeType: Tokyo.Math.EaseType.InOutCubic));

            firstPhase.Add(scale2);
            firstPhase.AddCompleteHandler(_ => OnComplete?.Invoke(_baseConstruction));
            return firstPhase;
        }
    }
}
