/*
 * Back and forward navigation history built from commands. The command showing now sits outside
 * both stacks. Going back pushes it onto the future stack and executes the top of the history
 * stack; going forward does the reverse. Inserting a new command pushes the current one into
 * history and clears the future. Every change fires HistoryUpdatedSignal.
 */
using System.Linq;
using CalvaVan.Utils;
using Zenject;

namespace SeldeTra.History
{
    public class HistoryController
    {
        /// <summary>
        /// Capacities passed to the two LimitedSizeStack instances: ten back steps and three
        /// forward steps.
        /// </summary>
        private const int _historySize = 10;
        private const int _futureSize = 3;

        private readonly HistoryUpdatedSignal.Trigger _historyUpdatedTrigger;
        private readonly LimitedSizeStack<IHistoryCommand> _historyStack;
        private readonly LimitedSizeStack<IHistoryCommand> _futureStack;

        private IHistoryCommand _currentCommand;

        [Inject]
        public HistoryController(HistoryUpdatedSignal.Trigger historyUpdatedTrigger)
        {
            _historyUpdatedTrigger = historyUpdatedTrigger;
            _historyStack = new LimitedSizeStack<IHistoryCommand>(_historySize);
            _futureStack = new LimitedSizeStack<IHistoryCommand>(_futureSize);
        }

        public void ClearHistory()
        {
            _historyStack.Clear();
            _futureStack.Clear();
            _currentCommand = null;
            HistoryChanged();
        }

        public bool HasHistory()
        {
            return _historyStack.Any();
        }

        public void GoBack()
        {
            if (!_historyStack.Any())
                return;

            // Null only before the first insert or after ClearHistory; in that case nothing is
            // saved for going forward.
            if (_currentCommand != null)
                _futureStack.Push(_currentCommand);

            var command = _historyStack.Pop();
            command.Execute();
            _currentCommand = command;

            HistoryChanged();
        }

        public void GoForward()
        {
            if (!_futureStack.Any())
                return;

            if (_currentCommand != null)
                _historyStack.Push(_currentCommand);

            var command = _futureStack.Pop();
            command.Execute();
            _currentCommand = command;

            HistoryChanged();
        }

        public void InsertAndExecute(IHistoryCommand command)
        {
            // Runs the command first; Insert alone records a command that was already performed
            // elsewhere.
            command.Execute();
            Insert(command);
        }

        public void Insert(IHistoryCommand command)
        {
            if (_currentCommand != null)
                _historyStack.Push(_currentCommand);

            // A new entry starts a new branch, so any forward steps are dropped.
            _futureStack.Clear();
            _currentCommand = command;
            HistoryChanged();
        }

        private void HistoryChanged()
        {
            _historyUpdatedTrigger.Fire();
        }
    }
}
