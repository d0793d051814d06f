/*
 * Data for one end-game message step: a location, start and end positions and a duration. An asset
 * named "Step1" gets the ID "term.step1" and the localisation term "Terms/term.step1".
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = nameof(EndGameMessageStepData),
    menuName = "CALLENEX/Data/EndGameMessageStepData",
    order = 13)]
public class EndGameMessageStepData : BaseDataSO
{
    [field: SerializeField] public LocationData Location { get; private set; }
    [field: SerializeField] public Vector2 FromPosition { get; private set; }
    [field: SerializeField] public Vector2 ToPosition { get; private set; }
    [field: SerializeField] public float Duration { get; private set; }

    public override void OnValidate()
    {
        ID = $"term.{name.ToLower()}";
    }

    public override string LocTerm() => $"Terms/{ID}";
}
