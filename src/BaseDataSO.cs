/*
 * Base for data assets: a string ID, a localisation term that is empty unless overridden, and an
 * OnValidate hook in which subclasses rebuild ID from the asset name.
 */
using UnityEngine;

public class BaseDataSO : ScriptableObject
{
    public string ID;

    public virtual string LocTerm() => string.Empty;

    public virtual void OnValidate()
    {
    }
}
