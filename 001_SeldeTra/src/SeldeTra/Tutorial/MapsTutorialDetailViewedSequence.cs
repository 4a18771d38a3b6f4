/*
 * Single-step tutorial: when WaitForDetailsViewed resolves with a viewed map location, the
 * "maps_info" dialogue is shown and the location itself is ignored. The constructor only stores
 * the details-viewed signal and fills _sequenceSteps.
 */
using System;
using System.Collections.Generic;
using CalvaVan.Common.Signals;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
    public partial class MapsTutorialDetailViewedSequence : BaseTutorialSequence
    {
        private readonly MapLocationDetailsViewedSignal _mapLocationDetailsViewedSignal;

        [Inject]
        public MapsTutorialDetailViewedSequence(MapLocationDetailsViewedSignal mapLocationDetailsViewedSignal)
        {
            _mapLocationDetailsViewedSignal = mapLocationDetailsViewedSignal;

            _sequenceSteps = new List<Func<IPromise>>();
            _sequenceSteps.Add(() => WaitForDetailsViewed().Then(location => ShowDialogue("maps_info")));
        }
        
        public class Factory : Factory<MapsTutorialDetailViewedSequence>
        {
            
        }
    }
}
