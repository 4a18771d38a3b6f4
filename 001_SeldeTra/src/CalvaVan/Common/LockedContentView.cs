using CalvaVan.UI;
using TMPro;
using UnityEngine;

namespace Common
{
    public class LockedContentView : MonoBehaviour
    {
        [SerializeField]
        private PageGroup _pageGroup;

        [SerializeField]
        private TextMeshProUGUI _hintText;

        /// <summary>
        /// Hides all other views in the page group and shows itself / the locked content view.
        /// </summary>
        public void ShowLockedView(string hint)
        {
            _hintText.text = hint;
            // Expects a Page component on this same object.
            this._pageGroup.SetCurrentPage(this.GetComponent<Page>());
        }

        /// <summary>
        /// Hides itself.
        /// </summary>
        public void Hide()
        {
            // Hides every page in the group, not only this view.
            _pageGroup.HideAll(null);
        }
    }
}
