/*
 * Wraps an optional Action as a command that invokes it once and reports completion straight away.
 */
using System;
using Tokyo.Command;

public class CallbackCommand : BaseCommand
{
    private Action Callback;

    public CallbackCommand(Action callback)
    {
        Callback = callback;
    }

    protected override void ExecInternal()
    {
        // A null callback is skipped, and the command still completes.
        Callback?.Invoke();
        NotifyComplete();
    }
}
