/*
 * Game speed option with a speed ratio and an icon; its ID is "gamespeedstatus." plus the
 * lowercased asset name, and it keeps the base LocTerm, which is empty.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "GameSpeedStatus",
    menuName = "CALLENEX/Data/GameSpeedStatusType",
    order = 10)]
public class GameSpeedStatusType : BaseDataSO
{
    
    [field: SerializeField] public float SpeedRatio { get; private set; }
    [field: SerializeField] public Sprite Icon { get; private set; }

    public override void OnValidate()
    {
        ID = $"gamespeedstatus.{name.ToLower()}";
    }
}
