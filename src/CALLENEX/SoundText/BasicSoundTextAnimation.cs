/*
 * Plays the ST_Quarry sound and fades a label in and out. Its sequence waits a random 0 to 1
 * second, plays the sound, then fades in linearly over half of Lifetime and out over the other
 * half. Position, tilt and scale stay as Init set them, and OnComplete fires with the stored
 * construction.
 */
using Tokyo;
using Tokyo.Command;
using UnityEngine;
namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "BasicSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/BasicSoundTextAnimation", order = 0)]
    public class BasicSoundTextAnimation : BaseSoundTextAnimation
    {
        protected override void PlaySFX()
        {
            CALLENEX.Audio.AudioManager audioManager = ServiceLocator.Current.Get<CALLENEX.Audio.AudioManager>();
            audioManager.Play(CALLENEX.Audio.SFXType.ST_Quarry, Label.transform.position);
        }

        public override QueueCommand GetSequence()
        {
            QueueCommand firstPhase = new QueueCommand();
            firstPhase.Add(new DelayCommand(UnityEngine.Random.Range(0f, 1f), true));
            firstPhase.Add(new CallbackCommand(PlaySFX));
            // With Lifetime 1.5, each fade lasts 0.75 s, so the text is fully visible only at the
            // midpoint.
            firstPhase.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.5f, easeType: Tokyo.Math.EaseType.linear));
            firstPhase.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.5f, easeType: Tokyo.Math.EaseType.linear));

            firstPhase.AddCompleteHandler(_ => OnComplete?.Invoke(_baseConstruction));
            return firstPhase;
        }
    }
}
