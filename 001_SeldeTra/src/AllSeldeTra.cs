/*
 * Serializable holder of twelve SeldeTraSettings fields, one per app, set in the inspector;
 * GlobalInstaller binds this one object, so every consumer shares the same settings.
 */
using System;
using SeldeTra;
using UnityEngine;

[Serializable]
public class AllSeldeTra {
    public SeldeTraSettings LaunchApp;
    public SeldeTraSettings ForHireApp;
    public SeldeTraSettings SwordCollectionApp;
    public SeldeTraSettings VideosApp;
    public SeldeTraSettings ContactsApp;
    public SeldeTraSettings CommunityChallengeApp;
    public SeldeTraSettings MapsApp;
    public SeldeTraSettings ShopApp;
    public SeldeTraSettings EpisodeListenerApp;
    public SeldeTraSettings TrophiesApp;
    public SeldeTraSettings SettingsApp;
    public SeldeTraSettings DailyRewardApp;
}
