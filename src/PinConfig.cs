/*
 * Pin definition for a construction: pin type, stuff type, storage limit and an optional unlocking
 * quest.
 */
using System;
using CALLENEX.Quests;
using UnityEngine;

[Serializable]
public class PinConfig
{
    public PinType PinType;
    public StuffType StuffType;
    public int StorageLimit;
    public QuestDataSO UnlockByQuest;
    
    public bool IsUnlocked => UnlockByQuest == null || (UnlockByQuest != null && UnlockByQuest.IsComplete);

    /// <summary>
    /// Needed because declaring the three-argument constructor removes the implicit parameterless
    /// one.
    /// </summary>
    public PinConfig()
    {
    }

    public PinConfig(PinType pinType, StuffType stuffType, int storageLimit)
    {
        PinType = pinType;
        StuffType = stuffType;
        StorageLimit = storageLimit;
    }
}
