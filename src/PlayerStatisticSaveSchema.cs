/*
 * Saved player counters for resources, links and nodes, plus first-launch time and time spent.
 */
using System;

public class PlayerStatisticSaveSchema : BaseGraphSaveSchema
{
    public int ResourcesExtracted;
    public int LinksCreated;
    public int NodesBuilt;
    public int NodesDestroyed;
    public DateTime SessionFirstLaunch;
    public int SessionSpendTime;
}
