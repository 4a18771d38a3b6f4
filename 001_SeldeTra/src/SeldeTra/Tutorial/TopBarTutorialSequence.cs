/*
 * Three-step top-bar tutorial: it first waits for the display name to be set, then twice waits for
 * the inventory to be viewed, showing "top_bar_returned_1" and then "top_bar_returned_2". The
 * player controller and both signals are only stored here for those waits.
 */
using System;
using System.Collections.Generic;
using CalvaVan.Common.Signals;
using CalvaVan.Common.User;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
	public partial class TopBarTutorialSequence : BaseTutorialSequence
	{
		private readonly SetDisplayNameViewedSignal _setDisplayNameViewedSignal;
		private readonly InventoryViewedSignal _inventoryViewedSignal;
		private readonly PlayerController _playerController;

		[Inject]
		public TopBarTutorialSequence(PlayerController playerController, SetDisplayNameViewedSignal setDisplayNameViewedSignal, InventoryViewedSignal inventoryViewedSignal)
		{
			_playerController = playerController;
			_setDisplayNameViewedSignal = setDisplayNameViewedSignal;
			_inventoryViewedSignal = inventoryViewedSignal;

			_sequenceSteps = new List<Func<IPromise>>();
			_sequenceSteps.Add(() => WaitForDisplayNameSet());
			_sequenceSteps.Add(() => WaitForInventoryViewed("top_bar_returned_1"));
			// Same wait as the previous step with another tag, so each of these steps waits for
			// its own inventory view.
			_sequenceSteps.Add(() => WaitForInventoryViewed("top_bar_returned_2"));
		}
		
		public class Factory : Factory<TopBarTutorialSequence>
		{
			
		}
	}
}
