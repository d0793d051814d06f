/// <summary>
/// Saved link between two nodes by ID, with a stuff type ID, progress and payment flag.
/// </summary>
public class LinkSaveSchema : BaseGraphSaveSchema
{
    public string InNodeID;
    public string OutNodeID;
    public string StuffTypeID;
    public float FollowerProgress;
    public bool IsPaidOff;
}
