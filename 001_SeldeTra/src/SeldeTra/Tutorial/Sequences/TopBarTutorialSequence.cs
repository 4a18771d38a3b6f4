/*
 * Runs a three-step top bar tutorial. The first step shows no dialogue and only waits until the
 * player has a display name or the name picker is viewed. The next two steps each wait for an
 * inventory view, then show top_bar_returned_1 and top_bar_returned_2 in turn. Each wait attaches
 * a signal handler that resolves the step promise and removes it in Finally.
 */
using System;
using System.Collections.Generic;
using Zenject;
using RSG;
using Common.Signals;
using Common.Content;

namespace SeldeTra.Tutorial.Sequences
{
    public partial class TopBarTutorialSequence : BaseTutorialSequence
    {
        private readonly SetDisplayNameViewedSignal  _setDisplayNameViewedSignal;
        private readonly InventoryViewedSignal       _inventoryViewedSignal;

        private readonly Common.User.PlayerController    _playerController;

        [Inject]
        public TopBarTutorialSequence
        (
            Common.User.PlayerController playerController,
            SetDisplayNameViewedSignal setDisplayNameViewedSignal,
            InventoryViewedSignal      inventoryViewedSignal
        )
        {
            _playerController = playerController;

            _setDisplayNameViewedSignal = setDisplayNameViewedSignal;
            _inventoryViewedSignal      = inventoryViewedSignal;

            _sequenceSteps = new List<Func<IPromise>>()
            {
                () => WaitForDisplayNameSet(),
                () => WaitForInventoryViewed("top_bar_returned_1"),
                () => WaitForInventoryViewed("top_bar_returned_2"),
            };
        }

        /// <summary>
        /// Resolves at once for a player who already has a display name, else when the top bar
        /// shows the name picker.
        /// </summary>
        private IPromise WaitForDisplayNameSet()
        {
            // Checked once when the step starts; a name set after this check does not resolve the
            // step, only the signal does.
            if (_playerController.HasDisplayName())
            {
                return Promise.Resolved();
            }

            var p = GetStepPromise();
            Action act = () => p.Resolve();
            _setDisplayNameViewedSignal.Event += act;
            p.Finally(() => _setDisplayNameViewedSignal.Event -= act);
            return p;
        }

        /// <summary>
        /// The dialogue is chained onto the wait, so the returned promise covers both the inventory
        /// view and the tag's dialogue, while Finally hangs on p and removes the handler as soon as
        /// the view resolves it.
        /// </summary>
        private IPromise WaitForInventoryViewed(string tag)
        {
            var p = GetStepPromise();
            Action act = () => p.Resolve();
            _inventoryViewedSignal.Event += act;
            p.Finally(() => _inventoryViewedSignal.Event -= act);
            return p.Then(() => ShowDialogue(tag));
        }

        public new class Factory : Factory<TopBarTutorialSequence>
        {}
    }
}
