/*
 * Saves the last active mission and camera positions keyed by string; the dictionary field cannot
 * be reassigned.
 */
using System.Collections.Generic;

public class MissionsSchema : BaseGraphSaveSchema
{
    public string LastActiveMission;
    public readonly Dictionary<string, Vector2SaveSchema> LastMissionsCameraPositions = new Dictionary<string, Vector2SaveSchema>();
}
