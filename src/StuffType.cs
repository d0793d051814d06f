/*
 * Stuff asset with a category; an asset named "Ore" gets the ID "stuff.ore" and the localisation
 * term "Stuff/stuff.ore".
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = nameof(StuffType),
    menuName = "CALLENEX/Data/StuffType",
    order = 3)]
public class StuffType : BaseDataSO
{
    [field: SerializeField] public CategoryType Category { get; private set; }

    public override void OnValidate()
    {
        ID = $"stuff.{name.ToLower()}";
    }

    public override string LocTerm() => $"Stuff/{ID}";
}
