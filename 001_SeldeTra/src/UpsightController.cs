/*
 * Reports milestone events to the Upsight SDK. It initialises the SDK in Awake, records
 * "game_launch" one frame after Start begins, and on each QuavaVioDidLaunchSignal maps the
 * settings label to a milestone name. The signal handler is subscribed in Construct and removed in
 * OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using SeldeTra;
using CalvaVan.SeldeTra;
using UnityEngine;
using Zenject;

public class UpsightController : MonoBehaviour
{
    /// <summary>
    /// Maps labels to milestone names. "Daily Reward" and "Collect" both map to "game_collect", and
    /// keys match case-sensitively.
    /// </summary>
    private readonly Dictionary<string, string> _lookup = new Dictionary<string, string>()
    {
        {"Challenge",  "game_challenge"},
        {"Contacts",  "game_contacts"},
        {"Daily Reward",  "game_collect"},
        {"Collect",  "game_collect"},
        {"Launchpad",  "game_home"},
        {"Jobs",  "game_jobs"},
        {"Shop",  "game_shop"},
        {"Magiswords",  "game_magiswords"},
        {"Trophies",  "game_trophies"},
        {"Videos",  "game_videos"},
        {"Settings",  "game_settings"},
    };
	
    private QuavaVioDidLaunchSignal _quavaVioDidLaunchSignal;

    [Inject]
	private void Construct(QuavaVioDidLaunchSignal quavaVioDidLaunchSignal)
    {
        _quavaVioDidLaunchSignal = quavaVioDidLaunchSignal;
        _quavaVioDidLaunchSignal.Event += AppDidLaunch;
    }

	private void Awake()
    {
        Upsight.init();
    }

    private IEnumerator Start()
    {
        // Waits one frame before recording the launch milestone.
        yield return null;
        Upsight.recordMilestoneEvent("game_launch", null);
    }
    
    private void OnDestroy()
    {
        _quavaVioDidLaunchSignal.Event -= AppDidLaunch;
    }

    private void AppDidLaunch(SeldeTraSettings seldeTraSettings)
    {
        // A label missing from the lookup records nothing.
        if (_lookup.ContainsKey(seldeTraSettings.Label))
            Upsight.recordMilestoneEvent(_lookup[seldeTraSettings.Label], null);
    }
}
