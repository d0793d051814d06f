/*
 * Immutable JSON form of a Vector2: the JSON constructor's x and y fill X and Y, and ToVector2
 * rebuilds the vector.
 */
using Newtonsoft.Json;
using UnityEngine;

public class Vector2SaveSchema
{
    public readonly float X;
    public readonly float Y;
    
    [JsonConstructor]
    public Vector2SaveSchema(float x, float y)
    {
        X = x;
        Y = y;
    }
    
    public Vector2SaveSchema(Vector2 vector)
    {
        X = vector.x;
        Y = vector.y;
    }
    
    public Vector2 ToVector2() => new Vector2(X, Y);
}
