/// <summary>
/// Marks the services that are registered in ServiceLocator.
/// </summary>
public interface IMPTService
{
}
