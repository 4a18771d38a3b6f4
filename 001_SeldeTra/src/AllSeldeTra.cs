using System;
using SeldeTra;
using UnityEngine;

/// <summary>
/// Serializable so the inspector can assign each app's settings. Any field left unassigned stays
/// null.
/// </summary>
[Serializable]
public class AllSeldeTra {
    public SeldeTraettings LaunchApp;
    public SeldeTraettings ForHireApp;
    public SeldeTraettings SwordCollectionApp;
    public SeldeTraettings VideosApp;
    public SeldeTraettings ContactsApp;
    public SeldeTraettings CommunityChallengeApp;
    public SeldeTraettings MapsApp;
    public SeldeTraettings ShopApp;
    public SeldeTraettings EpisodeListenerApp;
    public SeldeTraettings TrophiesApp;
    public SeldeTraettings SettingsApp;
    public SeldeTraettings DailyRewardApp;
}
