/*
 * Asset describing one launchable app: its scene, icon, label, backend label and overlay flag,
 * exposed through read-only getters. The overlay flag defaults to true.
 */
using UnityEngine;

namespace SeldeTra {

    [CreateAssetMenu]
    public class SeldeTraSettings : ScriptableObject {
        [SerializeField, SceneSelect] string _appScene;
        [SerializeField] Sprite _icon;
        [SerializeField] string _label;
        [SerializeField] string _backendLabel;
        [SerializeField] bool _showOverlay = true;

        public string AppScene => _appScene;
        public Sprite Icon => _icon;
        public string Label => _label;
        public string BackendLabel => _backendLabel;
        public bool ShowOverlay => _showOverlay;
    }
}
