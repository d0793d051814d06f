/*
 * Builds a schema of the constructions in the current location that can supply a chosen
 * construction, shown as rows of grouped buttons joined by arrows. Show hides the canvas group and
 * starts a coroutine that waits until the end of the frame. The coroutine then builds a supplier
 * tree limited by depth and flattens it into one list of groups per level. It drops levels that
 * hold only null markers and reverses the levels so the deepest suppliers come first. Rows are
 * rendered before arrows because arrow placement reads the buttons that row rendering records in
 * _spawnedButtons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIBuildMenuSchema : MonoBehaviour
    {
        [SerializeField] private GraphData _graphData;
        [Space]
        [SerializeField] private Transform _rowsContainer;
        [SerializeField] private Transform _arrowsContainer;
        [SerializeField] private CanvasGroup _canvasGroup;
        
        /// <summary>
        /// Filled by RenderSchema and read by RenderArrows; it is cleared at each render so arrows
        /// only match buttons from the current schema.
        /// </summary>
        private readonly List<UIBuildMenuButton> _spawnedButtons = new List<UIBuildMenuButton>();
        private UIBuildMenu _uiBuildMenu;

        public void Show(UIBuildMenu uiBuildMenu, ConstructionData chainResultConfig, int treeDepth)
        {
            _uiBuildMenu = uiBuildMenu;
            // The schema stays invisible and unclickable until DelayedShow has rendered rows and
            // arrows.
            _canvasGroup.interactable = false;
            _canvasGroup.alpha = 0;
            // The coroutine is owned by the UIManager, so this object's own active state does not
            // stop it.
            ServiceLocator.Current.Get<UIManager>().StartCoroutine(DelayedShow(chainResultConfig, treeDepth));
        }

        private IEnumerator DelayedShow(ConstructionData chainResultConfig, int treeDepth)
        {
            yield return new WaitForEndOfFrame();
            
            var arrowPairs = new List<ArrowPair>();
            // Get construction tree
            var constructionsTree = GenerateConstructionsTree(chainResultConfig, null, treeDepth);
            
            // Shape is level, then group, then construction; level 0 holds one group with just the
            // root. E.g. root R fed by A and B on different input types, treeDepth 2: flattening
            // adds level 1 as [[A],[B]] with arrow pairs (R,A) and (R,B), giving
            // [[[R]],[[A],[B]]], which is reversed to [[[A],[B]],[[R]]].
            var convertedList = new List<List<List<ConstructionData>>> {new List<List<ConstructionData>>{new List<ConstructionData> { constructionsTree.Construction } } };
            ConvertToFlatList(treeDepth, constructionsTree, 1, convertedList, arrowPairs);
            
            // Remove empty list
            foreach (var constructionDataList in convertedList.ToList())
            {
                // Looping over a ToList copy lets levels be removed mid-loop; a level made only of
                // null markers from leaf nodes is dropped, while mixed levels keep their nulls.
                if (constructionDataList.All(i => i == null))
                {
                    convertedList.Remove(constructionDataList);
                }
            }
            // After reversing, the chosen construction's row is rendered last.
            convertedList.Reverse();
            
            RenderSchema(_uiBuildMenu, convertedList);
            RenderArrows(arrowPairs);
            _canvasGroup.interactable = true;
            _canvasGroup.alpha = 1;
        }

        private void RenderSchema(UIBuildMenu uiBuildMenu, List<List<List<ConstructionData>>> convertedList)
        {
            _spawnedButtons.Clear();
            CollectionInstantiate.Update<List<List<ConstructionData>>, Transform>(_rowsContainer, convertedList, (rowData, row) =>
            {
                CollectionInstantiate.Update<List<ConstructionData>, UIBuildMenuButton>(row, rowData, (model, view) =>
                {
                    // Init may return null, in which case no button is recorded and no arrow can
                    // attach to it.
                    var button = view.Init(uiBuildMenu, model);
                    if (button != null) _spawnedButtons.Add(button);
                });
            });
            // Forces layout now so button positions are final before RenderArrows reads their
            // world positions.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rowsContainer as RectTransform); 
        }

        private void RenderArrows(List<ArrowPair> arrowPairs)
        {
            CollectionInstantiate.Update<ArrowPair, Transform>(_arrowsContainer, arrowPairs, (arrowPair, arrow) =>
            {
                // An arrow is drawn only when exactly two spawned buttons show the pair's
                // constructions; a construction on several buttons, or one with no button, hides
                // the arrow. FindAll keeps spawn order, so when the two buttons sit on different
                // levels, index 0 is from the deeper level.
                var spawnedButtons = _spawnedButtons.FindAll(i => arrowPair.Constructions.Contains(i.CurrentConstruction));
                if (spawnedButtons.Count != 2)
                {
                    arrow.gameObject.SetActive(false);
                    return;
                }

                var buttonUI = spawnedButtons[0].GetComponent<RectTransform>();
                var worldCorners = new Vector3[4];
                buttonUI.GetWorldCorners(worldCorners);
                // Half the button's world width, from the bottom-left and bottom-right corners;
                // e.g. x 100 and 260 give 80.
                var offset = (worldCorners[3].x - worldCorners[0].x) / 2;

                // pos1 is the first button's right edge and pos2 the second's left edge; the arrow
                // sits at their midpoint, and its right axis points at pos2.
                var pos1 = new Vector2(spawnedButtons[0].transform.position.x + offset, spawnedButtons[0].transform.position.y);
                var pos2 = new Vector2(spawnedButtons[1].transform.position.x - offset, spawnedButtons[1].transform.position.y);
                var arrowPosition = (pos1 + pos2) / 2;

                arrow.position = arrowPosition;
                arrow.right = ((Vector3)pos2 - arrow.position).normalized;
            });
        }
        
        /// <summary>
        /// Recursively gathers every non-gameplay construction in the current location that outputs
        /// one of this construction's input types, down to the levels that the schema shows, so a
        /// loop in the recipes ends there too.
        /// </summary>
        private ConstructionTree GenerateConstructionsTree(ConstructionData constructionConfig, StuffType outStuffType, int treeDepth)
        {
            var constructionTree = new ConstructionTree
            {
                Construction = constructionConfig,
                OutStuffType = outStuffType
            };
            // treeDepth counts levels including this node, so 1 yields a leaf and 3 yields
            // children and grandchildren.
            if (treeDepth <= 1) return constructionTree;
            foreach (var pinIn in constructionConfig.PinsIn.Where(i => i.StuffType != DataManager.StuffTypes.Any))
            {
                // Suppliers are matched per input pin, so a construction whose outputs cover two
                // input types appears twice, once under each OutStuffType.
                var constructions = DataManager.DataStorage.Constructions
                    .FindAll(i => !i.IsGameplayNode && i.PinsOut.Any(p => p.StuffType == pinIn.StuffType))
                    .FindAll(i => _graphData.CurrentLocation.GetLocationConstructions().Contains(i));
                    
                foreach (var c in constructions)
                {
                    // Passing the pin's type lets ConvertToFlatList group suppliers by the input
                    // they feed.
                    var tree = GenerateConstructionsTree(c, pinIn.StuffType, treeDepth - 1);
                    constructionTree.ChildConstructions.Add(tree);
                }
            }

            return constructionTree;
        }

        /// <summary>
        /// Walks the tree depth-first, appending to rootList[depth] the children of every node at
        /// depth-1 and recording a parent-child ArrowPair for each edge.
        /// </summary>
        private void ConvertToFlatList(int maxDepth, ConstructionTree constructionTree, int depth, List<List<List<ConstructionData>>> rootList, List<ArrowPair> arrowPairs)
        {
            // With maxDepth 3, only depths 1 and 2 are filled, matching the levels
            // GenerateConstructionsTree builds.
            if (depth > maxDepth - 1) return;
            // Depth only grows by one per call, so at most one level is ever missing here.
            if (rootList.Count - 1 < depth) rootList.Add(new List<List<ConstructionData>>());
            if (constructionTree.ChildConstructions.Count == 0)
            {
                // A node with no suppliers leaves a null marker where its children would go.
                rootList[depth].Add(null);
                return;
            }

            foreach (var child in constructionTree.ChildConstructions)
            {
                var arrowPair = new ArrowPair();
                arrowPair.Constructions.Add(constructionTree.Construction);
                arrowPair.Constructions.Add(child.Construction);
                
                arrowPairs.Add(arrowPair);
            }
            
            // Children feeding the same input type share one group, and so one button.
            var childrenConstructions = constructionTree.ChildConstructions
                .GroupBy(i => i.OutStuffType)
                .ToDictionary(x => x.Key, x => x.ToList());
            
            foreach (var childrenGroup in childrenConstructions)
            {
                // A level gathers groups from every parent at the level above, in traversal order.
                rootList[depth].Add(childrenGroup.Value.Select(i => i.Construction).ToList());
                
                foreach (var childConstruction in childrenGroup.Value)
                {
                    ConvertToFlatList(maxDepth, childConstruction, depth + 1, rootList, arrowPairs);
                }
            }
        }

        /// <summary>
        /// Returns the direct suppliers of config with the same filters as the tree, flattened; a
        /// supplier matching several input pins is listed once per pin.
        /// </summary>
        private List<ConstructionData> GetNestedConstructions(ConstructionData config)
        {
            var resultList = new List<ConstructionData>();
            foreach (var pinIn in config.PinsIn)
            {
                if (pinIn.StuffType == DataManager.StuffTypes.Any) continue;
                var constructions = DataManager.DataStorage.Constructions.FindAll(i => !i.IsGameplayNode && i.PinsOut.Any(p => p.StuffType == pinIn.StuffType));
                var filteredConstructions = constructions.FindAll(i => _graphData.CurrentLocation.GetLocationConstructions().Contains(i));
                resultList.AddRange(filteredConstructions);
            }

            return resultList;
        }

        private class ConstructionTree
        {
            public ConstructionData Construction;
            /// <summary>
            /// The input type of the parent that this node supplies; null at the root.
            /// </summary>
            public StuffType OutStuffType;
            public readonly List<ConstructionTree> ChildConstructions = new List<ConstructionTree>();
        }
        
        private class ArrowPair
        {
            /// <summary>
            /// Parent first, then child; arrows find their buttons by these constructions.
            /// </summary>
            public readonly List<ConstructionData> Constructions = new List<ConstructionData>();
        }
    }
}
