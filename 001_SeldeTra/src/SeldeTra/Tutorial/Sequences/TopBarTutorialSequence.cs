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

            // Setting the display name comes first. After that, two separate inventory views each
            // show their own hint, in order.
            _sequenceSteps = new List<Func<IPromise>>()
            {
                () => WaitForDisplayNameSet(),
                () => WaitForInventoryViewed("top_bar_returned_1"),
                () => WaitForInventoryViewed("top_bar_returned_2"),
            };
        }

        public new class Factory : Factory<TopBarTutorialSequence>
        {}
    }
}
