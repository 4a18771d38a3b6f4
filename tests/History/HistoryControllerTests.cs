/*
 * Drives a HistoryController through a recording command, Step, whose execution appends its number
 * to a shared list, so each test reads which steps ran and in what order. A handler on the update
 * signal counts every change. Walk inserts and executes numbered steps and then clears the record,
 * so assertions see only the navigation that follows.
 */
using System.Collections.Generic;
using CalvaVan.Utils;
using SeldeTra.History;
using Xunit;
using Zenject;

namespace SeldeTra.Tests.History
{
    public class HistoryControllerTests
    {
        private class Step : IHistoryCommand
        {
            private readonly List<int> _ran;
            public readonly int Number;
            public Step(List<int> ran, int number) { _ran = ran; Number = number; }
            /// <summary>
            /// Always valid, so no step is passed over for validity.
            /// </summary>
            public bool IsValid => true;
            public void Execute() => _ran.Add(Number);
        }

        private readonly List<int> _ran = new List<int>();
        private readonly HistoryController _history;
        /// <summary>
        /// Counts HistoryUpdatedSignal events from construction onward, including those fired
        /// during Walk.
        /// </summary>
        private int _updates;

        public HistoryControllerTests()
        {
            // As HistoryInstaller binds the controller and its signal.
            var container = new DiContainer();
            container.BindAllAsSingle<HistoryController>();
            container.BindSignal<HistoryUpdatedSignal>();
            container.BindTrigger<HistoryUpdatedSignal.Trigger>();
            container.Resolve<HistoryUpdatedSignal>().Event += () => _updates++;
            _history = container.Resolve<HistoryController>();
        }

        private void Walk(int steps)
        {
            for (var i = 1; i <= steps; i++)
                _history.InsertAndExecute(new Step(_ran, i));
            // Clearing here drops the executions from inserting, leaving only what GoBack and
            // GoForward run.
            _ran.Clear();
        }

        [Fact]
        public void GoBackAndForward_RunTheStepsInOrder_WithinTenBackAndThreeForward()
        {
            Walk(12);
            // Walk(12) leaves step 12 current; each back runs the step before, 11 down to 2, so
            // ten run and the eleventh call runs nothing.
            for (var i = 0; i < 11; i++)
                _history.GoBack();
            Assert.Equal(new[] { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 }, _ran);
            Assert.False(_history.HasHistory());

            _ran.Clear();
            // From step 2, five forward calls run only 3, 4 and 5, as the three-forward limit
            // asserted below.
            for (var i = 0; i < 5; i++)
                _history.GoForward();
            Assert.Equal(new[] { 3, 4, 5 }, _ran);
        }

        [Fact]
        public void Insert_ClearsTheForwardPath_AndEveryChangeIsSignalled()
        {
            Walk(3);
            _history.GoBack();
            // Inserted without being executed, so it adds nothing to the record, and the forward
            // path to step 3 is dropped.
            _history.Insert(new Step(_ran, 9));
            // With no forward path left, this runs nothing.
            _history.GoForward();
            Assert.Equal(new[] { 2 }, _ran);
            // Three insert-and-executes, one back and one insert make five updates; the forward
            // call with nothing ahead adds none.
            Assert.Equal(5, _updates);
        }
    }
}
