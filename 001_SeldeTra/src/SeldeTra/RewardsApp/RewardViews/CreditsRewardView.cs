/*
 * Displays a credits reward by writing the injected amount, formatted with the "0" pattern, into
 * its text.
 */
using static GalnoRex.EventsResponseVO.Event;
using TMPro;
using UnityEngine;
using Zenject;

namespace SeldeTra.RewardsApp.RewardViews
{
    public class CreditsRewardView : MonoBehaviour
    {
        [SerializeField] private TMP_Text _amountText;

        [Inject]
        private void Construct(CreditsData creditsData)
        {
            _amountText.text = creditsData.amount.ToString("0");
        }
        
        /// <summary>
        /// Zenject factory passing CreditsData to Construct.
        /// </summary>
        public class EventFactory : Factory<CreditsData, CreditsRewardView>
        {
        }
    }
}
