/*
 * Two-step tutorial for the community challenge app: its first launch shows dialogue challenge_1
 * and a later launch shows challenge_2.
 */
using System.Collections.Generic;
using CalvaVan.Common;
using CalvaVan.Utils;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
    public class CommunityGameTutorialSequence : BaseTutorialSequence
    {
        public class Factory : Factory<CommunityGameTutorialSequence> { }

        [Inject]
        public CommunityGameTutorialSequence(
            AllSeldeTra allSeldeTra)
        {
            // Steps are stored as lambdas, so nothing waits when the constructor runs; each
            // promise is built only when its step is invoked.
            _sequenceSteps = new List<System.Func<IPromise>>
            {
                () => WaitForAppLaunched(allSeldeTra.CommunityChallengeApp)
                .Then(() => ShowDialogue("challenge_1")),
                
                () => WaitForAppLaunched(allSeldeTra.CommunityChallengeApp)
                .Then(() => ShowDialogue("challenge_2"))
            };
        }
    }
}
