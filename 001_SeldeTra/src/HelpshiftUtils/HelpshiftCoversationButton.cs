/*
 * Opens the Helpshift conversation when the Button on this object is clicked. The listener is
 * added in OnEnable and removed in OnDisable, so a disabled button holds none.
 */
using Helpshift;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace HelpshiftUtils {
    [RequireComponent(typeof(Button))]
    public sealed class HelpshiftCoversationButton : MonoBehaviour {
        [Inject]
        private IHelpshiftSdk _helpshift;

        private Button _button;

        /// <summary>
        /// RequireComponent makes sure a Button exists for this lookup.
        /// </summary>
        private void Awake() {
            _button = GetComponent<Button>();
        }

        private void OnEnable() {
            _button.onClick.AddListener(ShowConversation);
        }

        private void OnDisable() {
            _button.onClick.RemoveListener(ShowConversation);
        }

        private void ShowConversation() {
            _helpshift.showConversation();
        }
    }
}
