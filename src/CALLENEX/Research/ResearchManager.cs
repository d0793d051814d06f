/*
 * Runs one research at a time. A start checks that the research is not done, that none is running
 * and that the master location holds its cost, then deducts the cost and drives progress with a
 * TokyoLerp over the config's Time. Progress updates and the lerp's end raise events; on
 * completion it records the ID, sends a Research quest event and checks research achievements.
 * Cancelling stops the lerp and refunds the cost, and saves keep completed IDs plus the running
 * research with its progress.
 */
using System;
using System.Collections.Generic;
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.Services;
using Tokyo;

namespace CALLENEX.Research
{
    public class ResearchManager : IMPTService
    {
        public Action<ResearchConfigSO> OnResearchStart;
        public Action<ResearchConfigSO, float> OnResearchProgressChange;
        public Action<ResearchConfigSO> OnResearchComplete;

        /// <summary>
        /// Non-null only while a research runs; HasActiveResearch and the one-at-a-time rule rest
        /// on it.
        /// </summary>
        private ResearchConfigSO _activeResearchConfig;
        private TokyoLerp _activeResearchLerp;

        /// <summary>
        /// Completed research IDs; they feed IsResearchComplete and the category counts for
        /// achievements.
        /// </summary>
        private List<string> _completedResearch = new();

        private readonly QuestManager _questManager;
        private readonly AchievementsManager _achievementsManager;
    
        public bool HasActiveResearch => _activeResearchConfig != null;

        public ResearchManager(QuestManager questManager, AchievementsManager achievementsManager)
        {
            _questManager = questManager;
            _achievementsManager = achievementsManager;
        }

        public void Dispose()
        {
            _activeResearchLerp?.Stop();
            _activeResearchConfig = null;
            _completedResearch.Clear();
        }

        public bool IsResearchComplete(ResearchConfigSO researchConfig)
        {
            return _completedResearch.Contains(researchConfig.ID);
        }

        public bool IsResearchAvailable(ResearchConfigSO researchConfig)
        {
            return DataManager.GetAvailableResearches().Contains(researchConfig);
        }

        public void ResearchStart(ResearchConfigSO researchConfig)
        {
            if (_completedResearch.Contains(researchConfig.ID))
                return;
        
            if (_activeResearchConfig != null)
                return;

            if (!DataManager.GraphData.IsGlobalStuffEnough(DataManager.Locations.Master, researchConfig.Cost))
                return;

            _activeResearchConfig = researchConfig;
        
            // The cost is taken only after every check passes, so a refused start changes no
            // resources.
            DataManager.GraphData.DescStuff(DataManager.Locations.Master, researchConfig.Cost);
            SetupResearchLerp(researchConfig);

            OnResearchStart?.Invoke(researchConfig);
        }

        private void SetupResearchLerp(ResearchConfigSO researchConfig)
        {
            _activeResearchLerp = new TokyoLerp(researchConfig.Time);
            // The handlers read _activeResearchConfig when they fire, so it must be set before the
            // lerp runs.
            _activeResearchLerp.OnLerpUpdate += lerp => ResearchProgress(lerp.Progress);
            _activeResearchLerp.OnLerpEnd += _ => ResearchComplete();
        }

        public void CancelResearch(ResearchConfigSO researchConfig)
        {
            if (_activeResearchConfig == null)
                return;
        
            _activeResearchLerp?.Stop();
        
            DataManager.GraphData.IncStuff(DataManager.Locations.Master, researchConfig.Cost);

            _activeResearchConfig = null;
            _activeResearchLerp = null;
        }
    
        private void ResearchProgress(float progress)
        {
            OnResearchProgressChange?.Invoke(_activeResearchConfig, progress);
        }
    
        /// <summary>
        /// These steps run before _activeResearchConfig is cleared, because the quest event and
        /// HandleAchievements both read it; the quest event carries the master location.
        /// </summary>
        private void ResearchComplete()
        {
            _completedResearch.Add(_activeResearchConfig.ID);
        
            OnResearchComplete?.Invoke(_activeResearchConfig);
        
            _questManager.SendEvent(QuestEventType.Research, _activeResearchConfig, DataManager.DataStorage.MasterLocation);
        
            HandleAchievements();
        
            _activeResearchConfig = null;
            _activeResearchLerp = null;
        }

        /// <summary>
        /// Counts are per category and already include the new ID. The half threshold uses integer
        /// division: with 7 researches in a category, 7 / 2 = 3, so the third completed one
        /// qualifies.
        /// </summary>
        private void HandleAchievements()
        {
            var category = _activeResearchConfig.Category;
            var researchesInCategory = DataManager.GetResearchesByCategoryCount(category);
            var completedInCategory = DataManager.GetResearchesByCategoryCount(category, _completedResearch);
        
            if (researchesInCategory == completedInCategory)
            {
                if (category == DataManager.ResearchCategory.ResearchCategoryConstructions)
                {
                    _achievementsManager.UnlockAchievements(DataManager.ResearchAchievements.AchievementResearchConstructionAll);
                }
            
                if (category == DataManager.ResearchCategory.ResearchCategoryUpgrades)
                {
                    _achievementsManager.UnlockAchievements(DataManager.ResearchAchievements.AchievementResearchUpgradesAll);
                }
            }

            if (researchesInCategory / 2 <= completedInCategory)
            {
                if (category == DataManager.ResearchCategory.ResearchCategoryConstructions)
                {
                    _achievementsManager.UnlockAchievements(DataManager.ResearchAchievements.AchievementResearchConstruction50);
                }
            
                if (category == DataManager.ResearchCategory.ResearchCategoryUpgrades)
                {
                    _achievementsManager.UnlockAchievements(DataManager.ResearchAchievements.AchievementResearchUpgrades50);
                }
            }
        
            // The count is 1 only right after the first research is added.
            if (_completedResearch.Count == 1)
            {
                _achievementsManager.UnlockAchievements(DataManager.ResearchAchievements.AchievementResearchFirst);
            }

            // Compares with every research in the data storage, across all categories.
            if (_completedResearch.Count == DataManager.DataStorage.Researches.Count)
            {
                _achievementsManager.UnlockAchievements(DataManager.ResearchAchievements.AchievementResearchAll);
            }
        }

        public ResearchesSchema ToSaveSchema()
        {
            ResearchesSchema researchesSchema = new ResearchesSchema();
            researchesSchema.CompleteResearches = _completedResearch;

            if (_activeResearchConfig != null)
            {
                // Progress comes from the running lerp, which is set whenever a research is
                // active.
                researchesSchema.ActiveResearch = new ResearchesSchema.ActiveResearchSchema(_activeResearchConfig.ID, _activeResearchLerp.Progress);
            }
                
            return researchesSchema;
        }

        /// <summary>
        /// Replaces the completed list with the saved one. A saved active research is looked up by
        /// ID, given a new lerp and moved to its saved progress, so it resumes without charging its
        /// cost again.
        /// </summary>
        public void ApplySave(ResearchesSchema schema)
        {
            _completedResearch = schema.CompleteResearches;

            if (schema.ActiveResearch == null)
                return;

            _activeResearchConfig = DataManager.GetConfig<ResearchConfigSO>(schema.ActiveResearch.ID);
            SetupResearchLerp(_activeResearchConfig);
            _activeResearchLerp.SetProgress(schema.ActiveResearch.Progress);
            
        }
    }
}
