/*
 * Each time the Page is enabled, sends its serialized breadcrumb string to the injected Helpshift
 * SDK, marking that this page was shown.
 */
using Helpshift;
using JetBrains.Annotations;
using CalvaVan.UI;
using UnityEngine;
using Zenject;

namespace HelpshiftUtils {
    [RequireComponent(typeof(Page))]
    public class BreadCrumbPage : MonoBehaviour {
        [SerializeField]
        [NotNull]
        private string _breadCrumb;

        [Inject]
        private IHelpshiftSdk _helpShift;

        private void Awake() {
        }

        private void OnEnable() {
            _helpShift.leaveBreadCrumb(_breadCrumb);
        }
    }
}
