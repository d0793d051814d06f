/*
 * Keeps the running state of a level: each location's stock of each stuff type, slots reserved
 * against that stock, one storage limit per location, period statistics of stock changes, and the
 * registry of graph entities and nodes. Init must run before anything else, because every stock,
 * limit and reservation lookup indexes dictionaries that Init fills, keyed by location ID and
 * stuff type. IncStuff and DescStuff change stock and also feed UpdateGlobalStuffStat. At most
 * once per period, that method rolls all statistics into Delta values and raises
 * OnGlobalStatUpdated. CountEmptySpace combines limit, stock and reservations, and IncStuff uses
 * it to cap additions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "GraphData", menuName = "CALLENEX/Data/GraphData", order = 980)]
    public class GraphData : ScriptableObject
    {
        /// <summary>
        /// Used as the GlobalStuffStat key. With no Equals override, lookups rely on the default
        /// field-by-field struct comparison, so two keys built from the same location ID and stuff
        /// type match.
        /// </summary>
        public struct GlobalStuffStatKey
        {
            public readonly string Location;
            public readonly StuffType Stuff;

            public GlobalStuffStatKey(string location, StuffType stuff)
            {
                Location = location;
                Stuff = stuff;
            }
        }
        
        /// <summary>
        /// This is a class, so the rollover loop in UpdateGlobalStuffStat can change its fields in
        /// place without writing to the dictionary while enumerating it.
        /// </summary>
        public class GlobalStuffStatValue
        {
            /// <summary>
            /// Net signed change recorded in the current period so far.
            /// </summary>
            public int CurrValue;
            /// <summary>
            /// Net change of the last closed period.
            /// </summary>
            public int PrevValue;
            /// <summary>
            /// Difference between the last closed period and the one before it, not a stock change.
            /// Example: nets of +30 and then +50 give Delta 30 after the first rollover and 20
            /// after the second.
            /// </summary>
            public int Delta;
        }
        
        public Action<LocationData> OnCurrentMissionZoneChanged;
        public Action<BaseConstruction, ProductionStatusType> OnConstructionProductionStatusChangeForSoundTexts;

        /// <summary>
        /// The single limit of a location applies to each stuff type there separately, so at start
        /// each type can hold 75.
        /// </summary>
        private const int INIT_STORAGE_LIMIT = 75;
        /// <summary>
        /// Period length in seconds, compared against Time.time, which follows Time.timeScale.
        /// </summary>
        private const int GLOBAL_STAT_UPDATE_RATE = 360;

        public float BaseMaintenanceTime { get; private set; } = 180f;
        
        /// <summary>
        /// The setter raises OnCurrentMissionZoneChanged on every assignment, even when the value
        /// is unchanged.
        /// </summary>
        public LocationData CurrentLocation
        {
            get => _currentLocation;
            set
            {
                _currentLocation = value;
                OnCurrentMissionZoneChanged?.Invoke(value);
            }
        }
        
        /// <summary>
        /// The outer key is the location ID. Assignments through the inner indexer, such as the +=
        /// in IncStuff, go through ReactiveDictionary and so reach its UniRx subscribers.
        /// </summary>
        public ReactiveDictionary<string, ReactiveDictionary<StuffType, int>> GlobalStuffStorage { get; } = new ReactiveDictionary<string, ReactiveDictionary<StuffType, int>>();
        /// <summary>
        /// Has the same keys as GlobalStuffStorage and counts reserved slots per location and stuff
        /// type.
        /// </summary>
        public Dictionary<string, Dictionary<StuffType, int>> GlobalStuffStorageReserved { get; } = new Dictionary<string, Dictionary<StuffType, int>>();
        public Dictionary<string, int> GlobalStuffStorageLimit { get; } = new Dictionary<string, int>();
        public Dictionary<GlobalStuffStatKey, GlobalStuffStatValue> GlobalStuffStat = new Dictionary<GlobalStuffStatKey, GlobalStuffStatValue>();
        /// <summary>
        /// NonSerialized keeps these runtime lists out of the asset data.
        /// </summary>
        [NonSerialized] public readonly List<BaseGraphEntity> GraphEntities = new List<BaseGraphEntity>();
        [NonSerialized] public readonly List<BaseNode> GraphNodes = new List<BaseNode>();
        [NonSerialized] public readonly List<TierData> UnlockedTiers = new List<TierData>();
        [NonSerialized] private LocationData _currentLocation;
        
        [SerializeField] private DataStorage _dataStorage;
        
        private float _lastStatUpdateTime;
        public Action OnGlobalStatUpdated;

        /// <summary>
        /// Order matters. GenerateGlobalStuffStat creates one stat per storage entry, so
        /// GenerateStuffDict must run before it. Clear runs first because this asset keeps its
        /// state between calls, and the Add calls would throw on keys left over from an earlier
        /// Init.
        /// </summary>
        public void Init(LevelSaveSchema schema)
        {
            Clear();
            GenerateGlobalStuffStorageLimit();
            GenerateStuffDict();
            GenerateGlobalStuffStat();
            
            // Assigned through the field rather than CurrentLocation, so no change event fires
            // while loading.
            _currentLocation = DataManager.GetConfig<LocationData>(schema.Missions.LastActiveMission);
        }

        /// <summary>
        /// GlobalStuffStorageLimit is not cleared here, because GenerateGlobalStuffStorageLimit
        /// clears it itself.
        /// </summary>
        private void Clear()
        {
            GlobalStuffStorage.Clear();
            GlobalStuffStorageReserved.Clear();
            GlobalStuffStat.Clear();
            
            GraphEntities.Clear();
            GraphNodes.Clear();
            UnlockedTiers.Clear();
        }

        /// <summary>
        /// Each location gets an entry at 0 for every listed stuff type except null entries and
        /// DataManager.StuffTypes.Any. Using that type later as a storage key therefore throws
        /// KeyNotFoundException.
        /// </summary>
        private void GenerateStuffDict()
        {
            foreach (var location in _dataStorage.Locations)
            {
                GlobalStuffStorage.Add(location.ID, new ReactiveDictionary<StuffType, int>());
                GlobalStuffStorageReserved.Add(location.ID, new Dictionary<StuffType, int>());
                
                foreach (var stuff in _dataStorage.Stuffs)
                {
                    if (stuff == null || stuff == DataManager.StuffTypes.Any) continue;
                    GlobalStuffStorage[location.ID].Add(stuff, 0);
                    GlobalStuffStorageReserved[location.ID].Add(stuff, 0);
                }
            }
        }

        private void GenerateGlobalStuffStat()
        {
            foreach (var dictionary in GlobalStuffStorage)
            {
                foreach (var pair in dictionary.Value)
                {
                    GlobalStuffStat.Add(new GlobalStuffStatKey(dictionary.Key, pair.Key), new GlobalStuffStatValue());
                }
            }
            // Starts the first statistics period.
            _lastStatUpdateTime = Time.time;
        }
        
        private void GenerateGlobalStuffStorageLimit()
        {
            GlobalStuffStorageLimit.Clear();
            
            foreach (var location in _dataStorage.Locations)
            {
                GlobalStuffStorageLimit.Add(location.ID, INIT_STORAGE_LIMIT);
            }
        }

        /// <summary>
        /// Adding the same entity twice keeps a single entry. Nodes are also appended to
        /// GraphNodes, and GetLastCreatedNode depends on that insertion order.
        /// </summary>
        public void AddEntity(BaseGraphEntity entity)
        {
            if (!GraphEntities.Contains(entity))
            {
                GraphEntities.Add(entity);
            }

            var node = entity as BaseNode;
            if (node != null && !GraphNodes.Contains(node))
            {
                GraphNodes.Add(node);
            }
        }

        /// <summary>
        /// Removing an entity that was never added does nothing.
        /// </summary>
        public void RemoveEntity(BaseGraphEntity entity)
        {
            if (GraphEntities.Contains(entity))
            {
                GraphEntities.Remove(entity);
            }

            var node = entity as BaseNode;
            if (node != null && GraphNodes.Contains(node))
            {
                GraphNodes.Remove(node);
            }
        }

        /// <summary>
        /// Compares configs by reference and returns a new list, which is empty when nothing
        /// matches.
        /// </summary>
        public List<BaseNode> GetNodesByConstructionType(ConstructionData constructionData)
        {
            return GraphNodes.FindAll(n => n.Construction.Config == constructionData);
        }
        
        public BaseNode GetNodeByEntityID(string id)
        {
            return GraphNodes.FirstOrDefault(n => n.ID == id);
        }
        
        /// <summary>
        /// AddEntity appends, so the last match is the most recently added node with this config.
        /// </summary>
        public BaseNode GetLastCreatedNode(ConstructionData constructionData)
        {
            return GraphNodes.LastOrDefault(i => i.Construction.Config == constructionData);
        }

        /// <summary>
        /// Matches the exact runtime type of each construction, so subtypes of T are left out and
        /// the as T cast succeeds for every match.
        /// </summary>
        public List<T> GetConstructionByType<T>() where T : class
        {
            var res = new List<T>();
            GraphNodes.FindAll(n => n.Construction.GetType() == typeof(T)).ForEach(i => res.Add(i.Construction as T));
            return res;
        }

        /// <summary>
        /// Passes when stock equals count: stock 5 and count 5 give 0 &gt;= 0. Reserved slots are
        /// not considered. The location and stuff type must be ones Init registered, or the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public bool IsGlobalStuffEnough(LocationData location, StuffType stuff, int count = 1)
        {
            return GlobalStuffStorage[location.ID][stuff] - count >= 0;
        }

        public bool IsGlobalStuffEnough(LocationData location, CostElement costElement)
        {
            return GlobalStuffStorage[location.ID][costElement.Stuff] - costElement.Amount >= 0;
        }

        /// <summary>
        /// An empty cost list returns true.
        /// </summary>
        public bool IsGlobalStuffEnough(LocationData location, List<CostElement> costList)
        {
            return costList.All(cost => IsGlobalStuffEnough(location, cost.Stuff, cost.Amount));
        }

        /// <summary>
        /// The requested count goes into the statistics before it is capped. Example: limit 75, 70
        /// stored and 2 reserved leave 3 free slots, so adding 10 stores 3 and drops the other 7.
        /// </summary>
        public void IncStuff(LocationData location, StuffType stuffType, int count = 1)
        {
            UpdateGlobalStuffStat(location.ID, stuffType, count);
            
            var emptySpace = CountEmptySpace(location, stuffType);
            if (emptySpace < count)
            {
                count = emptySpace;
            }
            GlobalStuffStorage[location.ID][stuffType] += count;
        }

        /// <summary>
        /// Elements are applied in order, so earlier elements use up space that later ones for the
        /// same stuff type would need.
        /// </summary>
        public void IncStuff(LocationData location, List<CostElement> costList)
        {
            foreach (var cost in costList)
            {
                IncStuff(location, cost.Stuff, cost.Amount);
            }
        }
        
        public void IncStuff(LocationData location, CostElement cost)
        {
            IncStuff(location, cost.Stuff, cost.Amount);
        }

        /// <summary>
        /// All-or-nothing: if stock is below count, nothing is removed and nothing reports it, but
        /// the negative change has already gone into the statistics.
        /// </summary>
        public void DescStuff(LocationData location, StuffType stuff, int count = 1)
        {
            UpdateGlobalStuffStat(location.ID, stuff, -count);
            
            if(!IsGlobalStuffEnough(location, stuff, count)) return;
            
            GlobalStuffStorage[location.ID][stuff] -= count;
        }
        
        /// <summary>
        /// Each element is checked on its own, so when one is short the others are still removed.
        /// </summary>
        public void DescStuff(LocationData location, List<CostElement> costList)
        {
            foreach (var cost in costList)
            {
                DescStuff(location, cost.Stuff, cost.Amount);
            }
        }
        
        public void DescStuff(LocationData location, CostElement cost)
        {
            DescStuff(location, cost.Stuff, cost.Amount);
        }
        
        /// <summary>
        /// Each reservation lowers CountEmptySpace by one until
        /// WithdrawReserveGlobalStuffStorageSlot is called for the same location and stuff type.
        /// </summary>
        public void ReservedGlobalStuffStorageSlot(LocationData location, StuffType stuffType)
        {
            GlobalStuffStorageReserved[location.ID][stuffType]++;
        }
        
        public void WithdrawReserveGlobalStuffStorageSlot(LocationData location, StuffType stuffType)
        {
            GlobalStuffStorageReserved[location.ID][stuffType]--;
        }

        /// <summary>
        /// True only when at least one slot is free after reservations.
        /// </summary>
        public bool HasGlobalStuffStorageSpace(LocationData location, StuffType stuffType)
        {
            return CountEmptySpace(location, stuffType) > 0;
        }
        
        /// <summary>
        /// Reserved slots count as used. For example, with limit 75, stored 70 and reserved 2, the
        /// result is 3. The result can be negative when stock exceeds the limit.
        /// </summary>
        public int CountEmptySpace(LocationData location, StuffType stuffType)
        {
            return GlobalStuffStorageLimit[location.ID] - GlobalStuffStorage[location.ID][stuffType] - GlobalStuffStorageReserved[location.ID][stuffType];
        }
        
        /// <summary>
        /// Changes the location's single limit, so every stuff type there gains the same capacity;
        /// a negative value lowers it.
        /// </summary>
        public void IncreaseGlobalStorageLimit(LocationData location, int addCapacity)
        {
            GlobalStuffStorageLimit[location.ID] += addCapacity;
        }
        
        /// <summary>
        /// Only passes the call on to OnConstructionProductionStatusChangeForSoundTexts; nothing is
        /// stored.
        /// </summary>
        public void ChangeConstructionProductionStatusForSoundTexts(BaseConstruction construction, ProductionStatusType status)
        {
            OnConstructionProductionStatusChangeForSoundTexts?.Invoke(construction, status);
        }

        /// <summary>
        /// Takes a location ID. Returns 0 for an unknown pair and for any pair before the first
        /// rollover.
        /// </summary>
        public int GetGlobalStuffStatDelta(string location, StuffType stuff)
        {
            var key = new GlobalStuffStatKey(location, stuff);
            if (!GlobalStuffStat.TryGetValue(key, out var stat)) return 0;
            return stat.Delta;
        }

        /// <summary>
        /// Adds the change to the current period. Once GLOBAL_STAT_UPDATE_RATE seconds have passed,
        /// it rolls every key's period. So periods only close when some stuff changes, and a closed
        /// period can be longer than the rate. The change is signed, not an absolute value.
        /// </summary>
        private void UpdateGlobalStuffStat(string location, StuffType stuff, int change)
        {
            var key = new GlobalStuffStatKey(location, stuff);
            if (!GlobalStuffStat.ContainsKey(key))
            {
                GlobalStuffStat.Add(new GlobalStuffStatKey(location, stuff), new GlobalStuffStatValue());
            }
            GlobalStuffStat[key].CurrValue += change;
            // The change that triggers a rollover is counted in the period being closed.
            if (Time.time - _lastStatUpdateTime < GLOBAL_STAT_UPDATE_RATE) return;
            
            _lastStatUpdateTime = Time.time;
            // Every key is rolled, including keys that did not change this period, so their Delta
            // becomes 0 minus the previous net.
            foreach (var pair in GlobalStuffStat)
            {
                pair.Value.Delta = pair.Value.CurrValue - pair.Value.PrevValue;
                pair.Value.PrevValue = pair.Value.CurrValue;
                pair.Value.CurrValue = 0;
            }
            OnGlobalStatUpdated?.Invoke();
        }
    }
}
