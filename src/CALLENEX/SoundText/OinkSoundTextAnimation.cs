/*
 * Plays the ST_PigFarm sound and grows and fades the label. The label gets a random offset and
 * tilt and starts at 1.2 scale. After a random 0 to 1.5 second wait the sound plays. The label
 * grows to scale 2 over Lifetime while a nested queue fades it in over 7.5 percent of that time
 * and out over 92.5 percent. Completion passes the stored construction to OnComplete.
 */
using Tokyo;
using Tokyo.Command;
using UnityEngine;

namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "OinkSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/OinkSoundTextAnimation", order = 1)]
    public class OinkSoundTextAnimation : BaseSoundTextAnimation
    {
        protected override void PlaySFX()
        {
            CALLENEX.Audio.AudioManager audioManager = ServiceLocator.Current.Get<CALLENEX.Audio.AudioManager>();
            audioManager.Play(CALLENEX.Audio.SFXType.ST_PigFarm, Label.transform.position);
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
            // This tween and the opacity queue run in parallel and both take Lifetime, so the
            // parallel step ends when both have finished.
            scale1.Add(new TransformScaleCommand(Label.transform, Vector3.one * 2, Lifetime, easeType: Tokyo.Math.EaseType.InOutCubic));
            QueueCommand opacity = new QueueCommand();
            opacity.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.075f, easeType: Tokyo.Math.EaseType.InOutExpo));
            opacity.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.925f, easeType: Tokyo.Math.EaseType.OutExpo));
            scale1.Add(opacity);

            firstPhase.Add(scale1);
            firstPhase.AddCompleteHandler(_ => OnComplete?.Invoke(_baseConstruction));
            return firstPhase;
        }
    }
}
