/*
 * Gives each visible node its own stencil ID so its production-status icons are masked only by
 * that node's own mask. IDs come from a static pool shared by every node; an ID is taken when the
 * node becomes visible and returned when it becomes invisible.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Graph;
using UnityEngine;

public class NodeStencilHandler : MonoBehaviour
{
    private const string STENCIL_ID_SHADER_NAME = "_StencilID";
    private const int DEFAULT_STENCIL_ID = 0;

    [SerializeField] private SpriteRenderer _productionStatusMaskRenderer;
    [SerializeField] private SpriteRenderer _noResourcesProductionStatus;
    [SerializeField] private SpriteRenderer _noMaintenanceProductionStatus;
    [SerializeField] private SpriteRenderer _pauseProductionStatus;

    /// <summary>
    /// Holds the 250 IDs from 3 to 252. When the pool is empty, nothing is assigned and the field
    /// keeps 0, so nothing is returned later.
    /// </summary>
    private static readonly List<int> _freeStencilIndices = Enumerable.Range(3, 250).ToList();
    private int _currentStencilIndex;

    private void OnBecameVisible()
    {
        if (_freeStencilIndices.Count == 0) return;
        _currentStencilIndex = _freeStencilIndices.First();
        // Reading .material gives each renderer its own material instance, so setting the ID does
        // not change other nodes.
        _productionStatusMaskRenderer.material.SetInt(STENCIL_ID_SHADER_NAME, _currentStencilIndex);
        _noResourcesProductionStatus.material.SetInt(STENCIL_ID_SHADER_NAME, _currentStencilIndex);
        _noMaintenanceProductionStatus.material.SetInt(STENCIL_ID_SHADER_NAME, _currentStencilIndex);
        _pauseProductionStatus.material.SetInt(STENCIL_ID_SHADER_NAME, _currentStencilIndex);
        _freeStencilIndices.Remove(_currentStencilIndex);
    }
    
    private void OnBecameInvisible()
    {
        // Only a taken ID goes back to the pool, and the field is reset so it goes back once.
        var isOutOfList = _currentStencilIndex != DEFAULT_STENCIL_ID;
        if (isOutOfList) _freeStencilIndices.Add(_currentStencilIndex);
        _currentStencilIndex = DEFAULT_STENCIL_ID;
    }
}
