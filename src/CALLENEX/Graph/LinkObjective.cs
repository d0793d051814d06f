/*
 * Draws a two-point spline from an output pin of a left node to an input pin of a right node.
 * Setup takes the node transforms and configs from SetNodesSources, which subclasses override, and
 * puts this object midway between the nodes. It then chooses a stuff type shared by both nodes,
 * converts those pins to world positions, lets SplineHelper set the tangents and sample rate, and
 * trims both ends of the renderer. The fade changes the alpha of the material's dotted colour.
 */
using Dreamteck.Splines;
using UnityEngine;

namespace CALLENEX.Graph
{
    public class LinkObjective : BaseObjectiveEntity
    {
        [Header("LinkObjective")]
        [SerializeField] private SplineComputer _computer = default;
        [SerializeField] private SplineRenderer _renderer = default;
        [SerializeField] private MeshRenderer _meshRenderer = default;

        protected Transform _leftNodeTransform = default;
        protected Transform _rightNodeTransform = default;
        protected ConstructionData _leftNodeConfig = default;
        protected ConstructionData _rightNodeConfig = default;

        public override void Setup()
        {
            SetNodesSources();

            // If any source is missing, the spline is left as it was.
            if (_leftNodeTransform == null || _rightNodeTransform == null || _leftNodeConfig == null || _rightNodeConfig == null)
                return;

            transform.position = (_leftNodeTransform.position + _rightNodeTransform.position) / 2;

            SplinePoint p0 = _computer.GetPoint(0);
            SplinePoint p1 = _computer.GetPoint(1);

            // Left output pins are checked in order, and the first one whose stuff type matches
            // any right input pin decides. If none matches, this stays null, and the index
            // searches below then match only pins with a null stuff type.
            StuffType commonStuffType = null;
            foreach (var item in _leftNodeConfig.PinsOut)
            {
                var rightPinConfig = _rightNodeConfig.PinsIn.Find(i => i.StuffType == item.StuffType);
                if (rightPinConfig != null)
                {
                    commonStuffType = rightPinConfig.StuffType;
                    break;
                }
            }

            var leftPinIdx = _leftNodeConfig.PinsOut.FindIndex(i => i.StuffType == commonStuffType);
            var rightPinIdx = _rightNodeConfig.PinsIn.FindIndex(i => i.StuffType == commonStuffType);

            // A result of -1 means no match, and pin 0 is used instead. For example, with left
            // outputs [A, B] and right inputs [C, B], B is chosen, giving index 1 on both sides.
            leftPinIdx = leftPinIdx == -1 ? 0 : leftPinIdx;
            rightPinIdx = rightPinIdx == -1 ? 0 : rightPinIdx;

            Vector2 leftNodePoint = NodeHelper.GetPinNodePosition(PinType.Out, leftPinIdx, _leftNodeConfig.NodeSize.x);
            Vector2 rightNodePoint = NodeHelper.GetPinNodePosition(PinType.In, rightPinIdx, _rightNodeConfig.NodeSize.x);

            // Pin positions are local to each node, so they are converted to world space to match
            // the World space used by SetPoint.
            p0.SetPosition(_leftNodeTransform.TransformPoint(leftNodePoint));
            p1.SetPosition(_rightNodeTransform.TransformPoint(rightNodePoint));

            _computer.SetPoint(0, p0, SplineComputer.Space.World);
            _computer.SetPoint(1, p1, SplineComputer.Space.World);

            // UpdateTangents reads points 0 and 1 back from the computer, so it has to run after
            // both SetPoint calls.
            SplineHelper.UpdateTangents(_computer);

            const float CLIP_OFFSET = 1f;
            // For example, a length of 10 gives the range (0.05, 0.95), which hides half a unit at
            // each end of the link.
            Vector2 clipRange = SplineHelper.GetClipRangeByOffset(_computer.CalculateLength(), CLIP_OFFSET);
            _renderer.SetClipRange(clipRange.x, clipRange.y);
            _renderer.RebuildImmediate();
        }

        protected virtual void SetNodesSources() { }

        public override Object[] GetChangedObjects()
        {
            return new Object[] { transform, _computer, _renderer };
        }

        protected override void SetRenderersAlpha(float alpha)
        {
            Color newColor = _meshRenderer.material.GetColor("_DottedColor");
            // The alpha is halved, so a fully shown link is drawn at half opacity.
            newColor.a = alpha / 2;
            _meshRenderer.material.SetColor("_DottedColor", newColor);
        }
    }
}
