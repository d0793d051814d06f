/*
 * Objective marker that starts hidden, appears when one quest starts and fades out when another
 * quest completes. Awake hides the object and subscribes to the two quest events, and OnDestroy
 * stops any running fade and unsubscribes. Each quest handler replaces the current lerp with a new
 * one of ANIMATION_LENGTH that drives SetRenderersAlpha: upward on start, downward on completion,
 * then deactivating the object when the fade-out ends. Subclasses supply the geometry through
 * Setup, the visual fade through SetRenderersAlpha, and the list of modified objects through
 * GetChangedObjects.
 */
using CALLENEX.Quests;
using Tokyo;
using Tokyo.Math;
using UnityEngine;

namespace CALLENEX.Graph
{
    public class BaseObjectiveEntity : BaseGraphEntity
    {
        [Header("BaseObjectiveEntity")]
        [SerializeField] protected QuestDataSO _initialQuest;
        [SerializeField] protected QuestDataSO _finalQuest;

        private const float ANIMATION_LENGTH = 0.35f;
        private TokyoLerp _animationLerp;

        protected override void Awake()
        {
            // Hidden before the base Awake runs, and only OnQuestStarted shows it again. The
            // subscriptions are made here and not in OnEnable, so they stay in place while the
            // object is inactive.
            gameObject.SetActive(false);
            if (_initialQuest != null)
            {
                _initialQuest.OnQuestStarted += OnQuestStarted;
            }
            if (_finalQuest != null)
            {
                _finalQuest.OnQuestComplete += OnQuestComplete;
            }

            base.Awake();
        }

        protected override void OnDestroy()
        {
            // Stopped before unsubscribing, so a fade still in progress does not keep writing
            // alpha once the object is gone.
            _animationLerp?.Stop();

            if (_initialQuest != null)
            {
                _initialQuest.OnQuestStarted -= OnQuestStarted;
            }
            if (_finalQuest != null)
            {
                _finalQuest.OnQuestComplete -= OnQuestComplete;
            }

            base.OnDestroy();
        }

        public virtual void Setup() { }

        /// <summary>
        /// The base entity reports nothing. Subclasses return the components that their Setup moves
        /// or rebuilds.
        /// </summary>
        public virtual Object[] GetChangedObjects()
        {
            return new Object[0];
        }

        protected virtual void OnQuestStarted(QuestDataSO quest)
        {
            // Any fade still running is stopped before it is replaced, so two lerps never write
            // alpha at the same time.
            _animationLerp?.Stop();
            _animationLerp = new TokyoLerp(ANIMATION_LENGTH, EaseType.None);
            _animationLerp.OnLerpUpdate += (TokyoLerp lrp) =>
            {
                SetRenderersAlpha(lrp.Progress);
            };
            gameObject.SetActive(true);
        }

        protected virtual void OnQuestComplete(QuestDataSO quest)
        {
            _animationLerp?.Stop();
            _animationLerp = new TokyoLerp(ANIMATION_LENGTH, EaseType.None);
            _animationLerp.OnLerpUpdate += (TokyoLerp lrp) =>
            {
                // Alpha is the inverse of progress, so the markers fade out from full.
                SetRenderersAlpha(1 - lrp.Progress);
            };
            // The object is deactivated only when the fade ends, so it stays visible while fading.
            _animationLerp.OnLerpEnd += (TokyoLerp _) =>
            {
                gameObject.SetActive(false);
            };
        }

        protected virtual void SetRenderersAlpha(float alpha)
        {
        }
    }
}
