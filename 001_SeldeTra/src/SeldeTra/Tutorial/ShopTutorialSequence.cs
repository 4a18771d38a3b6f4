/*
 * Two-step shop tutorial: each step waits for the shop app to launch, then the first shows
 * "shop_1" and the second "shop_2". Only the injected app list is needed.
 */
using System;
using System.Collections.Generic;
using CalvaVan.Common;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
	public class ShopTutorialSequence : BaseTutorialSequence
	{
		[Inject]
		public ShopTutorialSequence(AllSeldeTra allSeldeTra)
		{
			_sequenceSteps = new List<Func<IPromise>>();
			_sequenceSteps.Add(() => WaitForAppLaunched(allSeldeTra.ShopApp).Then(() => ShowDialogue("shop_1")));
			_sequenceSteps.Add(() => WaitForAppLaunched(allSeldeTra.ShopApp).Then(() => ShowDialogue("shop_2")));
		}
		
		public class Factory : Factory<ShopTutorialSequence>
		{
			
		}
	}
}
