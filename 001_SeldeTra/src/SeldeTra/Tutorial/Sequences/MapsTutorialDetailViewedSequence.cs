/*
 * Runs a one-step tutorial that shows the maps_info dialogue once a map location's details are
 * viewed; the viewed location is received but not used. The wait subscribes to the details-viewed
 * signal and unsubscribes in Finally when the step settles.
 */
using System;
using System.Collections.Generic;
using RSG;
using Zenject;
using Common.Signals;

namespace SeldeTra.Tutorial.Sequences
{
    public partial class MapsTutorialDetailViewedSequence : BaseTutorialSequence
    {
        private readonly MapLocationDetailsViewedSignal _mapLocationDetailsViewedSignal;

        [Inject]
        public MapsTutorialDetailViewedSequence(MapLocationDetailsViewedSignal mapLocationDetailsViewedSignal)
        {
            _mapLocationDetailsViewedSignal = mapLocationDetailsViewedSignal;

            _sequenceSteps = new List<Func<IPromise> >()
            {
                () => WaitForDetailsViewed()
                    .Then(location => ShowDialogue("maps_info")),
            };
        }

        /// <summary>
        /// Resolves with the first location whose details are viewed after this call.
        /// </summary>
        private IPromise<Common.Content.MapLocation> WaitForDetailsViewed()
        {
            var p = GetStepPromise<Common.Content.MapLocation>();
            Action<Common.Content.MapLocation> act = location => p.Resolve(location);
            _mapLocationDetailsViewedSignal.Event += act;
            p.Finally(() => _mapLocationDetailsViewedSignal.Event -= act);
            return p;
        }

        public new class Factory : Factory<MapsTutorialDetailViewedSequence>
        {
        }
    }
}
