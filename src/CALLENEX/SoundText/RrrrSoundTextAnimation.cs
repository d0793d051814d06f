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
            // Starts half a unit left of the random spot. The shakes step ±0.5 and end back at
            // zero.
            Label.transform.localPosition += Vector3.left * 0.5f;

            // The step fractions 0.15+0.1+0.2+0.1+0.2+0.1+0.15 add up to 1, so the shake lasts
            // exactly Lifetime after the delay.
            QueueCommand wobleAnimation = new QueueCommand();
            wobleAnimation.Add(new DelayCommand(UnityEngine.Random.Range(0f, 1.5f), true));
            wobleAnimation.Add(new CallbackCommand(PlaySFX));

            // Wooble animation
            ParallelCommand wobleAnimation1 = new ParallelCommand();
            // Each outward step dims the word to 0.25 and each return brings it back to 1, so it
            // flickers in step with the shake.
            wobleAnimation1.Add(new TransformMoveCommand(Label.transform, Vector3.right * 0.5f, true, Lifetime * 0.15f, easeType: Tokyo.Math.EaseType.InCirc));
            wobleAnimation1.Add(new UITextMeshProFadeCommand(Label, 0.25f, Lifetime * 0.15f, easeType: Tokyo.Math.EaseType.InCirc));
            wobleAnimation.Add(wobleAnimation1);

            ParallelCommand wobleAnimation2 = new ParallelCommand();
            // The return steps use the default ease, unlike the InCirc ease on the outward steps.
            wobleAnimation2.Add(new TransformMoveCommand(Label.transform, Vector3.right * -0.5f, true, Lifetime * 0.1f));
            wobleAnimation2.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.1f));
            wobleAnimation.Add(wobleAnimation2);

            ParallelCommand wobleAnimation3 = new ParallelCommand();
            wobleAnimation3.Add(new TransformMoveCommand(Label.transform, Vector3.right * 0.5f, true, Lifetime * 0.2f, easeType: Tokyo.Math.EaseType.InCirc));
            wobleAnimation3.Add(new UITextMeshProFadeCommand(Label, 0.25f, Lifetime * 0.2f, easeType: Tokyo.Math.EaseType.InCirc));
            wobleAnimation.Add(wobleAnimation3);

            ParallelCommand wobleAnimation4 = new ParallelCommand();
            wobleAnimation4.Add(new TransformMoveCommand(Label.transform, Vector3.right * -0.5f, true, Lifetime * 0.1f));
            wobleAnimation4.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.1f));
            wobleAnimation.Add(wobleAnimation4);

            ParallelCommand wobleAnimation5 = new ParallelCommand();
            wobleAnimation5.Add(new TransformMoveCommand(Label.transform, Vector3.right * 0.5f, true, Lifetime * 0.2f, easeType: Tokyo.Math.EaseType.InCirc));
            wobleAnimation5.Add(new UITextMeshProFadeCommand(Label, 0.25f, Lifetime * 0.2f, easeType: Tokyo.Math.EaseType.InCirc));
            wobleAnimation.Add(wobleAnimation5);

            ParallelCommand wobleAnimation6 = new ParallelCommand();
            wobleAnimation6.Add(new TransformMoveCommand(Label.transform, Vector3.right * -0.5f, true, Lifetime * 0.1f));
            wobleAnimation6.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.1f));
            wobleAnimation.Add(wobleAnimation6);

            ParallelCommand wobleAnimation7 = new ParallelCommand();
            // The last step moves to the origin, not back to the start offset, while fading to 0.
            wobleAnimation7.Add(new TransformMoveCommand(Label.transform, Vector3.zero, true, Lifetime * 0.15f, easeType: Tokyo.Math.EaseType.InCirc));
            wobleAnimation7.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.15f, easeType: Tokyo.Math.EaseType.InCirc));
            wobleAnimation.Add(wobleAnimation7);
            wobleAnimation.AddCompleteHandler(_ => OnComplete?.Invoke(_baseConstruction));
            return wobleAnimation;
        }
    }
}
