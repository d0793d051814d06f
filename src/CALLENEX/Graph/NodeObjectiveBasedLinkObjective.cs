/*
 * Link objective whose ends are two NodeObjective outlines set in the inspector, so the link joins
 * the pins of planned nodes. Both fields must be assigned, because their transforms and configs
 * are read directly.
 */
using UnityEngine;

namespace CALLENEX.Graph
{
    public class NodeObjectiveBasedLinkObjective : LinkObjective
    {
        [Header("NodeObjectiveBasedLinkObjective")]
        [SerializeField] private NodeObjective _leftNodeObjective = default;
        [SerializeField] private NodeObjective _rightNodeObjective = default;

        protected override void SetNodesSources()
        {
            _leftNodeTransform = _leftNodeObjective.transform;
            _rightNodeTransform = _rightNodeObjective.transform;
            _leftNodeConfig = _leftNodeObjective.NodeConfig;
            _rightNodeConfig = _rightNodeObjective.NodeConfig;
        }
    }
}
