/*
 * Registers each graph entity with DataManager.GraphData in Awake, stamps its creation time, and
 * unregisters it in OnDestroy.
 */
using UnityEngine;

public class BaseGraphEntity : MonoBehaviour
{
    public string ID;
    
    public float BornTime { get; private set; }

    protected virtual void Awake()
    {
        DataManager.GraphData.AddEntity(this);
        BornTime = Time.time;
    }

    protected virtual void OnDestroy()
    {
        DataManager.GraphData.RemoveEntity(this);
    }

    public virtual void Dispose()
    {
        
    }
}
