/*
 * Fills the trophy detail screen: the shared TrophyView shows the image and progress, the header
 * gets the trophy name and the description gets its unlock hint.
 */
using UnityEngine;

namespace CalvaVan.SeldeTra.TrophiesApp
{
    public class TrophyDetailPage : MonoBehaviour
    {
        [SerializeField]
        private TrophyView _trophyView;

        [SerializeField]
        private TMPro.TMP_Text _header;

        [SerializeField]
        private TMPro.TMP_Text _description;

        public void SetTrophy(Trophy trophy)
        {
            _trophyView.SetTrophy(trophy);
            _header.text = trophy.Name;
            _description.text = trophy.UnlockHint;
        }
    }
}
