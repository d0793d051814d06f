/*
 * Plays the ST_Quarry sound with a grow-and-fade label. The label gets a random offset and tilt
 * and starts at 1.2 scale. After a random 0 to 1.5 second wait the sound plays. The label then
 * grows to scale 2 over Lifetime while its opacity rises over the first 7.5 percent and falls over
 * the remaining 92.5 percent. Completion passes the stored construction to OnComplete.
 */
using Tokyo;
using Tokyo.Command;
using UnityEngine;

namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "KnockSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/KnockSoundTextAnimation", order = 1)]
    public class KnockSoundTextAnimation : BaseSoundTextAnimation
    {
        protected override void PlaySFX()
        {
            CALLENEX.Audio.AudioManager audioManager = ServiceLocator.Current.Get<CALLENEX.Audio.AudioManager>();
            audioManager.Play(CALLENEX.Audio.SFXType.ST_Quarry , Label.transform.position);
        }

        public override QueueCommand GetSequence()
        {
            AddRandomPosition();
            AddRandomSwingRotation();
            Label.transform.localScale = Vector3.one * 1.2f;

            QueueCommand firstPhase = new QueueCommand();
            firstPhase.Add(new DelayCommand(UnityEngine.Random.Range(0f, 1.5f), true));
            firstPhase.Add(new CallbackCommand(PlaySFX));
            ParallelCommand scale1 = new ParallelCommand();
            scale1.Add(new TransformScaleCommand(Label.transform, Vector3.one * 2, Lifetime, easeType: Tokyo.Math.EaseType.InOutCubic));
            QueueCommand opacity = new QueueCommand();
            // With Lifetime 1.5: 0.1125 s to full opacity, then 1.3875 s to zero, matching the 1.5
            // s scale tween.
            opacity.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.075f, easeType: Tokyo.Math.EaseType.InOutExpo));
            opacity.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.925f, easeType: Tokyo.Math.EaseType.OutExpo));
            scale1.Add(opacity);

            firstPhase.Add(scale1);
            firstPhase.AddCompleteHandler(_ => OnComplete?.Invoke(_baseConstruction));
            return firstPhase;
        }
    }
}
