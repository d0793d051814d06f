/// <summary>
/// Save record holding a version string.
/// </summary>
public class SystemSaveSchema : BaseGraphSaveSchema
{
    public string Version;
}
