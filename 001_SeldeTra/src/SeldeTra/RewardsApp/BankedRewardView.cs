/*
 * Fills the banked-reward banner for a sword record, choosing the icon and localized text from the
 * record's cmd string.
 */
using static GalnoRex.MeResponseVO;
using Temple;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SeldeTra.RewardsApp
{
    public class BankedRewardView : MonoBehaviour
    {
        [SerializeField] private Image _appIconImage;
        [SerializeField] private TMP_Text _description;

        [SerializeField] private Sprite _acrIcon;
        [SerializeField] private Sprite _syqIcon;

        [Inject] private Localization.Localizer _localizer;

        public void SetRewardInfo(State.Sword bankedSword)
        { 
            // Only two cmd values are recognized. Any other value clears both the icon and the
            // text, so a banner reused after a previous record shows nothing stale.
            switch(bankedSword.cmd)
            {
                case "episode-identify":
                    SetAsAcrUnlock();
                    break;
                
                case "sword-external-unlock":
                    SetAsSyqUnlock();
                    break;
                default:
                    _appIconImage.sprite = null;
                    _description.text = string.Empty;
                    break;
            }
        }

        public void SetEnabled(bool value)
        {
            // Toggles the whole GameObject, so the banner's children are hidden or shown with it.
            gameObject.SetActive(value);
        }

        private void SetAsSyqUnlock()
        {
            _appIconImage.SetNativeSprite(_syqIcon);
            // The text is looked up in the localizer by key rather than set directly.
            _description.text = _localizer["banked_reward_syq"];
        }

        private void SetAsAcrUnlock()
        {
            _appIconImage.SetNativeSprite(_acrIcon);
            _description.text = _localizer["banked_reward_acr"];
        }
    }
}
