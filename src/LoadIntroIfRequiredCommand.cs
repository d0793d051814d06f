/*
 * Chooses between two prebuilt commands. On a fresh start it runs the intro queue, otherwise the
 * fade-out command, and it completes when the chosen one does.
 */
using Tokyo.Command;

public class LoadIntroIfRequiredCommand : BaseCommand
{
    private readonly BaseCommand _introQueueCommand;
    private readonly BaseCommand _fadeOutCommand;

    public LoadIntroIfRequiredCommand(BaseCommand introQueueCommand, BaseCommand fadeOutCommand)
    {
        _introQueueCommand = introQueueCommand;
        _fadeOutCommand = fadeOutCommand;
    }

    protected override void ExecInternal()
    {
        // Only one branch runs per execution, so the other command is never executed.
        if (SaveManager.IsFreshStart)
        {
            _introQueueCommand.AddCompleteHandler(_ =>
            {
                NotifyComplete();
            });
            _introQueueCommand.Execute();
        }
        else
        {
            _fadeOutCommand.AddCompleteHandler(_ =>
            {
                NotifyComplete();
            });
            _fadeOutCommand.Execute();
        }
    }
}
