/*
 * Registers the localization services and signals with the Zenject container.
 * LanguageDataRepository and Localizer are created at install time rather than on first use, and
 * Localizer's constructor in turn pulls in the language preference.
 */
using Dalton;
using CalvaVan.Utils;
using UnityEngine;
using Zenject;

namespace Localization
{
    [CreateAssetMenu(fileName = "LocalizationInstaller", menuName = "Installers/LocalizationInstaller")]
    public class LocalizationInstaller : ScriptableObjectInstaller
    {
        public override void InstallBindings()
        {
            //main localization classes
            Container.Bind<LanguageDataRepository>().AsSingle().NonLazy();
            Container.Bind<Localizer>().AsSingle().NonLazy();
            // The three AsSingle bindings of this concrete type share one LanguagePreference
            // instance under Zenject's singleton rules.
            Container.Bind<LanguagePreference>().AsSingle();
            Container.Bind<ILanguagePreference>().To<LanguagePreference>().AsSingle();
            Container.Bind<Common.Content.ICurrentLanguage>().To<LanguagePreference>().AsSingle();

            //main signals
            Container.BindSignal<LanguagePreferenceChangedSignal>();
            Container.BindTrigger<LanguagePreferenceChangedSignal.Trigger>();
            Container.BindSignal<LanguageDataChangedSignal>();
            Container.BindTrigger<LanguageDataChangedSignal.Trigger>();

            // binds language options
            Container.BindAllAsSingle<LanguageOptions>();
        }
    }
}
