/*
 * Keeps a list of buildings whose sound-word loop is running, driven by production status changes
 * from the graph data. A building joins the list, and its first word plays, when it is in the
 * current location with its generator in Work and the status is Normal. It leaves on any other
 * status, or when a change arrives while it is in another location. Each word uses a pooled item
 * and its own copy of the animation. When the word completes, the item goes back to the pool and
 * the next word plays if the building is still listed.
 */
using CALLENEX.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;
using UnityEngine.Pool;

namespace CALLENEX.SoundText
{
    /// <summary>
    /// Shows repeating sound words for buildings in the current location that are working. The
    /// list holds each building at most once while its loop runs.
    /// </summary>
    public class SoundTextManager : MonoBehaviour, IMPTService
    {
        [SerializeField] private SoundTextItem _soundTextProto = default;

        /// <summary>
        /// Removing a building does not stop the word it is showing. The loop simply ends when that
        /// word completes.
        /// </summary>
        private readonly List<BaseConstruction> _activeSoundTexts = new List<BaseConstruction>();

        private IObjectPool<SoundTextItem> _pool = default;

        public void Init()
        {
            // Created items are parented under this manager. Init has to run before any status
            // event and before Dispose, both of which use the pool.
            _pool = new ObjectPool<SoundTextItem>(
            CreatePooledItem,
            OnTakeFromPool,
            OnReturnedToPool);

            DataManager.GraphData.OnConstructionProductionStatusChangeForSoundTexts += OnConstructionProductionStatusChangeForSoundTexts;
        }

        private void OnDestroy()
        {
            Dispose();
        }

        public void Dispose()
        {
            DataManager.GraphData.OnConstructionProductionStatusChangeForSoundTexts -= OnConstructionProductionStatusChangeForSoundTexts;

            _activeSoundTexts.Clear();
            _pool.Clear();
        }

        private void OnConstructionProductionStatusChangeForSoundTexts(BaseConstruction construction, ProductionStatusType status)
        {
            // A building in another location is only dropped from the list, and no word starts for
            // it.
            if (construction.Location != DataManager.GraphData.CurrentLocation)
            {
                if (_activeSoundTexts.Contains(construction))
                {
                    _activeSoundTexts.Remove(construction);
                }
                return;
            }

            bool isPlaying = _activeSoundTexts.Contains(construction);
            // A repeat Normal event for a building that is already listed does nothing, so it
            // never gets a second parallel loop. A Normal event while the generator is not in Work
            // leaves a listed building looping.
            if (construction.BaseNode.Generator.State == NodeGeneratorStateType.Work && status == ProductionStatusType.Normal && !isPlaying)
            {
                _activeSoundTexts.Add(construction);
                Play(construction);
            }
            else if (isPlaying && status != ProductionStatusType.Normal)
            {
                _activeSoundTexts.Remove(construction);
            }
        }

        private void Play(BaseConstruction construction)
        {
            SoundTextItem item = PlayInternal(construction);
            // With no animation in the config nothing plays, but the building stays listed, so
            // later Normal events start nothing for it.
            if (item == null) return;

            BaseResourceZonesConstruction resourceConstruction = construction as BaseResourceZonesConstruction;
            // A resource-zone building with a current tile shows its word at that tile. Every
            // other building gets a random point around its node.
            Vector3 pos = resourceConstruction != null && resourceConstruction.CurrentResourceTile != null ? resourceConstruction.WorldTargetTilePos : GetSpawnPosition(construction);
            item.transform.position = pos;
        }

        private SoundTextItem CreatePooledItem()
        {
            return Instantiate(_soundTextProto, transform);
        }

        private void OnTakeFromPool(SoundTextItem item)
        {
            item.gameObject.SetActive(true);
        }

        private void OnReturnedToPool(SoundTextItem item)
        {
            item.DisposeItem();
            item.gameObject.SetActive(false);
        }

        private SoundTextItem PlayInternal(BaseConstruction baseConstruction)
        {
            BaseSoundTextAnimation baseSoundTextAnimation = baseConstruction.Config.SoundTextAnimation;
            if (baseSoundTextAnimation == null)
                return null;

            // Each play runs on its own copy of the shared animation asset, so its label, building
            // and OnComplete belong to this item alone and the copy is dropped when it completes.
            baseSoundTextAnimation = Instantiate(baseSoundTextAnimation);
            SoundTextItem item = _pool.Get();
            item.Init(baseSoundTextAnimation, baseConstruction);

            // The handler captures this item and this copy, so each completion releases the right
            // item and destroys only its own animation.
            baseSoundTextAnimation.OnComplete += (BaseConstruction _) =>
            {
                Destroy(baseSoundTextAnimation);
                FinalizeConstructionSequence(item);
            };

            return item;
        }

        private Vector2 GetSpawnPosition(BaseConstruction baseConstruction)
        {
            Vector2 basePos = Vector2.zero;
            // For an int, Range excludes its maximum, so side is 0 to 3. For the rect x 0–4, y
            // 0–2, the top side picks x in [-1, 5] and y in [2.5, 3.5].
            int side = UnityEngine.Random.Range(0, 4);
            Rect r = baseConstruction.BaseNode.NodeRect;

            switch (side)
            {
                case 0: //TOP
                    basePos.x = UnityEngine.Random.Range(r.xMin - 1, r.xMax + 1f);
                    basePos.y = UnityEngine.Random.Range(r.yMax, r.yMax + 1f);
                    basePos.y += 0.5f;
                    break;
                case 1: //RIGHT
                    basePos.x = UnityEngine.Random.Range(r.xMax, r.xMax + 1f);
                    basePos.y = UnityEngine.Random.Range(r.yMin - 1, r.yMax + 1f);
                    basePos.x += 0.5f;
                    break;

                case 2: //DOWN
                    basePos.x = UnityEngine.Random.Range(r.xMin - 1f, r.xMax + 1f);
                    // The limits are reversed here, and Unity's float Range swaps them, so y falls
                    // in the one-unit band below the rect before the extra half-unit shift.
                    basePos.y = UnityEngine.Random.Range(r.yMin, r.yMin - 1f);
                    basePos.y -= 0.5f;
                    break;

                case 3: //LEFT
                    basePos.x = UnityEngine.Random.Range(r.xMin, r.xMin - 1f);
                    basePos.y = UnityEngine.Random.Range(r.yMin - 1, r.yMax + 1);
                    basePos.x -= 0.5f;
                    break;
            }
            return basePos;
        }

        private void FinalizeConstructionSequence(SoundTextItem soundTextItem)
        {
            // The item is released before the check, so the next Play can take this same item
            // again.
            _pool.Release(soundTextItem);

            bool isPlaying = _activeSoundTexts.Contains(soundTextItem.Construction);
            if (isPlaying)
                Play(soundTextItem.Construction);
        }
    }
}
