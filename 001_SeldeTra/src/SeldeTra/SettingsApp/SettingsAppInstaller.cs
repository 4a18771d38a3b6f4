/*
 * Binds LanguageButton.Factory so each Create call instantiates the serialized prefab and injects
 * the given language option and callback into it.
 */
using System;
using GalnoRex;
using UnityEngine;
using Zenject;

namespace SeldeTra.SettingsApp
{
    public class SettingsAppInstaller : MonoInstaller
    {
        [SerializeField] private LanguageButton _languageButtonPrefab;

        public override void InstallBindings()
        {
            Container.BindFactory<LanguageOptionVO, Action<LanguageOptionVO>, LanguageButton, LanguageButton.Factory>()
                .FromPrefab(_languageButtonPrefab);
        }
    }
}
