/*
 * Saves a resource zone's tiles as x, y pairs.
 */
using System.Collections.Generic;

public class ResourceZoneSaveSchema : BaseGraphSaveSchema
{
    public readonly List<Vector3IntSaveSchema> Tiles = new List<Vector3IntSaveSchema>();
}
