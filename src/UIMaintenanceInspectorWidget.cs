/*
 * Shows a construction's maintenance cost as one row, with a progress bar for the time left in the
 * maintenance cycle. Each cost item is tinted by whether the current location's global storage can
 * pay it. Init sets up two Rx subscriptions, one on the time left and one on storage replacements,
 * and OnInspectorClose clears both. Each Init should therefore be paired with a close before the
 * widget is reused.
 */
using System.Collections.Generic;
using CALLENEX.UI;
using CALLENEX.Data;
using UniRx;
using UnityEngine;

public class UIMaintenanceInspectorWidget : UIBaseInspectorWidget
{
    [SerializeField] private GraphData _graphData;

    [Header("Maintenance Widget")] [SerializeField]
    private UIRecipesRow _recipesRow = null;

    private List<UIStuffShort> _costsList = new List<UIStuffShort>();

    private readonly CompositeDisposable _maintenanceProgressObsrv = new CompositeDisposable();
    private readonly CompositeDisposable _storageStorageObsrv = new CompositeDisposable();
    private BaseConstruction _baseConstruction;

    public override void Init(BaseConstruction baseConstruction)
    {
        // Returning before base.Init means ShowWidget is not called and nothing is subscribed when
        // there is no maintenance cost.
        if (baseConstruction.Config.MaintenanceCost.Count == 0) return;

        _baseConstruction = baseConstruction;
        _costsList = _recipesRow.Init(_baseConstruction.Config);

        _baseConstruction.MaintenanceTimeLeft
            .ObserveEveryValueChanged(x => x.Value)
            .SubscribeWithState(DataManager.GraphData.BaseMaintenanceTime, (timeLeft, cycle) =>
            {
                // Fraction of the cycle still left: 30 of 120 seconds gives 0.25, and Clamp01
                // keeps out-of-cycle values within the slider range.
                _recipesRow.SetProgress(Mathf.Clamp01(timeLeft / cycle));
            })
            .AddTo(_maintenanceProgressObsrv);

        // Runs once now so the colours are right before the first storage change arrives.
        HandleMaintenanceAvailability();
        // Only replacements of entries in the current location's storage trigger a recheck.
        _graphData.GlobalStuffStorage[_graphData.CurrentLocation.ID]
            .ObserveReplace()
            .Subscribe(x =>
            {
                HandleMaintenanceAvailability();
            })
            .AddTo(_storageStorageObsrv);

        base.Init(_baseConstruction);
    }

    private void HandleMaintenanceAvailability()
    {
        foreach (var costRow in _costsList)
        {
            var color = ColorHelper.LightUIColor;
            // Items stay the light colour unless the construction is stopped for lack of
            // maintenance; only then is each item checked against storage.
            if (_baseConstruction.ProductionStatus == ProductionStatusType.NoMaintenance)
            {
                var stuffCost = _baseConstruction.Config.MaintenanceCost.Find(i => i.Stuff == costRow.SType);
                color = _graphData.IsGlobalStuffEnough(_graphData.CurrentLocation, stuffCost)
                    ? ColorHelper.LightUIColor
                    : ColorHelper.NegativeUIColor;
            }

            costRow.SetColor(color);
        }
    }

    public override void OnInspectorClose()
    {
        // Clear disposes the subscriptions but leaves the containers usable for the next Init.
        _maintenanceProgressObsrv?.Clear();
        _storageStorageObsrv?.Clear();
        base.OnInspectorClose();
    }
}
