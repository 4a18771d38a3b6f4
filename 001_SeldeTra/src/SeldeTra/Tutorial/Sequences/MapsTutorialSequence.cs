/*
 * Runs the maps tutorial in three steps: opening the maps app shows maps_1, viewing a location
 * shows maps_location, and exploring one shows maps_explore. Each wait attaches a handler that
 * resolves the step promise with the signal's value and removes it in Finally, so a handler lives
 * only while its step is pending. The id and location values are passed on, but the dialogues
 * ignore them.
 */
using System;
using System.Collections.Generic;
using Zenject;
using RSG;
using Common.Signals;

namespace SeldeTra.Tutorial.Sequences
{
    public partial class MapsTutorialSequence : BaseTutorialSequence
    {
        private readonly MapLocationViewedSignal     _mapLocationViewedSignal;
        private readonly MapLocationExploredSignal   _mapLocationExploredSignal;

        [Inject]
        public MapsTutorialSequence
        (
            MapLocationViewedSignal    mapLocationViewedSignal,
            MapLocationExploredSignal  mapLocationExploredSignal,
            AllSeldeTra                allSeldeTra
        )
        {
            _mapLocationViewedSignal   = mapLocationViewedSignal;
            _mapLocationExploredSignal = mapLocationExploredSignal;

            // allSeldeTra is used only by the first step and not stored.
            _sequenceSteps = new List<Func<IPromise>>()
            {
                () => WaitForAppLaunched(allSeldeTra.MapsApp)
                    .Then(() => ShowDialogue("maps_1")),
                () => WaitForLocationViewed()
                    .Then(id => ShowDialogue("maps_location")),
                () => WaitForLocationExplored()
                    .Then(location => ShowDialogue("maps_explore")),
            };
        }

        /// <summary>
        /// Resolves with the uint id carried by the first location-viewed signal after the call.
        /// </summary>
        private IPromise<uint> WaitForLocationViewed()
        {
            var p = GetStepPromise<uint>();
            Action<uint> act = id => p.Resolve(id);
            _mapLocationViewedSignal.Event += act;
            p.Finally(() => _mapLocationViewedSignal.Event -= act);
            return p;
        }

        /// <summary>
        /// Resolves with the location from the first explored signal after the call.
        /// </summary>
        private IPromise<Common.Content.MapLocation> WaitForLocationExplored()
        {
            var p = GetStepPromise<Common.Content.MapLocation>();
            Action<Common.Content.MapLocation> act = location => p.Resolve(location);
            _mapLocationExploredSignal.Event += act;
            p.Finally(() => _mapLocationExploredSignal.Event -= act);
            return p;
        }

        public new class Factory : Factory<MapsTutorialSequence>
        {}
    }
}
