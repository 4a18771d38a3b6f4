/*
 * Parameterless Zenject signal; LanguageDataRepository fires its Trigger after a sync.
 */
using RSG;
using GalnoRex.Content;
using UnityEngine;
using Zenject;

namespace Localization
{
    public class LanguageDataChangedSignal : Signal
    {
        public class Trigger : TriggerBase
        {
        }
    }
}
