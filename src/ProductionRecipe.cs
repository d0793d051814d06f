/*
 * A production recipe given as input and output cost lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class ProductionRecipe
{
    public List<CostElement> Out = new List<CostElement>();
    public List<CostElement> In = new List<CostElement>();
    /// <summary>
    /// All is true for an empty list, so a recipe with no outputs counts as renovation, as does one
    /// where every output has null Stuff.
    /// </summary>
    public bool IsRenovation => Out.All(i => i.Stuff == null);
}
