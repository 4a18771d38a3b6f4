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

            // A single step: the first time map location details are viewed, the info hint shows.
            _sequenceSteps = new List<Func<IPromise> >()
            {
                () => WaitForDetailsViewed()
                    .Then(location => ShowDialogue("maps_info")),
            };
        }

        public new class Factory : Factory<MapsTutorialDetailViewedSequence>
        {
        }
    }
}
