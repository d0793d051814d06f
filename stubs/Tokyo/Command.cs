// Stand-in for the Tokyo framework's command kit (outside library, rebuilt): base command, queue, parallel group, delay.
using System;
using System.Collections.Generic;

namespace Tokyo.Command
{
    public interface ICommand
    {
        void Execute();
        void TerminateCommand();
        ICommand AddCompleteHandler(Action<ICommand> handler);
    }

    public abstract class BaseCommand : ICommand
    {
        private Action<ICommand> _completeHandlers;
        private bool _isRunning;

        // Runs the command unless it is already running; a command that completed or was terminated can run again.
        public void Execute()
        {
            if (_isRunning) return;
            _isRunning = true;
            ExecInternal();
        }

        protected abstract void ExecInternal();

        // Completion after a termination (a lerp that still ends, say) is ignored.
        protected void NotifyComplete()
        {
            if (!_isRunning) return;
            _isRunning = false;
            _completeHandlers?.Invoke(this);
        }

        public void TerminateCommand()
        {
            _isRunning = false;
            TerminateInternal();
        }

        protected virtual void TerminateInternal()
        {
        }

        public ICommand AddCompleteHandler(Action<ICommand> handler)
        {
            _completeHandlers += handler;
            return this;
        }
    }

    // Runs its commands one after another. Commands added while it runs are run after the current ones;
    // once drained it can be filled and executed again.
    public class QueueCommand : BaseCommand
    {
        private readonly List<ICommand> _commands = new List<ICommand>();
        private ICommand _current;

        public QueueCommand Add(ICommand command)
        {
            _commands.Add(command);
            command.AddCompleteHandler(OnCommandComplete);
            return this;
        }

        // The commands not yet completed, the running one first.
        public List<ICommand> GetCommandsList()
        {
            return new List<ICommand>(_commands);
        }

        protected override void ExecInternal()
        {
            RunNext();
        }

        private void RunNext()
        {
            if (_commands.Count == 0)
            {
                _current = null;
                NotifyComplete();
                return;
            }

            _current = _commands[0];
            _current.Execute();
        }

        private void OnCommandComplete(ICommand command)
        {
            if (command != _current) return;
            _commands.Remove(command);
            RunNext();
        }

        // Stops the running command and drops the pending ones.
        protected override void TerminateInternal()
        {
            var current = _current;
            _current = null;
            _commands.Clear();
            current?.TerminateCommand();
        }
    }

    // Starts all its commands at once and completes when every one of them has completed.
    public class ParallelCommand : BaseCommand
    {
        private readonly List<ICommand> _commands = new List<ICommand>();
        private readonly List<ICommand> _running = new List<ICommand>();

        public ParallelCommand Add(ICommand command)
        {
            _commands.Add(command);
            command.AddCompleteHandler(OnCommandComplete);
            return this;
        }

        protected override void ExecInternal()
        {
            if (_commands.Count == 0)
            {
                NotifyComplete();
                return;
            }

            _running.AddRange(_commands);
            foreach (var command in _commands.ToArray())
            {
                command.Execute();
            }
        }

        private void OnCommandComplete(ICommand command)
        {
            if (!_running.Remove(command)) return;
            if (_running.Count == 0) NotifyComplete();
        }

        protected override void TerminateInternal()
        {
            var running = _running.ToArray();
            _running.Clear();
            foreach (var command in running)
            {
                command.TerminateCommand();
            }
        }
    }

    // Waits the given seconds, in scaled time unless told to ignore the time scale.
    public class DelayCommand : BaseCommand
    {
        private readonly float _seconds;
        private readonly bool _isIgnoreTimescale;
        private TokyoLerp _lerp;

        public DelayCommand(float seconds, bool isIgnoreTimescale = false)
        {
            _seconds = seconds;
            _isIgnoreTimescale = isIgnoreTimescale;
        }

        protected override void ExecInternal()
        {
            _lerp = new TokyoLerp(_seconds, isIgnoreTimescale: _isIgnoreTimescale);
            _lerp.OnLerpEnd += _ => NotifyComplete();
        }

        protected override void TerminateInternal()
        {
            _lerp?.Stop();
        }
    }
}
