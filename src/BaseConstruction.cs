/*
 * Runs one production building on a node graph. It keeps per-stuff input and output counts in
 * reactive dictionaries, picks a ready recipe, takes its inputs and times the cycle with a
 * TokyoLerp. When the lerp ends, it puts the outputs into its own output storage or into a
 * redirect target's. Init must run before Activate, since Activate subscribes to BaseNode and
 * storage events and then starts the first cycle. StartProduction begins each new cycle and is
 * called again after finished cycles, received or sent stuff, status changes, node drags and
 * delivered maintenance. ToSaveSchema and ApplySave store and restore storage counts, status,
 * maintenance time and the running recipe with its progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Quests;
using CALLENEX.Research;
using UniRx;
using UnityEngine;
using Tokyo;
using Tokyo.Math;

/// <summary>
/// Subclasses change behaviour through the virtual hooks: recipe filtering, production time, save
/// extras, transfers and node event handlers.
/// </summary>
public class BaseConstruction : MonoBehaviour
{
    public ConstructionData Config { get; private set; }
    public BaseNode BaseNode { get; private set; }

    /// <summary>
    /// Keys are created only by Init from the in-pin stuff types; later code only replaces values,
    /// so after Activate the ObserveReplace subscription sees every count change.
    /// </summary>
    public ReactiveDictionary<StuffType, int> IncomeStorage { get; private set; } = new ReactiveDictionary<StuffType, int>();
    /// <summary>
    /// Output counts per out-pin stuff; EnrollProductionStuff and TransferAbort keep additions
    /// within the pin's storage limit, and a redirecting construction may fill this storage instead
    /// of its own.
    /// </summary>
    public ReactiveDictionary<StuffType, int> OutcomeStorage { get; private set; } = new ReactiveDictionary<StuffType, int>();
    /// <summary>
    /// Reduced by a fixed MaintenanceManager.MaintenanceTickTime on each lerp update while a
    /// maintainable construction produces, and refilled by MaintenanceDelivered; a negative value
    /// stops production.
    /// </summary>
    public ReactiveProperty<float> MaintenanceTimeLeft { get; private set; } = new ReactiveProperty<float>();
    public ReactiveProperty<ProductionStatusMessageType> ProductionStatusMessage { get; private set; } = new ReactiveProperty<ProductionStatusMessageType>();

    /// <summary>
    /// The recipe of the current or last cycle; it is not cleared when a cycle ends, so the lerp
    /// state in IsProductionActive, not this field, tells whether a cycle runs.
    /// </summary>
    protected ProductionRecipe _currentProductionRecipe;
    protected TokyoLerp _productionLerp;
    /// <summary>
    /// A lerp paused for maintenance still counts as active; StartProduction relies on that to
    /// resume it.
    /// </summary>
    protected bool IsProductionActive => _productionLerp is { IsEnded: false };
    public bool IsCurrentRecipeIsRenovated => _currentProductionRecipe is { IsRenovation: true };
    public LocationData Location { get; private set; }

    public ProductionStatusType ProductionStatus { get; private set; }
    /// <summary>
    /// Last recipe returned by RollRecipe, used to rotate through recipes in Config.Recipes order.
    /// </summary>
    private ProductionRecipe _latestRollRecipe;
    /// <summary>
    /// When set by ApplyRedirect, finished outputs and storage-limit checks use this construction's
    /// output storage instead of the own one.
    /// </summary>
    private BaseConstruction _outcomeMirror;

    /// <summary>
    /// Amount subtracted from BaseProductionTime; each matching research adds BaseProductionTime
    /// times the research value.
    /// </summary>
    private float _productionSpeedModifier;
    /// <summary>
    /// Sum of MaintenanceTickTime over every lerp update, saved and restored with the construction.
    /// </summary>
    public float ProductionUptime { get; private set; }

    private MaintenanceManager _maintenanceManager;
    /// <summary>
    /// A construction with no maintenance cost never counts down MaintenanceTimeLeft and never
    /// enters NoMaintenance from StartProduction or the lerp.
    /// </summary>
    private bool IsMaintainable => Config.MaintenanceCost.Count > 0;

    private ResearchManager _researchManager;
    private QuestManager _questManager;
    private PlayerStatisticManager _playerStatisticManager;

    /// <summary>
    /// Raised only when the status value changes, not when only the message is refreshed.
    /// </summary>
    public Action<ProductionStatusType> OnProductionStatusChange;
    /// <summary>
    /// Receives the recipe and lerp progress on each update, and 0 when a cycle finishes or is
    /// aborted.
    /// </summary>
    public Action<ProductionRecipe, float> OnProductionProgressChange;

    public List<UIConstructionInspectorButtonHandler> InspectorButtonHandlers = new List<UIConstructionInspectorButtonHandler>();

    /// <summary>
    /// Must run before Activate and ApplySave: it fills both storages with one zero entry per pin
    /// stuff type, and those keys are the only ones ApplySave restores.
    /// </summary>
    public virtual void Init(ConstructionData config, BaseNode baseNode)
    {
        Config = config;
        BaseNode = baseNode;
        _maintenanceManager = ServiceLocator.Current.Get<MaintenanceManager>();
        _researchManager = ServiceLocator.Current.Get<ResearchManager>();
        _questManager = ServiceLocator.Current.Get<QuestManager>();
        _playerStatisticManager = ServiceLocator.Current.Get<PlayerStatisticManager>();

        Location = DataManager.GraphData.CurrentLocation;

        // Routed through SetProductionStatus so the sound text registry and the status message are
        // set even when the status field already equals Normal.
        SetProductionStatus(ProductionStatusType.Normal, ProductionStatusMessageType.Normal);

        foreach (var pinConfig in config.PinsIn)
        {
            if (pinConfig.StuffType == null)
            {
                Debug.LogError("[CALLENEX] Missing pin StuffType for " + Config.ID);
            }

            // A stuff type may appear on only one in pin, because Add on an existing key fails.
            IncomeStorage.Add(pinConfig.StuffType, 0);
        }
        foreach (var pinConfig in config.PinsOut)
        {
            if (pinConfig.StuffType == null)
            {
                Debug.LogError("[CALLENEX] Missing pin StuffType for " + Config.ID);
            }

            OutcomeStorage.Add(pinConfig.StuffType, 0);
        }

        // The pause button goes to non-storage, non-gameplay constructions and to gameplay nodes
        // with recipes; its initial toggle state is false, since the status was just set to
        // Normal.
        if (!DataManager.Constructions.Storages.Contains(Config) && !Config.IsGameplayNode ||
            Config.IsGameplayNode && Config.Recipes.Count > 0)
        {
            InspectorButtonHandlers.Add(new UIConstructionInspectorButtonHandler(
                "Terms/term.pause",
                true,
                ProductionStatus == ProductionStatusType.Paused,
                TogglePause));
        }
    }

    /// <summary>
    /// Starts from the out pin's limit and, while a cycle runs, subtracts what the running recipe
    /// will output, reserving room for it: a limit of 10 with a running output of 3 gives 7.
    /// </summary>
    private int GetStorageLimitByStuff(StuffType stuffType)
    {
        int storageLimit = Config.PinsOut.Find(i => i.StuffType == stuffType).StorageLimit;
        if (IsProductionActive)
        {
            var costElement = _currentProductionRecipe.Out.Find(i => i.Stuff == stuffType);
            if (costElement != null)
            {
                storageLimit -= costElement.Amount;
            }
        }

        return storageLimit;
    }

    /// <summary>
    /// Returns the mirror pin's raw limit, without the reservation applied to the own limit.
    /// </summary>
    private int GetMirrorStorageLimitByStuff(StuffType stuffType)
    {
        return _outcomeMirror.Config.PinsOut.Find(i => i.StuffType == stuffType).StorageLimit;
    }

    /// <summary>
    /// Storage subscriptions are disposed with this component through AddTo, while node and
    /// research handlers are removed in OnDisable. Activate ends by trying to start the first
    /// cycle.
    /// </summary>
    public virtual void Activate()
    {
        OutcomeStorage.ObserveReplace()
                          .Subscribe(x =>
                          {
                              OnOutcomeStorageChange(x.Key);
                          }).AddTo(this);
        IncomeStorage.ObserveReplace()
                          .Subscribe(x =>
                          {
                              OnIncomeStorageChange(x.Key);
                          }).AddTo(this);

        BaseNode.OnMouseDownEvt += OnNodeMouseDown;
        BaseNode.OnMouseDragEvt += OnNodeMouseDrag;
        BaseNode.OnMouseUpEvt += OnNodeMouseUp;
        BaseNode.OnNodeChangePos += OnNodeChangePos;
        BaseNode.OnBackToLastEmptyPositionComplete += OnNodeBackToLastEmptyPositionComplete;
        _researchManager.OnResearchComplete += OnResearchComplete;

        StartProduction();
    }

    /// <summary>
    /// The sound registry and message are updated first; the switch and OnProductionStatusChange
    /// run only when the status value changes, so maintenance is requested only on entering
    /// NoMaintenance.
    /// </summary>
    private void SetProductionStatus(ProductionStatusType switchToProductionStatus,
                                     ProductionStatusMessageType statusMessage)
    {
        DataManager.GraphData.ChangeConstructionProductionStatusForSoundTexts(this, switchToProductionStatus);
        SetProductionStatusMessage(statusMessage);
        if (ProductionStatus == switchToProductionStatus)
        {
            return;
        }

        var prevStatus = ProductionStatus;
        ProductionStatus = switchToProductionStatus;

        switch (ProductionStatus)
        {
            // Coming back from NoResources or NoMaintenance does not start production here, because
            // StartProduction itself sets Normal just before it rolls a recipe; starting here would
            // recurse.
            case ProductionStatusType.Normal:
                if (prevStatus == ProductionStatusType.NoResources || prevStatus == ProductionStatusType.NoMaintenance)
                {
                    break;
                }

                StartProduction();
                break;
            // Pausing aborts the running cycle, which returns its taken inputs to IncomeStorage.
            case ProductionStatusType.Paused:
                AbortProduction();
                break;
            case ProductionStatusType.NoMaintenance:
                _maintenanceManager.RequestMaintenance(this);
                break;
        }

        OnProductionStatusChange?.Invoke(ProductionStatus);
    }

    /// <summary>
    /// None keeps the current message, letting StartProduction change the status without
    /// overwriting what is shown.
    /// </summary>
    protected void SetProductionStatusMessage(ProductionStatusMessageType statusMessage)
    {
        if (statusMessage == ProductionStatusMessageType.None)
        {
            return;
        }
        
        ProductionStatusMessage.Value = statusMessage;
    }
    
    /// <summary>
    /// Stops the lerp without refunding inputs, unlike AbortProduction, and removes the handlers
    /// Activate added.
    /// </summary>
    protected virtual void OnDisable()
    {
        _productionLerp?.Stop();
        BaseNode.OnMouseDownEvt -= OnNodeMouseDown;
        BaseNode.OnMouseDragEvt -= OnNodeMouseDrag;
        BaseNode.OnMouseUpEvt -= OnNodeMouseUp;
        BaseNode.OnNodeChangePos -= OnNodeChangePos;
        BaseNode.OnBackToLastEmptyPositionComplete -= OnNodeBackToLastEmptyPositionComplete;
        _researchManager.OnResearchComplete -= OnResearchComplete;
        InspectorButtonHandlers.Clear();
    }

    /// <summary>
    /// Flips between Paused and Normal; from NoResources or NoMaintenance it goes to Paused.
    /// Leaving Paused reaches the Normal case of SetProductionStatus, which calls StartProduction
    /// because the previous status was Paused.
    /// </summary>
    private void TogglePause(UIConstructionInspectorButtonHandler handler)
    {
        var switchToProductionStatus = ProductionStatus == ProductionStatusType.Paused
            ? ProductionStatusType.Normal
            : ProductionStatusType.Paused;
        var productionStatusMessage = ProductionStatus == ProductionStatusType.Paused
            ? ProductionStatusMessageType.Normal
            : ProductionStatusMessageType.Paused;
        handler.ToggleState = switchToProductionStatus == ProductionStatusType.Paused;
        
        SetProductionStatus(switchToProductionStatus, productionStatusMessage);
    }

    /// <summary>
    /// Aborting first returns taken inputs; the full construction cost is then credited to the
    /// location stock, and the sound registry sees the construction as NoResources before the node
    /// is demolished.
    /// </summary>
    public void Demolish()
    {
        AbortProduction();

        foreach (var cost in Config.CostList)
        {
            DataManager.GraphData.IncStuff(Location, cost.Stuff, cost.Amount);
        }

        _maintenanceManager.RemoveFromMaintenance(this);

        DataManager.GraphData.ChangeConstructionProductionStatusForSoundTexts(this,
                                                                               ProductionStatusType.NoResources);
        _playerStatisticManager.NodesDestroyedInc();

        BaseNode.Demolish();
    }

    /// <summary>
    /// Returns early unless some in pin carries this stuff or the Any type; otherwise each matching
    /// in pin, Any pins included, is told the count changed.
    /// </summary>
    public void OnIncomeStorageChange(StuffType stuff)
    {
        if (Config.PinsIn.Find(i => i.StuffType == stuff || i.StuffType == DataManager.StuffTypes.Any) == null)
        {
            return;
        }

        foreach (var pin in BaseNode.PinsList.Where(i => i.Config.PinType == PinType.In &&
                                                         (i.Config.StuffType == stuff ||
                                                          i.Config.StuffType == DataManager.StuffTypes.Any)))
        {
            pin.OnIncomeStorageChange();
        }
    }

    /// <summary>
    /// Same filter as for income, applied to out pins.
    /// </summary>
    public void OnOutcomeStorageChange(StuffType stuff)
    {
        if (Config.PinsOut.Find(i => i.StuffType == stuff || i.StuffType == DataManager.StuffTypes.Any) == null)
        {
            return;
        }

        foreach (var pin in BaseNode.PinsList.Where(i => i.Config.PinType == PinType.Out &&
                                                         (i.Config.StuffType == stuff ||
                                                          i.Config.StuffType == DataManager.StuffTypes.Any)))
        {
            pin.OnOutcomeStorageChange();
        }
    }

    /// <summary>
    /// Guards run in a fixed order, and each early return leaves the construction waiting for the
    /// next call from a finished cycle, a transfer, a status change or a node event. Inputs are
    /// taken and a lerp created only after all of them pass.
    /// </summary>
    protected virtual void StartProduction()
    {
        if (ProductionStatus == ProductionStatusType.Paused)
        {
            return;
        }

        if (BaseNode.IsNodeDragged)
        {
            return;
        }

        // A running, unpaused cycle is never replaced; a paused one falls through so maintenance
        // can resume it.
        if (IsProductionActive && _currentProductionRecipe is not null && !_productionLerp.IsPaused)
        {
            return;
        }

        if (Config.Recipes.Count == 0)
        {
            return;
        }
        
        // A lerp paused for maintenance resumes here only when more than one tick of maintenance
        // time is left: with a tick of 0.1 and 0.05 left it is not resumed.
        if (IsMaintainable && IsProductionActive && _productionLerp.IsPaused && (MaintenanceTimeLeft.Value > MaintenanceManager.MaintenanceTickTime))
        {
            _productionLerp.Resume();
            SetProductionStatus(ProductionStatusType.Normal, ProductionStatusMessageType.Normal);
            return;
        }
        // No recipe with enough inputs sets NoResources.
        var readyRecipes = GetReadyRecipes();
        if (readyRecipes.Count == 0)
        {
            SetProductionStatus(ProductionStatusType.NoResources, ProductionStatusMessageType.NoResources);
            return;
        }

        // Lack of output space only changes the message; the status stays as it was, so no status
        // event fires.
        readyRecipes = CutOutOfStorageLimitsRecipes(readyRecipes);
        if (readyRecipes.Count == 0)
        {
            SetProductionStatusMessage(ProductionStatusMessageType.NoEmptySpaceInStorage);
            return;
        }

        // An empty result from a subclass rule sets NoResources but keeps the current message,
        // because None is passed.
        readyRecipes = CustomCutProductionRecipeRules(readyRecipes);
        if (readyRecipes.Count == 0)
        {
            SetProductionStatus(ProductionStatusType.NoResources, ProductionStatusMessageType.None);
            return;
        }

        // Exactly zero time left still allows a start; only a negative value blocks. The message
        // depends on whether the construction lies inside a storage radius.
        if (IsMaintainable && MaintenanceTimeLeft.Value < 0f)
        {
            var statusMessage = GraphManager.Instance().IsConstructionInsideStorageRadius(this)
                ? ProductionStatusMessageType.NoTransportInStorageZone
                : ProductionStatusMessageType.NoTransport;
            SetProductionStatus(ProductionStatusType.NoMaintenance, statusMessage);
            return;
        }

        // Set before rolling; when coming from NoResources or NoMaintenance, SetProductionStatus
        // skips its own StartProduction call, so this does not recurse.
        SetProductionStatus(ProductionStatusType.Normal, ProductionStatusMessageType.Normal);

        _currentProductionRecipe = RollRecipe(readyRecipes);

        // Inputs are taken at the start of a cycle, so AbortProduction can return exactly these
        // amounts; null-stuff entries cost nothing.
        foreach (var costElement in _currentProductionRecipe.In)
        {
            if (costElement.Stuff != null)
            {
                IncomeStorage[costElement.Stuff] -= costElement.Amount;
            }
        }

        SetupProductionLerp();
    }

    /// <summary>
    /// Rotates through recipes in Config.Recipes order. With recipes A, B, C, last rolled B and
    /// ready A and C, the indexes [0, 2] give C. The next time, with last C and the same list,
    /// nothing comes after 2, so A is taken. The list must not be empty.
    /// </summary>
    protected virtual ProductionRecipe RollRecipe(List<ProductionRecipe> productionRecipes)
    {
        if (_latestRollRecipe is null || productionRecipes.Count == 1)
        {
            var recipe = productionRecipes.First();
            _latestRollRecipe = recipe;
            return recipe;
        }

        var rollIndex = -1;

        // Indexes refer to Config.Recipes, not to the passed list, so the result is read back from
        // Config.Recipes.
        var latestIndex = Config.Recipes.IndexOf(_latestRollRecipe);
        var recipeIndexes = productionRecipes.Select((ProductionRecipe recipe) => Config.Recipes.IndexOf(recipe))
                                              .ToList();
        var biggerIndexCount = recipeIndexes.FindAll(i => i > latestIndex).Count;
        if (biggerIndexCount == 0)
        {
            rollIndex = recipeIndexes.First();
        }

        // When every ready recipe comes after the last one, the nearest of them is taken.
        if (biggerIndexCount == recipeIndexes.Count)
        {
            rollIndex = recipeIndexes.First();
        }

        if (rollIndex == -1)
        {
            // Takes the first ready index after the last rolled one.
            rollIndex = recipeIndexes.Find(i => i > latestIndex);
        }

        _latestRollRecipe = Config.Recipes[rollIndex];
        return _latestRollRecipe;
    }

    /// <summary>
    /// Each cycle, and each load, gets a fresh lerp that replaces the previous one. Its update
    /// callback drives progress reporting, the maintenance countdown and uptime, and its end
    /// callback finishes the cycle.
    /// </summary>
    private void SetupProductionLerp()
    {
        _productionLerp?.Stop();
        _productionLerp = new TokyoLerp(GetProductionTime());
        _productionLerp.OnLerpUpdate += (lerp) =>
        {
            OnProductionProgressChange?.Invoke(_currentProductionRecipe, lerp.Progress);
            // Each update subtracts a fixed tick regardless of elapsed time. Once the time drops
            // below zero, the lerp pauses and NoMaintenance requests maintenance, until
            // MaintenanceDelivered refills the time and StartProduction resumes the lerp.
            if (IsMaintainable)
            {
                if (MaintenanceTimeLeft.Value < 0f)
                {
                    lerp.Pause();
                    SetProductionStatus(ProductionStatusType.NoMaintenance, ProductionStatusMessageType.NoMaintenance);
                }
                else
                {
                    MaintenanceTimeLeft.Value -= MaintenanceManager.MaintenanceTickTime;
                }
            }

            // Uptime grows on every update, also for constructions without maintenance cost.
            ProductionUptime += MaintenanceManager.MaintenanceTickTime;
            
        };
        _productionLerp.OnLerpEnd += (_) => { FinishProduction(); };
    }

    /// <summary>
    /// Refills to the base maintenance time; StartProduction then resumes a paused lerp if that
    /// time exceeds one tick, or tries a new cycle.
    /// </summary>
    public void MaintenanceDelivered()
    {
        MaintenanceTimeLeft.Value = DataManager.GraphData.BaseMaintenanceTime;
        StartProduction();
    }

    /// <summary>
    /// With a base time of 10 and researches of value 0.2 and 0.1, the modifier is 2 + 1 = 3,
    /// giving 7.
    /// </summary>
    protected virtual float GetProductionTime()
    {
        return Config.BaseProductionTime - _productionSpeedModifier;
    }

    /// <summary>
    /// Hook for subclasses to drop ready, storage-fitting recipes; the default keeps all of them.
    /// </summary>
    protected virtual List<ProductionRecipe> CustomCutProductionRecipeRules(List<ProductionRecipe> productionRecipes)
    {
        return productionRecipes;
    }

    /// <summary>
    /// Renovation recipes yield nothing here; other recipes enroll each non-null output, and
    /// StartProduction then begins the next cycle.
    /// </summary>
    protected virtual void FinishProduction()
    {
        _productionLerp?.Stop();
        OnProductionProgressChange?.Invoke(_currentProductionRecipe, 0);

        if (_currentProductionRecipe is not null && !_currentProductionRecipe.IsRenovation)
        {
            // A recipe whose inputs are all null, or that has none, since All is true on an empty
            // list, counts as extraction when all outputs are real stuff, adding the sum of its
            // output amounts to the statistic.
            if (_currentProductionRecipe.In.All(i => i.Stuff == null) && _currentProductionRecipe.Out.All(i => i.Stuff != null))
            {
                _playerStatisticManager.ResourcesExtractedInc(_currentProductionRecipe.Out.Sum(i => i.Amount));
            }
            foreach (var costElement in _currentProductionRecipe.Out.Where(costElement => costElement.Stuff != null))
            {
                // Without a mirror the output stays here; with a mirror it goes to the mirror's
                // storage, and one SendToMission quest event is sent per unit at the mirror's
                // location.
                if (_outcomeMirror == null)
                {
                    EnrollProductionStuff(costElement);
                    continue;
                }

                _outcomeMirror.EnrollProductionStuff(costElement);
                for (int i = 0; i < costElement.Amount; i++)
                {
                    _questManager.SendEvent(QuestEventType.SendToMission, costElement.Stuff, _outcomeMirror.Location);
                }
            }
        }

        StartProduction();
    }

    /// <summary>
    /// Does nothing unless a cycle runs; it returns the inputs StartProduction took, stops the lerp
    /// and reports progress 0. The refund changes IncomeStorage, which notifies in pins through the
    /// Activate subscription.
    /// </summary>
    protected void AbortProduction()
    {
        if (!IsProductionActive)
        {
            return;
        }

        for (var i = 0; i < _currentProductionRecipe.In.Count; i++)
        {
            if (_currentProductionRecipe.In[i].Stuff != null)
            {
                IncomeStorage[_currentProductionRecipe.In[i].Stuff] +=
                    _currentProductionRecipe.In[i].Amount;
            }
        }

        _productionLerp?.Stop();

        OnProductionProgressChange?.Invoke(_currentProductionRecipe, 0);
    }

    /// <summary>
    /// Collects every link on out pins that reports it can take this stuff now; the links decide
    /// readiness.
    /// </summary>
    protected List<BaseLink> AvailableOutTransferLinks(StuffType stuff)
    {
        List<BaseLink> outLinks = new List<BaseLink>();
        foreach (var outPin in BaseNode.PinsList.FindAll(i => i.Config.PinType == PinType.Out && i.Links.Count > 0))
        {
            foreach (var link in outPin.Links)
            {
                if (link.IsReadyToTransfer(stuff))
                {
                    outLinks.Add(link);
                }
            }
        }

        return outLinks;
    }
    
    /// <summary>
    /// Moves at most one unit per call, and only when a unit is stored and a link is ready; it
    /// removes the unit and starts the transfer on a random ready link. Later units move when
    /// OnTransferComplete, OnRemoteStorageChange or OnLinksAvailabilityChange call back, and
    /// StartProduction runs because the freed space may unblock a recipe.
    /// </summary>
    protected virtual void TransferStuff(StuffType stuff)
    {
        if (OutcomeStorage[stuff] <= 0) return;
        var links = AvailableOutTransferLinks(stuff);
        if (links.Count <= 0) return;
        OutcomeStorage[stuff]--;

        var rng = new System.Random();
        links[rng.Next(links.Count)].TransferStuff();
        StartProduction();
    }

    public void OnTransferComplete(StuffType stuff)
    {
        TransferStuff(stuff);
    }

    public void OnRemoteStorageChange(StuffType stuff)
    {
        TransferStuff(stuff);
    }

    public void OnLinksAvailabilityChange(StuffType stuff)
    {
        TransferStuff(stuff);
    }

    /// <summary>
    /// Adds the output and clamps it to [0, limit], so overflow is dropped: with 8 stored, 3
    /// produced and a limit of 10, storage holds 10. It then tries to send one unit out.
    /// </summary>
    private void EnrollProductionStuff(CostElement costElement)
    {
        var outcome = OutcomeStorage[costElement.Stuff] +  costElement.Amount;
        var limit = GetStorageLimitByStuff(costElement.Stuff);

        OutcomeStorage[costElement.Stuff] = Mathf.Clamp(outcome,
                                                        0, limit);
        TransferStuff(costElement.Stuff);
    }

    /// <summary>
    /// Accepts a unit only for an input stuff, sends a Collect quest event with the stuff and this
    /// config, and tries to start a cycle; other stuff is logged and not stored.
    /// </summary>
    public virtual void OnTransferReceiving(StuffType stuff)
    {
        if (IncomeStorage.ContainsKey(stuff))
        {
            IncomeStorage[stuff]++;
            _questManager.SendEvent(QuestEventType.Collect, new List<BaseDataSO>()
            {
                stuff,
                Config
            }, Location);
            StartProduction();
            return;
        }

        Debug.LogError($"BaseConstruction:TransferReceiving> Incorrect stuff type: {stuff}");
    }

    public void OnStorageBuild()
    {
        StartProduction();
    }

    /// <summary>
    /// Returns an aborted unit to output storage only if it fits the limit; with 10 stored and a
    /// limit of 10 the unit is lost.
    /// </summary>
    public virtual void TransferAbort(StuffType stuff)
    {
        if (OutcomeStorage[stuff] + 1 <= GetStorageLimitByStuff(stuff))
        {
            OutcomeStorage[stuff]++;
        }
    }

    /// <summary>
    /// Used when the node moves, together with aborting production and leaving maintenance.
    /// </summary>
    private void AbortAllTransfers()
    {
        foreach (var pin in BaseNode.PinsList)
        {
            foreach (var link in pin.Links)
            {
                link.AbortTransfer();
            }
        }
    }

    /// <summary>
    /// For every link on any pin, the construction at the link's out pin is asked to push the
    /// link's stuff again; for this node's own out links that is this construction.
    /// </summary>
    private void StartAllTransfers()
    {
        foreach (var pin in BaseNode.PinsList)
        {
            foreach (var link in pin.Links)
            {
                link.OutPin.BaseNode.Construction.OnRemoteStorageChange(link.LinkStuffType);
            }
        }
    }

    /// <summary>
    /// Recipes are checked in Config.Recipes order and the result keeps that order, which
    /// RollRecipe's rotation uses. A recipe without real inputs is always ready; otherwise every
    /// input stuff must be an IncomeStorage key holding at least the required amount.
    /// </summary>
    private List<ProductionRecipe> GetReadyRecipes()
    {
        List<ProductionRecipe> readyRecipes = new List<ProductionRecipe>();
        foreach (var productionRecipe in Config.Recipes)
        {
            if (productionRecipe.In.All(i => i.Stuff == null))
            {
                readyRecipes.Add(productionRecipe);
                continue;
            }

            if (productionRecipe.In.All(costElement => IncomeStorage[costElement.Stuff] >= costElement.Amount))
            {
                readyRecipes.Add(productionRecipe);
            }
        }

        return readyRecipes;
    }

    /// <summary>
    /// Renovations always pass. Other recipes pass when, for every output, the current count plus
    /// the amount does not exceed the limit; with a mirror, the mirror's count and raw pin limit
    /// are used. With a limit of 10 and an output of 3, 7 stored passes and 8 stored fails.
    /// </summary>
    protected virtual List<ProductionRecipe> CutOutOfStorageLimitsRecipes(List<ProductionRecipe> recipes)
    {
        var result = new List<ProductionRecipe>();
        foreach (var recipe in recipes)
        {
            //Renovations can't be blocked
            if (recipe.IsRenovation)
            {
                result.Add(recipe);
                continue;
            }

            if (recipe.Out.All(costElement =>
                               (_outcomeMirror == null
                                    ? OutcomeStorage[costElement.Stuff]
                                    : _outcomeMirror.OutcomeStorage[costElement.Stuff]) + costElement.Amount <=
                               (_outcomeMirror == null
                                    ?
                                    GetStorageLimitByStuff(costElement.Stuff)
                                    : GetMirrorStorageLimitByStuff(costElement.Stuff))))
            {
                result.Add(recipe);
            }
        }

        return result;
    }

    /// <summary>
    /// Storage radii are shown only for constructions with a maintenance cost, while the node is
    /// held.
    /// </summary>
    protected virtual void OnNodeMouseDown(BaseNode baseNode)
    {
        ShowAllStorageRadius(true);
    }

    protected virtual void OnNodeMouseDrag(BaseNode baseNode)
    {
    }

    /// <summary>
    /// Releasing the node restarts production, asks all links to resume transfers and re-enters
    /// maintenance, undoing OnNodeChangePos.
    /// </summary>
    protected virtual void OnNodeMouseUp(BaseNode baseNode)
    {
        ShowAllStorageRadius(false);
        StartProduction();
        StartAllTransfers();
        _maintenanceManager.RequestMaintenance(this);
    }

    /// <summary>
    /// Moving aborts the cycle with an input refund, aborts link transfers and leaves maintenance;
    /// StartProduction also refuses to start while the node is dragged.
    /// </summary>
    protected virtual void OnNodeChangePos(BaseNode baseNode)
    {
        AbortProduction();
        AbortAllTransfers();
        _maintenanceManager.RemoveFromMaintenance(this);
    }

    protected virtual void OnNodeBackToLastEmptyPositionComplete(BaseNode baseNode)
    {
        StartProduction();
    }

    /// <summary>
    /// A new connection can carry out stored output, but only for stuff this construction outputs.
    /// </summary>
    public virtual void OnNodeConnected(StuffType stuffType)
    {
        if (OutcomeStorage.ContainsKey(stuffType))
        {
            TransferStuff(stuffType);
        }
    }

    /// <summary>
    /// The modifier accumulates, so each call with a matching research shortens production again;
    /// ApplySave replays every completed research through here.
    /// </summary>
    private void OnResearchComplete(ResearchConfigSO research)
    {
        if (Config.ResearchesProductionSpeedUp.Contains(research))
        {
            _productionSpeedModifier += Config.BaseProductionTime * research.Value;
        }
    }

    private void ShowAllStorageRadius(bool isShow)
    {
        if (Config.MaintenanceCost.Count > 0)
        {
            GraphManager.Instance().ShowAllStorageRadius(isShow);
        }
    }

    #region Save

    /// <summary>
    /// Zero counts are not written, and the storage dictionaries stay null when every count is
    /// zero; a missing mirror is saved as an empty string. A running recipe is saved as its output
    /// stuff IDs, an empty list for renovations, plus lerp progress; IsPaused is set only when
    /// paused.
    /// </summary>
    public NodeSaveSchema.ConstructionSchema ToSaveSchema()
    {
        var constructionSchema = new NodeSaveSchema.ConstructionSchema
        {
            Location = Location.ID,
        };

        foreach (var (stuff, amount) in IncomeStorage.Where(income => income.Value != 0))
        {
            constructionSchema.IncomeStorage ??= new Dictionary<string, int>();
            constructionSchema.IncomeStorage.Add(stuff.ID, amount);
        }

        foreach (var (stuff, amount) in OutcomeStorage.Where(outcome => outcome.Value != 0))
        {
            constructionSchema.OutcomeStorage ??= new Dictionary<string, int>();
            constructionSchema.OutcomeStorage.Add(stuff.ID, amount);
        }

        constructionSchema.OutcomeMirrorConstruction =
            _outcomeMirror != null ? _outcomeMirror.BaseNode.ID : string.Empty;

        // Also true for a lerp paused for maintenance, so its progress is saved too.
        if (IsProductionActive)
        {
            constructionSchema.ActiveRecipe = new NodeSaveSchema.ConstructionSchema.ActiveRecipeSchema
            {
                OutStuffIDs = _currentProductionRecipe.IsRenovation
                                  ? new List<string>()
                                  : _currentProductionRecipe.Out.ConvertAll(x => x.Stuff.ID),
                Progress = _productionLerp.Progress
            };
        }

        constructionSchema.ProductionUptime = ProductionUptime;

        constructionSchema.MaintenanceTimeLeft = MaintenanceTimeLeft.Value;

        if (ProductionStatus == ProductionStatusType.Paused)
        {
            constructionSchema.IsPaused = true;
        }

        return AppendToSaveSchema(constructionSchema);
    }
    
    protected virtual NodeSaveSchema.ConstructionSchema AppendToSaveSchema(NodeSaveSchema.ConstructionSchema schema)
    {
        return schema;
    }

    /// <summary>
    /// Must run after Init, because only stuff keys created from pins are restored and saved IDs
    /// without a matching pin are ignored; nothing is restored when the save has no construction
    /// data.
    /// </summary>
    public void ApplySave(NodeSaveSchema nodeSaveSchema, LevelSaveSchema levelSaveSchema)
    {
        if (nodeSaveSchema.Construction == null)
        {
            return;
        }

        Location = DataManager.GetConfig<LocationData>(nodeSaveSchema.Construction.Location);

        if (nodeSaveSchema.Construction.IncomeStorage != null)
        {
            foreach (var (stuffData, _) in IncomeStorage.ToList())
            {
                if (nodeSaveSchema.Construction.IncomeStorage.TryGetValue(stuffData.ID, out var value))
                {
                    IncomeStorage[stuffData] = value;
                }
            }
        }

        if (nodeSaveSchema.Construction.OutcomeStorage != null)
        {
            foreach (var (stuffData, _) in OutcomeStorage.ToList())
            {
                if (nodeSaveSchema.Construction.OutcomeStorage.TryGetValue(stuffData.ID, out var value))
                {
                    OutcomeStorage[stuffData] = value;
                }
            }
        }

        // Research speed-ups are rebuilt from the level's completed list rather than saved per
        // construction.
        foreach (var researchId in levelSaveSchema.Researches.CompleteResearches)
        {
            OnResearchComplete(DataManager.GetConfig<ResearchConfigSO>(researchId));
        }

        ProductionUptime = nodeSaveSchema.Construction.ProductionUptime;

        MaintenanceTimeLeft.Value = nodeSaveSchema.Construction.MaintenanceTimeLeft;

        // Pausing goes through SetProductionStatus, so it also aborts any running cycle and sets
        // the message.
        if (nodeSaveSchema.Construction.IsPaused)
        {
            SetProductionStatus(ProductionStatusType.Paused, ProductionStatusMessageType.Paused);
        }

        // Subclass state is restored before the active recipe and its new lerp.
        AdditionalApplySave(nodeSaveSchema);

        // Any cycle already running is aborted with an input refund; the saved recipe then gets a
        // new lerp at the saved progress without taking its inputs again.
        if (nodeSaveSchema.Construction.ActiveRecipe != null)
        {
            AbortProduction();
            if (nodeSaveSchema.Construction.ActiveRecipe.OutStuffIDs != null)
            {
                // Recipes are scanned in config order and the first accepted one becomes current;
                // matching uses output stuff IDs only, not amounts or inputs.
                foreach (var productionRecipe in Config.Recipes)
                {
                    // An empty saved list marks a renovation, as ToSaveSchema writes one for
                    // renovation recipes.
                    if (productionRecipe.IsRenovation && nodeSaveSchema.Construction.ActiveRecipe.OutStuffIDs.Count == 0)
                    {
                        _currentProductionRecipe = productionRecipe;
                        break;
                    }

                    if (!productionRecipe.IsRenovation &&
                        !productionRecipe.Out.All(i =>
                                                      nodeSaveSchema.Construction.ActiveRecipe.OutStuffIDs
                                                                    .Contains(i.Stuff.ID)))
                    {
                        continue;
                    }

                    _currentProductionRecipe = productionRecipe;
                    break;
                }
            }

            SetupProductionLerp();
            _productionLerp.SetProgress(nodeSaveSchema.Construction.ActiveRecipe.Progress);
        }
    }
    
    protected virtual void AdditionalApplySave(NodeSaveSchema nodeSaveSchema)
    {
    }

    /// <summary>
    /// The target node must already exist, since it is looked up by the saved node ID; an unknown
    /// ID leaves no mirror. Any replacement in the mirror's output storage retries production,
    /// because freed space there may unblock a recipe.
    /// </summary>
    public virtual void ApplyRedirect(NodeSaveSchema nodeSaveSchema)
    {
        var outcomeMirrorNode = DataManager.GraphData.GetNodeByEntityID(nodeSaveSchema.Construction.OutcomeMirrorConstruction);
        if (outcomeMirrorNode == null)
        {
            return;
        }

        _outcomeMirror = outcomeMirrorNode.Construction;
        _outcomeMirror.OutcomeStorage.ObserveReplace()
                          .Subscribe(x =>
                          {
                              StartProduction();
                          }).AddTo(this);
    }

    #endregion
}
