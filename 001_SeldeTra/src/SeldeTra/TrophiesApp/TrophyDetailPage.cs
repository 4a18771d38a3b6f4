/*
 * Fills the trophy detail page: the shared trophy tile, the trophy's name as the header, and its
 * unlock hint as the description.
 */
using UnityEngine;
using TMPro;
using Common.Content;
using Common.Download;
using Zenject;

namespace SeldeTra.TrophiesApp
{
    public class TrophyDetailPage : MonoBehaviour
    {
        [SerializeField] private TrophyView _trophyView;
        [SerializeField] private TMP_Text _header;
        [SerializeField] private TMP_Text _description;
    
        /// <summary>
        /// Needs all three serialized references assigned, since each is dereferenced without a
        /// check.
        /// </summary>
        public void SetTrophy(Trophy trophy)
        {
            _trophyView.SetTrophy(trophy);
            _header.text = trophy.Name;
            _description.text = trophy.UnlockHint;
        }
    }
}
