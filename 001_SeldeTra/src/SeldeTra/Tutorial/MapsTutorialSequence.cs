/*
 * Three-step maps tutorial: launching the maps app shows "maps_1", viewing a location shows
 * "maps_location", and exploring one shows "maps_explore". The ids and locations the waits resolve
 * with are ignored.
 */
using System;
using System.Collections.Generic;
using CalvaVan.Common;
using CalvaVan.Common.Signals;
using RSG;
using Zenject;

namespace SeldeTra.Tutorial
{
	public partial class MapsTutorialSequence : BaseTutorialSequence
	{
		private readonly MapLocationViewedSignal _mapLocationViewedSignal;
		private readonly MapLocationDetailsViewedSignal _mapLocationDetailsViewedSignal;
		private readonly MapLocationExploredSignal _mapLocationExploredSignal;

		[Inject]
		public MapsTutorialSequence(MapLocationViewedSignal mapLocationViewedSignal, MapLocationDetailsViewedSignal mapLocationDetailsViewedSignal, MapLocationExploredSignal mapLocationExploredSignal, AllSeldeTra allSeldeTra)
		{
			_mapLocationViewedSignal = mapLocationViewedSignal;
			_mapLocationDetailsViewedSignal = mapLocationDetailsViewedSignal;
			_mapLocationExploredSignal = mapLocationExploredSignal;
			
			_sequenceSteps = new List<Func<IPromise>>();
			// allSeldeTra is captured by this lambda rather than stored, so MapsApp is read each
			// time the step is invoked, not at construction.
			_sequenceSteps.Add(() => WaitForAppLaunched(allSeldeTra.MapsApp).Then(() => ShowDialogue("maps_1")));
			_sequenceSteps.Add(() => WaitForLocationViewed().Then(id => ShowDialogue("maps_location")));
			_sequenceSteps.Add(() => WaitForLocationExplored().Then(location => ShowDialogue("maps_explore")));
		}
		
		public class Factory : Factory<MapsTutorialSequence>
		{
			
		}
	}
}
