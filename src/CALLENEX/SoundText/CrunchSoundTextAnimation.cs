/*
 * Plays the ST_Well sound and slides a label across while fading it in and out. The label starts
 * 0.2 to the left and waits a fixed 0.2 seconds before the sound. It then fades in while it moves
 * toward Vector3.zero over half of Lifetime. Over the other half it fades out while moving toward
 * 0.2 right. No random offset or tilt is applied, so each run looks the same.
 */
using Tokyo;
using Tokyo.Command;
using UnityEngine;
namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "CrunchSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/CrunchSoundTextAnimation", order = 1)]
    public class CrunchSoundTextAnimation : BaseSoundTextAnimation
    {
        protected override void PlaySFX()
        {
            CALLENEX.Audio.AudioManager audioManager = ServiceLocator.Current.Get<CALLENEX.Audio.AudioManager>();
            audioManager.Play(CALLENEX.Audio.SFXType.ST_Well, Label.transform.position);
        }

        public override QueueCommand GetSequence()
        {
            // This replaces the zero position from Init; the first move tween starts from this
            // point.
            Label.transform.localPosition = Vector3.left * 0.2f;

            QueueCommand sequence = new QueueCommand();
            // The delay is fixed here, while the other animations pick a random one.
            sequence.Add(new DelayCommand(0.2f, true));
            sequence.Add(new CallbackCommand(PlaySFX));
            ParallelCommand parallel1 = new ParallelCommand();
            parallel1.Add(new UITextMeshProFadeCommand(Label, 1f, 0.5f * Lifetime, easeType: Tokyo.Math.EaseType.linear));
            parallel1.Add(new TransformMoveCommand(Label.transform, Vector3.zero, true, 0.5f * Lifetime, easeType: Tokyo.Math.EaseType.linear));
            sequence.Add(parallel1);
            ParallelCommand parallel2 = new ParallelCommand();
            parallel2.Add(new UITextMeshProFadeCommand(Label, 0f, 0.5f * Lifetime, easeType: Tokyo.Math.EaseType.linear));
            parallel2.Add(new TransformMoveCommand(Label.transform, Vector3.right * 0.2f, true, 0.5f * Lifetime, easeType: Tokyo.Math.EaseType.linear));
            sequence.Add(parallel2);
            sequence.AddCompleteHandler(_ => OnComplete?.Invoke(_baseConstruction));
            return sequence;
        }
    }
}
