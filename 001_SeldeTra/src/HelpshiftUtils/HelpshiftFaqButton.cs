/*
 * Button that opens Helpshift FAQ content when clicked, with the serialized mode choosing which
 * SDK call runs. It adds its click listener on enable and removes it on disable.
 */
using System;
using Helpshift;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace HelpshiftUtils {
    [RequireComponent(typeof(Button))]
    public sealed class HelpshiftFaqButton : MonoBehaviour {
        private enum FaqMode {
            Faq,
            Section,
            SingleFAQ
        }

        [SerializeField]
        private FaqMode _mode;

        /// <summary>
        /// Hidden in the inspector and read only in the Section and SingleFAQ modes; Faq mode
        /// ignores it.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private string _sectionId;

        [Inject]
        private IHelpshiftSdk _helpshift;

        private Button _button;

        private void Awake() {
            _button = GetComponent<Button>();
        }

        private void OnEnable() {
            _button.onClick.AddListener(ShowFaq);
        }

        private void OnDisable() {
            _button.onClick.RemoveListener(ShowFaq);
        }

        /// <summary>
        /// Section mode passes the stored id as a section id, and SingleFAQ mode passes the same id
        /// as a question id.
        /// </summary>
        private void ShowFaq() {
            switch (_mode) {
                case FaqMode.Faq:
                    _helpshift.showFAQs();
                    break;
                case FaqMode.Section:
                    _helpshift.showFAQSection(_sectionId);
                    break;
                case FaqMode.SingleFAQ:
                    _helpshift.showSingleFAQ(_sectionId);
                    break;
                default:
                    // Reached only when _mode holds a value outside the three named modes, for
                    // example an integer written straight into the serialized field.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
