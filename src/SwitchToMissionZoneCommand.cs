/*
 * Moves the camera to a location. It disables the confiner and saves the camera position of the
 * location being left. It then jumps to the target's remembered position, makes the target current
 * and confines the camera to its collider. A null target re-applies the current location.
 */
using Tokyo.Command;
using UnityEngine;

public class SwitchToMissionZoneCommand : BaseCommand
{
    private readonly LocationData _targetLocation;
    private readonly CameraManager _cameraManager;

    public SwitchToMissionZoneCommand(CameraManager cameraManager, LocationData targetLocation = null)
    {
        _targetLocation = targetLocation;
        _cameraManager = cameraManager;
    }

    protected override void ExecInternal()
    {
        _cameraManager.DisableConfiner();

        var graphManager = GraphManager.Instance();

        var currentLocation = DataManager.GraphData.CurrentLocation;
        var nextZone = _targetLocation != null ? _targetLocation : currentLocation;

        Debug.Log($"[CALLENEX] Switch location from {currentLocation.ID} to {nextZone.ID}");

        // The position is saved only when actually leaving a different location, compared by
        // reference.
        if (currentLocation != nextZone)
        {
            graphManager.SetLastLocationCameraPosition(currentLocation.ID, _cameraManager.VirtualCameraPosition);
        }

        var nextPosition = graphManager.GetLastZoneCameraPosition(nextZone);

        _cameraManager.SetCameraPosition(nextPosition);
        // The location is made current before the confiner is set, so GetCurrentLocationCollider
        // returns the new location's collider.
        graphManager.SetCurrentLocation(nextZone);
        _cameraManager.SetConfiner(graphManager.GetCurrentLocationCollider());

        NotifyComplete();
    }
}
