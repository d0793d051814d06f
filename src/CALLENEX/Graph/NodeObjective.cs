/*
 * Outline of a node that is still to be built, sized from its ConstructionData. Setup fits the
 * collider, content container and title to a box whose origin is its top-left corner, then
 * rewrites eight points of a sprite-shape spline into a rectangle with rounded corners. OnEnable
 * refreshes the title's localisation term. The fade draws the outline at the given alpha and the
 * title and construction sprite at half of it. CheckFullOverlap tells whether a real node has the
 * same config at exactly this position.
 */
using I2.Loc;
using TMPro;
using Tokyo.Command;
using UnityEngine;
using UnityEngine.U2D;

namespace CALLENEX.Graph
{
    public class NodeObjective : BaseObjectiveEntity
    {
        [Header("NodeObjective")]
        [SerializeField] private ConstructionData _nodeConfig = default;
        [SerializeField] private BoxCollider2D _collider = default;
        [Space]
        [SerializeField] private SpriteShapeController _sh = default;
        [SerializeField] private SpriteShapeRenderer _sr = default;
        [SerializeField] private Transform _container = default;
        [SerializeField] private SpriteRenderer _constructionSR = default;
        [Header("Title")]
        [SerializeField] private TextMeshPro _title = default;
        [SerializeField] private Localize _titleLocalize = default;
        [SerializeField] private RectTransform _titleRect = default;

        public ConstructionData NodeConfig => _nodeConfig;

        private readonly Collider2D[] _overlapCollisions = new Collider2D[4];
        private const float RADIUS = 0.5f;
        private const float LEFT_RIGHT_OFFSET = 0.03f;
        private const float BOTTOM_OFFSET = 0.08f;
        private const float ANIMATION_LENGTH = 0.35f;
        private Tokyo.TokyoLerp _animationLerp;

        private void OnEnable()
        {
            _titleLocalize.Term = _nodeConfig.LocTerm();
        }

        public override void Setup()
        {
            if (_nodeConfig == null)
                return;

            // Example: NodeSize (4, 3) gives halfW 2 and halfH 1.5. The collider is then 4 by 3
            // with offset (2, -1.5), covering x 0 to 4 and y -3 to 0, so the object's origin is
            // the box's top-left corner.
            float halfW = _nodeConfig.NodeSize.x / 2;
            float halfH = _nodeConfig.NodeSize.y / 2;

            _collider.size = _nodeConfig.NodeSize;
            _collider.offset = new Vector2(halfW, -halfH);

            // The content container is placed at the centre of the box.
            _container.localPosition = new Vector3(halfW, -halfH);

            _titleLocalize.Term = _nodeConfig.LocTerm();
            _titleRect.anchoredPosition = new Vector2(0, -halfH);

            // The border runs clockwise from the top-right, centred on the shape's own origin.
            // Corners are cut back by RADIUS, the sides are pulled in by LEFT_RIGHT_OFFSET, and
            // the bottom edge is raised by BOTTOM_OFFSET, while the top edge keeps the full half
            // height.
            Vector3 borderP0 = new Vector3(halfW - RADIUS, halfH);
            Vector3 borderP1 = new Vector3(halfW - LEFT_RIGHT_OFFSET, halfH - RADIUS);
            Vector3 borderP2 = new Vector3(halfW - LEFT_RIGHT_OFFSET, -halfH + RADIUS);
            Vector3 borderP3 = new Vector3(halfW - RADIUS, -halfH + BOTTOM_OFFSET);
            Vector3 borderP4 = new Vector3(-halfW + RADIUS, -halfH + BOTTOM_OFFSET);
            Vector3 borderP5 = new Vector3(-halfW + LEFT_RIGHT_OFFSET, -halfH + RADIUS);
            Vector3 borderP6 = new Vector3(-halfW + LEFT_RIGHT_OFFSET, halfH - RADIUS);
            Vector3 borderP7 = new Vector3(-halfW + RADIUS, halfH);

            // The tangents are fixed sizes that do not depend on the node size. Top and bottom
            // points get horizontal tangents and side points get vertical ones, each pointing
            // along the clockwise direction of travel.
            Vector3 center1 = new Vector3(-0.25f, 0);
            Vector3 center2 = new Vector3(0.25f, 0);
            Vector3 center3 = new Vector3(0, 0.5f);
            Vector3 center4 = new Vector3(0, -0.375f);

            Vector3 tangentRight1 = new Vector3(0.25f, 0);
            Vector3 tangentLeft1 = new Vector3(-0.25f, 0);
            Vector3 tangentRight2 = new Vector3(0, -0.375f);
            Vector3 tangentLeft2 = new Vector3(0, 0.5f);

            SetPointParam(0, borderP0, center1, center2);
            SetPointParam(1, borderP1, center3, center4);
            SetPointParam(2, borderP2, center3, center4);
            SetPointParam(3, borderP3, tangentRight1, tangentLeft1);
            SetPointParam(4, borderP4, tangentRight1, tangentLeft1);
            SetPointParam(5, borderP5, tangentRight2, tangentLeft2);
            SetPointParam(6, borderP6, tangentRight2, tangentLeft2);
            SetPointParam(7, borderP7, center1, center2);
        }

        /// <summary>
        /// Point idx must already exist on the spline, because the spline's positions are set here,
        /// not added.
        /// </summary>
        private void SetPointParam(int idx, Vector3 pos, Vector3 leftTangent, Vector3 rightTangent)
        {
            _sh.spline.SetPosition(idx, pos);
            _sh.spline.SetLeftTangent(idx, leftTangent);
            _sh.spline.SetRightTangent(idx, rightTangent);
        }

        public override Object[] GetChangedObjects()
        {
            return new Object[] { _sh, _container, _title, _titleRect };
        }

        protected override void SetRenderersAlpha(float alpha)
        {
            // The title and construction sprite use half of the outline's alpha.
            _title.alpha = alpha / 2;
            Color c0 = _constructionSR.color;
            c0.a = alpha / 2f;
            _constructionSR.color = c0;

            Color c1 = _sr.color;
            c1.a = alpha;
            _sr.color = c1;
        }

        public bool CheckFullOverlap(BaseNode node)
        {
            // Config is compared by reference. Vector3.Equals compares the components exactly,
            // unlike Unity's approximate ==, so a node offset by any amount is not counted.
            return node.Construction.Config == NodeConfig && node.transform.position.Equals(this.transform.position);
        }
    }
}
