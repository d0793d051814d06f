/*
 * Sound-word animation that waits a random delay, then fades the label in while moving it to zero.
 * It plays the forester sound at the label, holds, and fades out. It then raises OnComplete with
 * its building, which SoundTextManager uses to release the item and replay. Durations are
 * fractions of Lifetime.
 */
using CALLENEX.Audio;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "ThawkSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/ThawkSoundTextAnimation", order = 1)]
    public class ThawkSoundTextAnimation : BaseSoundTextAnimation
    {
        protected override void PlaySFX()
        {
            ServiceLocator.Current.Get<AudioManager>().Play(SFXType.ST_Forester, Label.transform.position);
        }

        public override QueueCommand GetSequence()
        {
            AddRandomPosition();
            AddRandomSwingRotation();

            // The extra half-unit shift is applied after the random offset, and the move command
            // below carries the label from there to zero.
            Label.transform.localPosition += Vector3.right * 0.5f;
            QueueCommand queueCmd = new QueueCommand();
            // A random wait of 0 to 1.5 means words started together do not appear in step.
            queueCmd.Add(new DelayCommand(UnityEngine.Random.Range(0f, 1.5f)));

            ParallelCommand parallelCommand = new ParallelCommand();
            // With a Lifetime of 2, the fade-in takes 0.3 and the move 0.2 alongside it, then
            // comes a hold of 0.5 and a fade-out of 1.2.
            parallelCommand.Add(new UITextMeshProFadeCommand(Label, 1.0f, Lifetime * 0.15f, EaseType.EaseInCubic));
            parallelCommand.Add(new TransformMoveCommand(Label.transform, Vector3.zero, true, Lifetime * 0.1f, EaseType.EaseOutCubic));
            queueCmd.Add(parallelCommand);

            queueCmd.Add(new CallbackCommand(PlaySFX));

            queueCmd.Add(new DelayCommand(Lifetime * 0.25f, false));
            queueCmd.Add(new UITextMeshProFadeCommand(Label, 0.0f, Lifetime * 0.6f, EaseType.EaseInQuad));

            queueCmd.AddCompleteHandler((_) => OnComplete?.Invoke(_baseConstruction));
            return queueCmd;
        }
    }
}
