/*
 * Runs a two-step shop tutorial in which both steps wait for a shop app launch, showing shop_1
 * after the first wait and shop_2 after the second.
 */
using System;
using System.Collections.Generic;
using Zenject;
using RSG;
using Common.Signals;

namespace SeldeTra.Tutorial.Sequences
{
    public class ShopTutorialSequence : BaseTutorialSequence
    {
        [Inject]
        public ShopTutorialSequence(AllSeldeTra allSeldeTra)
        {
            _sequenceSteps = new List<Func<IPromise>>()
            {
                () => WaitForAppLaunched(allSeldeTra.ShopApp)
                    .Then(() => ShowDialogue("shop_1")),
                () => WaitForAppLaunched(allSeldeTra.ShopApp)
                    .Then(() => ShowDialogue("shop_2")),
            };
        }

        public new class Factory : Factory<ShopTutorialSequence>
        {}
    }
}
