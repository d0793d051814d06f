/*
 * Storage building that moves goods through a stock shared by all storages at the same location.
 * Received goods are added to that stock, reported to quests and immediately offered onward.
 * Sending removes one unit and hands it to a random available out link from any storage at the
 * location. On activation it watches the stock for decreases and asks the graph manager to start
 * production within half its influence diameter; all storage radii show only while its node is
 * pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Quests;
using ScriptableObjects;
using ScriptableObjects.ConstructionData;
using Tokyo;
using UniRx;

public class StorageConstruction : BaseRadiusedConstruction
{
    private IDisposable _storageChangeObsrv;

    private QuestManager _questManager;

    public override void Activate()
    {
        base.Activate();

        // Disposes any earlier subscription so repeated Activate calls keep only one; AddTo also
        // ties it to this component's lifetime.
        _storageChangeObsrv?.Dispose();
        _storageChangeObsrv = DataManager.GraphData.GlobalStuffStorage[Location.ID]
            .ObserveReplace()
            .Subscribe(x =>
            {
                // Only a decrease in a stored amount calls OnIncomeStorageChange.
                if (x.NewValue < x.OldValue) OnIncomeStorageChange(x.Key);
            }).AddTo(this);
        
        _questManager = ServiceLocator.Current.Get<QuestManager>();
        
        MBSingleton<GraphManager>.Instance().StartProductionInRadius(BaseNode.Center, Config.InfluenceDiameter / 2);
    }
    
    private void OnDestroy()
    {
        _storageChangeObsrv?.Dispose();
        _storageChangeObsrv = null;
    }

    protected override void ShowRadiusOnInit()
    {
        ShowRadius(false);
    }

    protected override void OnNodeMouseDown(BaseNode baseNode)
    {
        MBSingleton<GraphManager>.Instance().ShowAllStorageRadius(true);
        base.OnNodeMouseDown(baseNode);
    }

    protected override void OnNodeMouseUp(BaseNode baseNode)
    {
        MBSingleton<GraphManager>.Instance().ShowAllStorageRadius(false);
        base.OnNodeMouseUp(baseNode);
    }

    protected override List<ProductionRecipe> CustomCutProductionRecipeRules(List<ProductionRecipe> productionRecipes)
    {
        // Modifies the passed list in place, dropping recipes whose input and output both include
        // Any.
        productionRecipes.RemoveAll(i => i.In.Any(inStuff => inStuff.Stuff == DataManager.StuffTypes.Any) &&
                                         i.Out.Any(outStuff => outStuff.Stuff == DataManager.StuffTypes.Any));

        return productionRecipes;
    }

    protected override void TransferStuff(StuffType stuff)
    {
        if (stuff == DataManager.StuffTypes.Any) return;

        // Nothing is sent unless the location's stock has the item and some out link is available;
        // the unit leaves the stock before the link transfers it.
        if (!DataManager.GraphData.IsGlobalStuffEnough(Location, stuff)) return;

        List<BaseLink> availableStorageOutTransferLinks = AvailableStorageOutTransferLinks(stuff);

        if (availableStorageOutTransferLinks.Count > 0)
        {
            DataManager.GraphData.DescStuff(Location, stuff);
            OnOutcomeStorageChange(stuff);

            Random random = new Random();
            availableStorageOutTransferLinks[random.Next(availableStorageOutTransferLinks.Count)].TransferStuff();
        }
    }

    private List<BaseLink> AvailableStorageOutTransferLinks(StuffType stuff)
    {
        List<BaseLink> links = new List<BaseLink>();
        foreach (var storage in DataManager.GraphData.GetConstructionByType<StorageConstruction>()
                     .FindAll(i => i.Location == Location))
        {
            links.AddRange(storage.AvailableOutTransferLinks(stuff));
        }

        return links;
    }

    public override void OnTransferReceiving(StuffType stuff)
    {
        // Each received unit is counted and reported, then passed on right away if a link is
        // available.
        DataManager.GraphData.IncStuff(Location, stuff);
        OnIncomeStorageChange(stuff);
        _questManager.SendEvent(QuestEventType.Collect, stuff, Location);
        TransferStuff(stuff);
    }

    public override void TransferAbort(StuffType stuff)
    {
        // An aborted transfer returns the unit to the stock without the change notification.
        DataManager.GraphData.IncStuff(Location, stuff);
    }

    public override void OnNodeConnected(StuffType stuffType)
    {
        TransferStuff(stuffType);
    }
}
