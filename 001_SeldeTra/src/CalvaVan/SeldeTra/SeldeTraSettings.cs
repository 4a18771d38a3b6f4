/*
 * Inspector-created asset that describes one launchable app: its scene, icon, label, backend label
 * and whether to show an overlay. It exposes only getters, so the values are set in the editor and
 * stay read-only to code. LocationDetailItemView passes an instance to LaunchAppCommand.
 */
using UnityEngine;

namespace CalvaVan.SeldeTra
{
    [CreateAssetMenu]
    public class SeldeTraSettings : ScriptableObject
    {
        [SerializeField]
        [SceneSelect]
        private string _appScene;

        [SerializeField]
        private Sprite _icon;

        [SerializeField]
        private string _label;

        [SerializeField]
        private string _backendLabel;

        /// <summary>
        /// Defaults to true for new assets.
        /// </summary>
        [SerializeField]
        private bool _showOverlay = true;

        public string AppScene
        {
            get
            {
                return _appScene;
            }
        }
        public Sprite Icon
        {
            get
            {
                return _icon;
            }
        }
        public string Label
        {
            get
            {
                return _label;
            }
        }

        public string BackendLabel
        {
            get
            {
                return _backendLabel;
            }
        }

        public bool ShowOverlay
        {
            get
            {
                return _showOverlay;
            }
        }
    }
}
