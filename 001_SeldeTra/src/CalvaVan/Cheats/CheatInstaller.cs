/*
 * Registers debug console commands and holds helpers that feed fixed lists of made-up backend
 * events into BackendEventResponseHandler, as if the backend had sent them. The constructor adds
 * one command that does nothing and one that shares the console text. The reward helpers shuffle
 * each list unless the A key is held, and TriggerFakeRewards also runs the sword and chest helpers
 * after its own events.
 */
using Common;
using Common.Signals;
using Common.User;
using GalnoRex;
using GalnoRex.ContentDataVO;
using GalnoRex.EventsResponseVO;
using GalnoRex.StoryVO;
using GalnoRex.UserVO;
using SeldeTra;
using SeldeTra.ErrorApp;
using SeldeTra.ForHireApp;
using SeldeTra.History;
using SeldeTra.Tutorial;
using CalvaVan.Store;
using Zenject;
using MagiGacha;
using CalvaVan;
using Room;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.WSA;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using CalvaVan.Localization;
using RSG;
using VisualNovel;
using Random = UnityEngine.Random;
using Event = GalnoRex.EventsResponseVO.Event;
using SeldeTra.Feeding;
using System.Text;
using System.Linq;
using Piper;

namespace CalvaVan.Cheats
{
	public class CheatInstaller
	{
		/// <summary>
		/// Reused for every pending-promise report, so it is cleared before each build.
		/// </summary>
		StringBuilder _sb = new StringBuilder();
		
		public CheatInstaller(HistoryController historyController, DebugConsole debugConsole,
			BackendService backendService, PlayerJobController playerJobController, 
			BackendEventResponseHandler backendEventResponse, Dalton.DaltonService daltonService)
		{
			// Registers a command whose action does nothing.
			debugConsole.AddCommand("✓", delegate { });
			debugConsole.AddCommand("★", delegate
			{
				// Sends the current console text to the native Android share intent so the log can
				// be passed to another app.
				Prime31.EtceteraAndroid.shareWithNativeShareIntent(debugConsole.Text, "Debug log", "Share debug log text", null);
			});
		}

		private void LogPendingPromises()
		{
			UnityEngine.Debug.Log(GetPendingPromisesString());
		}
		
		private string GetPendingPromisesString()
		{
			var promises = Promise.GetPendingPromises();
			// Clears the text left by the previous report.
			_sb.Length = 0;
			// Count() enumerates the sequence once, and the foreach enumerates it again.
			_sb.AppendFormat("{0} pending promises: ", promises.Count());
			foreach (var promise in promises)
			{
				_sb.AppendFormat("<{0} '{1}'> ", promise.Id, promise.Name);
			}

			return _sb.ToString();
		}
		
		private void TriggerFakeRewards(BackendEventResponseHandler backendEventResponse)
		{
			var events = new List<Event>
			{
				new Event {name = "credits", data = "{\"amount\":9876}"},
				new Event {name = "rewardCollectionUpgrade", data = "{\"level\": 2,\"amount\": 1}"},
				new Event {name = "contentItemUnlock", data = "{\"contentItemId\": 312,\"type\": \"character\",\"amount\": 1}"},
				new Event { name = "contentItemUnlock", data = "{\"contentItemId\": 10,\"type\": \"story\",\"amount\": 1}" }
			};

			// Holding A keeps the listed order, so the handler receives the events in a known
			// sequence.
			if(!Input.GetKey(KeyCode.A))
				events.Shuffle();

			backendEventResponse.HandleEvents(events);
			
			// Swords are handled after these events, and chests after the swords.
			TriggerFakeSwords(backendEventResponse);
			TriggerFakeChests(backendEventResponse);
		}

		private void TriggerFakeChests(BackendEventResponseHandler backendEventResponse)
		{
			var events = new List<Event>()
			{
				new Event { name = "rewardCollection", data = "{\"rewardCollectionId\":8,\"level\":1,\"amount\":1}" },
				new Event { name = "rewardCollection", data = "{\"rewardCollectionId\":8,\"level\":2,\"amount\":1}" },
				new Event { name = "rewardCollection", data = "{\"rewardCollectionId\":8,\"level\":3,\"amount\":1}" },
			};

			if(!Input.GetKey(KeyCode.A))
				events.Shuffle();

			backendEventResponse.HandleEvents(events);
		}

		private void TriggerFakeSwords(BackendEventResponseHandler backendEventResponse)
		{
			var events = new List<Event>
			{
				new Event
				{name = "swordUnlock", data = "{\"swordId\": 112,\"amount\": 1,\"levelUp\": 0}"},
				new Event {name = "swordUnlock", data = "{\"swordId\": 886,\"amount\": 2,\"levelUp\": 0}"},
				new Event {name = "swordUnlock", data = "{\"swordId\": 5,\"amount\": 200,\"levelUp\": 0}"}
			};

			if(!Input.GetKey(KeyCode.A))
				events.Shuffle();

			backendEventResponse.HandleEvents(events);

		}
	}
}
