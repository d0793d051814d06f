/*
 * Immutable JSON form of a Vector3Int that keeps only x and y.
 */
using Newtonsoft.Json;
using UnityEngine;

public class Vector3IntSaveSchema
{
    public readonly int X;
    public readonly int Y;

    [JsonConstructor]
    public Vector3IntSaveSchema(int x, int y)
    {
        X = x;
        Y = y;
    }

    public Vector3IntSaveSchema(Vector3Int v)
    {
        X = v.x;
        Y = v.y;
    }

    /// <summary>
    /// z comes back as 0, so (3, 4, 7) is saved as (3, 4) and loads as (3, 4, 0).
    /// </summary>
    public Vector3Int ToVector3Int() => new Vector3Int(X, Y, 0);
}
