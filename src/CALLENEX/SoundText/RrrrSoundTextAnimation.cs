/*
 * Plays the ST_Sawmill sound and makes the label wobble. The label gets a random offset and tilt,
 * then is shifted 0.5 to the left. After a random 0 to 1.5 second wait, seven parallel steps each
 * pair a move with a fade. Each step runs only after the one before it has finished. The moves
 * alternate between targets 0.5 right and 0.5 left while opacity swings between 0.25 and 1. The
 * last step moves toward Vector3.zero and fades to 0. The step durations are fractions of Lifetime
 * that sum to one, so the wobble itself lasts Lifetime after the delay.
 */
using Tokyo;
using Tokyo.Command;
using UnityEngine;

namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "RrrrSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/RrrrSoundTextAnimation", order = 1)]
    public class RrrrSoundTextAnimation : BasicSoundTextAnimation
    {
        protected override void PlaySFX()
        {
            CALLENEX.Audio.AudioManager audioManager = ServiceLocator.Current.Get<CALLENEX.Audio.AudioManager>();
            audioManager.Play(CALLENEX.Audio.SFXType.ST_Sawmill, Label.transform.position);
        }

        public override QueueCommand GetSequence()
        {
            AddRandomPosition();
            AddRandomSwingRotation();
            // Added on top of the random offset, so this shift keeps the random x/y jitter.
            Label.transform.localPosition += Vector3.left * 0.5f;

            QueueCommand wobbleAnimation = new QueueCommand();
            // The sound plays once, after the random delay and before the first wobble step.
            wobbleAnimation.Add(new DelayCommand(UnityEngine.Random.Range(0f, 1.5f), true));
            wobbleAnimation.Add(new CallbackCommand(PlaySFX));

            // Wooble animation
            ParallelCommand wobbleAnimation1 = new ParallelCommand();
            // Step one, 15 percent of Lifetime: move toward +0.5 on x and dim to 0.25 with InCirc
            // easing. Fractions 0.15, 0.1, 0.2, 0.1, 0.2, 0.1, 0.15 sum to 1.0, so with Lifetime
            // 1.5 the wobble lasts 1.5 s.
            wobbleAnimation1.Add(new TransformMoveCommand(Label.transform, Vector3.right * 0.5f, true, Lifetime * 0.15f, easeType: Tokyo.Math.EaseType.InCirc));
            wobbleAnimation1.Add(new UITextMeshProFadeCommand(Label, 0.25f, Lifetime * 0.15f, easeType: Tokyo.Math.EaseType.InCirc));
            wobbleAnimation.Add(wobbleAnimation1);

            ParallelCommand wobbleAnimation2 = new ParallelCommand();
            // The return steps pass no easeType, so they use the commands' default easing instead
            // of InCirc.
            wobbleAnimation2.Add(new TransformMoveCommand(Label.transform, Vector3.right * -0.5f, true, Lifetime * 0.1f));
            wobbleAnimation2.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.1f));
            wobbleAnimation.Add(wobbleAnimation2);

            ParallelCommand wobbleAnimation3 = new ParallelCommand();
            wobbleAnimation3.Add(new TransformMoveCommand(Label.transform, Vector3.right * 0.5f, true, Lifetime * 0.2f, easeType: Tokyo.Math.EaseType.InCirc));
            wobbleAnimation3.Add(new UITextMeshProFadeCommand(Label, 0.25f, Lifetime * 0.2f, easeType: Tokyo.Math.EaseType.InCirc));
            wobbleAnimation.Add(wobbleAnimation3);

            ParallelCommand wobbleAnimation4 = new ParallelCommand();
            wobbleAnimation4.Add(new TransformMoveCommand(Label.transform, Vector3.right * -0.5f, true, Lifetime * 0.1f));
            wobbleAnimation4.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.1f));
            wobbleAnimation.Add(wobbleAnimation4);

            ParallelCommand wobbleAnimation5 = new ParallelCommand();
            wobbleAnimation5.Add(new TransformMoveCommand(Label.transform, Vector3.right * 0.5f, true, Lifetime * 0.2f, easeType: Tokyo.Math.EaseType.InCirc));
            wobbleAnimation5.Add(new UITextMeshProFadeCommand(Label, 0.25f, Lifetime * 0.2f, easeType: Tokyo.Math.EaseType.InCirc));
            wobbleAnimation.Add(wobbleAnimation5);

            ParallelCommand wobbleAnimation6 = new ParallelCommand();
            wobbleAnimation6.Add(new TransformMoveCommand(Label.transform, Vector3.right * -0.5f, true, Lifetime * 0.1f));
            wobbleAnimation6.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.1f));
            wobbleAnimation.Add(wobbleAnimation6);

            ParallelCommand wobbleAnimation7 = new ParallelCommand();
            // The last step ends at opacity 0, so the label is hidden when the completion handler
            // runs.
            wobbleAnimation7.Add(new TransformMoveCommand(Label.transform, Vector3.zero, true, Lifetime * 0.15f, easeType: Tokyo.Math.EaseType.InCirc));
            wobbleAnimation7.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.15f, easeType: Tokyo.Math.EaseType.InCirc));
            wobbleAnimation.Add(wobbleAnimation7);
            // OnComplete fires only after all seven steps have run.
            wobbleAnimation.AddCompleteHandler(_ => OnComplete?.Invoke(_baseConstruction));
            return wobbleAnimation;
        }
    }
}
