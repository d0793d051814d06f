/*
 * Holds the shared state and helpers for sound-text animations, which are data assets. Init must
 * run first: it stores the construction and label, then resets the label to hidden, centred, unit
 * scale and untilted. Subclasses then build their command queue in GetSequence, which here returns
 * null.
 */
using Tokyo.Command;
using TMPro;
using UnityEngine;
using System;
namespace CALLENEX.SoundText
{
    public class BaseSoundTextAnimation : BaseDataSO
    {
        [field: SerializeField] public float Lifetime { get; protected set; } = 1.5f;
        public TextMeshPro Label { get; private set; }

        public Action<BaseConstruction> OnComplete;
        protected BaseConstruction _baseConstruction;

        /// <summary>
        /// The ID is rebuilt from the asset name in lower case, so renaming the asset changes both
        /// the ID and the term LocTerm returns.
        /// </summary>
        public override void OnValidate()
        {
            ID = "soundtextanimation." + name.ToLower();
        }

        public override string LocTerm()
        {
            return "SoundTextAnimation/" + ID;
        }
        public virtual void Init(BaseConstruction baseConstruction, TextMeshPro label)
        {
            _baseConstruction = baseConstruction;
            Label = label;
            Label.alpha = 0f;
            Label.transform.localPosition = Vector3.zero;
            Label.transform.localScale = Vector3.one;
            // Only the parent is reset here because AddRandomSwingRotation tilts the parent, not
            // the label itself.
            Label.transform.parent.localRotation = Quaternion.identity;
        }
        public virtual QueueCommand GetSequence()
        {
            return null;
        }
        protected virtual void PlaySFX()
        { }

        protected void AddRandomPosition()
        {
            // Adds an x/y offset within a circle of radius 0.1; it adds to the current position,
            // so it relies on Init having zeroed it.
            Label.transform.localPosition += (Vector3)(UnityEngine.Random.insideUnitCircle * 0.1f);
        }

        protected void AddRandomSwingRotation()
        {
            // These angles are all zero, so the result is a pure z tilt between -10 and 10
            // degrees.
            Vector3 identityAngles = Quaternion.identity.eulerAngles;
            Label.transform.parent.localRotation = Quaternion.Euler(new Vector3(identityAngles.x, identityAngles.y, identityAngles.z + UnityEngine.Random.Range(-10f, 10f)));
        }
    }
}
