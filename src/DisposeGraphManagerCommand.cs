/*
 * Disposes the GraphManager singleton, then completes at once.
 */
using Tokyo.Command;

public class DisposeGraphManagerCommand : BaseCommand
{
    protected override void ExecInternal()
    {
        var graphManager = GraphManager.Instance();
        
        graphManager.Dispose();
        
        NotifyComplete();
    }
}
