/*
 * Shows a spraypaint reward. It clears the root, instantiates a prefab chosen by upgrade level
 * from the injected Settings, and shows the amount label only when the amount is positive.
 */
using static GalnoRex.EventsResponseVO.Event;
using TMPro;
using Temple;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.RewardsApp.RewardViews
{
    public class SpraypaintRewardView : MonoBehaviour
    {
        [SerializeField] private Transform _spraypaintRoot;
        [SerializeField] private TMP_Text _amountText;
        
        [Inject]
        private void Construct(RewardCollectionUpgradeData spraypaintData, Settings settings)
        {
            _spraypaintRoot.DestroyAllChildren();
            // The index is level minus two, so level 2 uses the first prefab and level 3 the
            // second.
            var spraypaint = Instantiate(settings.SpraypaintPrefabs.ElementAtClamped(spraypaintData.level - 2));
            spraypaint.SetParent(_spraypaintRoot, false);
            _amountText.gameObject.SetActive(spraypaintData.amount > 0);
            // The text is set even when the label is hidden; an amount of 0 writes "x0" into a
            // hidden label.
            _amountText.text = string.Format("x{0}", spraypaintData.amount);
        }

        /// <summary>
        /// Inspector-configured prefab list that Zenject injects into Construct.
        /// </summary>
        [System.Serializable]
        public class Settings
        {
            public Transform[] SpraypaintPrefabs;
        }
        
        public class EventFactory : Factory<RewardCollectionUpgradeData, SpraypaintRewardView>
        {
        }
    }
}
