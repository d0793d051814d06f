/*
 * Keeps running counters for extracted resources, created links, built and destroyed nodes, plus
 * session start and accumulated play time. GetAsText turns them into strings for end-game message
 * steps, and ToSaveSchema/ApplySave move them to and from PlayerStatisticSaveSchema, with
 * ApplySave overwriting every saved field.
 */
using System;

/// <summary>
/// Aggregator of gameplay records or analytics
/// </summary>
public class PlayerStatisticManager : IMPTService
{
    private int _resourcesExtracted;
    private int _linksCreated;
    private int _nodesBuilt;
    private int _nodesDestroyed;
    private DateTime _sessionFirstLaunch;
    private int _sessionSpendTime;
    /// <summary>
    /// Realtime mark of the last ToSaveSchema call; it starts at 0 and ApplySave leaves it alone,
    /// so the first save counts all realtime since startup.
    /// </summary>
    private float _sessionRecordedTime;

    public void ResourcesExtractedInc(int amount) =>
        _resourcesExtracted += amount;

    public void LinksCreatedInc() =>
        _linksCreated++;

    public void NodesBuiltInc() =>
        _nodesBuilt++;

    public void NodesDestroyedInc() =>
        _nodesDestroyed++;

    public void SetSessionFirstLaunch() =>
        _sessionFirstLaunch = DateTime.Now;

    public string GetAsText(string stepID)
    {
        // Each end-game step ID maps to one counter; any other ID yields an empty string.
        return stepID switch
        {
            "term.endgame.message.02" => _resourcesExtracted.ToString(),
            "term.endgame.message.03" => _linksCreated.ToString(),
            "term.endgame.message.04" => _nodesBuilt.ToString(),
            "term.endgame.message.05" => _nodesDestroyed.ToString(),
            "term.endgame.message.06" => _sessionFirstLaunch.ToShortDateString(),
            "term.endgame.message.07" => StringHelper.ParseTimeHours(_sessionSpendTime),
            _ => string.Empty
        };
    }

    public PlayerStatisticSaveSchema ToSaveSchema()
    {
        // Adds whole seconds since the last mark, then moves the mark: with a mark at 10.0 and
        // realtime 22.9, 12 seconds are added and the next call measures from 22.9.
        _sessionSpendTime += (int) (UnityEngine.Time.realtimeSinceStartup - _sessionRecordedTime);
        _sessionRecordedTime = UnityEngine.Time.realtimeSinceStartup;
        return new PlayerStatisticSaveSchema
        {
            ResourcesExtracted = _resourcesExtracted,
            LinksCreated = _linksCreated,
            NodesBuilt = _nodesBuilt,
            NodesDestroyed = _nodesDestroyed,
            SessionFirstLaunch = _sessionFirstLaunch,
            SessionSpendTime = _sessionSpendTime
        };
    }

    public void ApplySave(PlayerStatisticSaveSchema saveSchema)
    {
        _resourcesExtracted = saveSchema.ResourcesExtracted;
        _linksCreated = saveSchema.LinksCreated;
        _nodesBuilt = saveSchema.NodesBuilt;
        _nodesDestroyed = saveSchema.NodesDestroyed;
        _sessionFirstLaunch = saveSchema.SessionFirstLaunch;
        _sessionSpendTime = saveSchema.SessionSpendTime;
    }


}
