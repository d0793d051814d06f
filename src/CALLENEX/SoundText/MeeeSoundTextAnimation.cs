/*
 * Plays the ST_SheepFarm sound with a random offset and tilt on the label. It derives from
 * BasicSoundTextAnimation but replaces both of its overrides. The linear fade in and out over two
 * halves of Lifetime is the same. The wait before the sound is longer and is never under one
 * second.
 */
using Tokyo;
using Tokyo.Command;
using UnityEngine;

namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "MeeeSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/MeeeSoundTextAnimation", order = 1)]
    public class MeeeSoundTextAnimation : BasicSoundTextAnimation
    {
        protected override void PlaySFX()
        {
            CALLENEX.Audio.AudioManager audioManager = ServiceLocator.Current.Get<CALLENEX.Audio.AudioManager>();
            audioManager.Play(CALLENEX.Audio.SFXType.ST_SheepFarm, Label.transform.position);
        }

        public override QueueCommand GetSequence()
        {
            AddRandomPosition();
            AddRandomSwingRotation();

            QueueCommand firstPhase = new QueueCommand();
            // The delay ranges from 1 to 3 seconds, so the fade starts between 1 and 3 seconds
            // after the queue begins.
            firstPhase.Add(new DelayCommand(UnityEngine.Random.Range(1f, 3f), true));
            firstPhase.Add(new CallbackCommand(PlaySFX));
            firstPhase.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.5f, easeType: Tokyo.Math.EaseType.linear));
            firstPhase.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.5f, easeType: Tokyo.Math.EaseType.linear));

            firstPhase.AddCompleteHandler(_ => OnComplete?.Invoke(_baseConstruction));
            return firstPhase;
        }
    }
}
