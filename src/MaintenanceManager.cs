/*
 * Queues constructions whose maintenance time is about to run out and pays their maintenance cost
 * from the location's global stuff storage. A construction enters the queue through
 * RequestMaintenance. It leaves when its cost is paid or when RemoveFromMaintenance is called. A
 * location's queue is retried on every request and whenever any amount in that location's global
 * storage rises; the constructor subscribes to those rises per location, and Dispose drops the
 * subscriptions. Among queued constructions that can afford their cost and lie inside a storage
 * radius, the lowest uptime ratio is served first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Tools;
using UniRx;
using UnityEngine;

public class MaintenanceManager : IMPTService
{
    private readonly GraphManager      _graphManager;
    public static    float             MaintenanceTickTime => Time.deltaTime;

    private readonly List<BaseConstruction> _maintenanceQueue = new List<BaseConstruction>();
    private          CompositeDisposable _storageStorageObsrv = new CompositeDisposable();

    public MaintenanceManager(GraphManager graphManager)
    {
        _graphManager = graphManager;

        foreach (var location in DataManager.DataStorage.Locations)
        {
            SubscribeToGlobalStuffChange(location);
        }
    }
    
    private void SubscribeToGlobalStuffChange(LocationData location)
    {
        DataManager.GraphData.GlobalStuffStorage[location.ID].ObserveReplace()
            .Subscribe(x =>
            {
                if (x.NewValue > x.OldValue)
                {
                    HandleQueue(location);
                }
            })
            .AddTo(_storageStorageObsrv);
    }
    
    public void Dispose()
    {
        _storageStorageObsrv?.Clear();
    }

    public void RequestMaintenance(BaseConstruction baseConstruction)
    {
        // A construction is queued only when its remaining time would reach zero within one frame.
        // For example, 0.01 left with a 0.016 frame is queued, while 0.5 left returns here.
        if(baseConstruction.MaintenanceTimeLeft.Value - MaintenanceTickTime > 0) return;
        
        if (!_maintenanceQueue.Contains(baseConstruction))
        {
            _maintenanceQueue.Add(baseConstruction);
        }
        
        HandleQueue(baseConstruction.Location);
    }

    public void RemoveFromMaintenance(BaseConstruction baseConstruction)
    {
        if (_maintenanceQueue.Contains(baseConstruction))
        {
            _maintenanceQueue.Remove(baseConstruction);
        }
    }

    private void HandleQueue(LocationData location)
    {
        var queueForLocation = _maintenanceQueue.FindAll(i => i.Location == location);
        if (queueForLocation.Count == 0) return;

        var hasEnoughMaintenance = queueForLocation.FindAll(i => DataManager.GraphData.IsGlobalStuffEnough(i.Location, i.Config.MaintenanceCost));
        if (hasEnoughMaintenance.Count == 0) return;

        var inRange = hasEnoughMaintenance.FindAll(i => _graphManager.IsConstructionInsideStorageRadius(i));
        if (inRange.Count == 0) return;
        
        // Ascending order pays first the constructions that spent the smallest share of their life
        // producing, which decides who is served when stock runs out partway through the loop.
        inRange.Sort((n1, n2) => CalculateUptime(n1).CompareTo(CalculateUptime(n2)));
        foreach (var inRangeConstruction in inRange)
        {
            DeliverMaintenance(inRangeConstruction);
        }
    }

    private void DeliverMaintenance(BaseConstruction baseConstruction)
    {
        // This is checked again for each construction because earlier deliveries in the same pass
        // may already have spent the stock.
        if(!DataManager.GraphData.IsGlobalStuffEnough(baseConstruction.Location, baseConstruction.Config.MaintenanceCost)) return;
            
        DataManager.GraphData.DescStuff(baseConstruction.Location, baseConstruction.Config.MaintenanceCost);
        baseConstruction.MaintenanceDelivered();
        _maintenanceQueue.Remove(baseConstruction);
    }
    /// <summary>
    /// The share of time since the node was born that was spent producing. For example, 30 seconds
    /// of uptime over 120 seconds of life gives 0.25.
    /// </summary>
    private float CalculateUptime(BaseConstruction baseConstruction) =>
        baseConstruction.ProductionUptime / (Time.time - baseConstruction.BaseNode.BornTime);

    public int CalculateDeficit(string locationID, StuffType stuff)
    {
        var deficit = 0;

        var itemsFromQueue = _maintenanceQueue.Where(i => i.Location.ID == locationID);
        foreach (var item in itemsFromQueue)
        {
            deficit += item.Config.MaintenanceCost.Where(i => i.Stuff == stuff).Sum(costElement => costElement.Amount);
        }

        // The sum is negated so that it reads as a shortfall. For example, queued costs of 5 and 3
        // of this stuff give -8.
        return -deficit;
    }
}
