/*
 * Link objective whose two end nodes are looked up from the graph data by construction type when
 * its quest starts. The start handler runs Setup before the base fade-in. Setup in turn calls this
 * SetNodesSources, which picks for each side either the most recently created node of that type or
 * the node of that type nearest to this object.
 */
using System.Linq;
using CALLENEX.Quests;
using UnityEngine;

namespace CALLENEX.Graph
{
    public class DynamicLinkObjective : LinkObjective
    {
        [Header("DynamicLinkObjective")]
        [SerializeField] private ConstructionData _leftNodeType = default;
        [SerializeField] private ConstructionData _rightNodeType = default;
        [SerializeField] private bool _isNearestLeftNode = false;
        [SerializeField] private bool _isNearestRightNode = false;

        protected override void OnQuestStarted(QuestDataSO quest)
        {
            // Runs first so the link is already placed when the base handler activates the object.
            Setup();

            base.OnQuestStarted(quest);
        }

        protected override void SetNodesSources()
        {
            //Left
            BaseNode foundLeftNode = FindTargetNode(_leftNodeType, _isNearestLeftNode);
            // When nothing is found, the side keeps its earlier values. If those are still null,
            // LinkObjective.Setup returns without drawing.
            if (foundLeftNode != null)
            {
                _leftNodeTransform = foundLeftNode.transform;
                _leftNodeConfig = foundLeftNode.Construction.Config;
            }

            //Right
            BaseNode foundRightNode = FindTargetNode(_rightNodeType, _isNearestRightNode);
            if (foundRightNode != null)
            {
                _rightNodeTransform = foundRightNode.transform;
                _rightNodeConfig = foundRightNode.Construction.Config;
            }
        }

        private BaseNode FindTargetNode(ConstructionData constructionType, bool isNearestNode)
        {
            if (!isNearestNode)
            {
                return DataManager.GraphData.GetLastCreatedNode(constructionType);
            }
            else
            {
                var nodesByType = DataManager.GraphData.GetNodesByConstructionType(constructionType);
                // Only the nearest-node path reports an empty result. The last-created path
                // returns whatever GetLastCreatedNode gives.
                if (nodesByType.Count == 0)
                {
                    Debug.LogError($"DynamicLinkObjective>Error: Cant find {constructionType} node");
                    return null;
                }
                // Distance is measured from this object's position before Setup moves it to the
                // midpoint of the nodes. Because OrderBy is stable, the earlier node in the list
                // wins a tie.
                return nodesByType
                    .OrderBy(i => Vector3.Distance(i.transform.position, transform.position)).First();
            }
        }
    }
}
