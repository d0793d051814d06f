/*
 * Sets the input block to the flag given at construction and completes at once, so blocking can be
 * queued.
 */
using Tokyo.Command;

public class SetInputBlockCommand : BaseCommand
{
    private readonly bool _isBlocked;

    public SetInputBlockCommand(bool isBlocked)
    {
        _isBlocked = isBlocked;
    }

    protected override void ExecInternal()
    {
        InputManager.BlockInput(_isBlocked);
        NotifyComplete();
    }
}
