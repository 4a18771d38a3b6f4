/*
 * Single-step tutorial that waits for the launch app to open and then shows dialogue
 * homescreen_returned_1.
 */
using System.Collections.Generic;
using CalvaVan.Common;
using CalvaVan.SeldeTra;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
    public class HomescreenTutorialSequence : BaseTutorialSequence
    {
        public class Factory : Factory<HomescreenTutorialSequence> { }

        [Inject]
        public HomescreenTutorialSequence(
            AllSeldeTra allSeldeTra)
        {
            _sequenceSteps = new List<System.Func<IPromise>>
            {
                () => WaitForAppLaunched(allSeldeTra.LaunchApp)
                .Then(() => ShowDialogue("homescreen_returned_1")),
            };
        }
    }
}
