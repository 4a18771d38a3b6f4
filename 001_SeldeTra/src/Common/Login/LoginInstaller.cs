/*
 * Binds the serialized main view into the Zenject container, making it injectable by other
 * components.
 */
using Zenject;
using UnityEngine;

namespace Common.Login
{
    public class LoginInstaller : MonoInstaller
    {
        [SerializeField]
        private LoginMainView _mainView;

        public override void InstallBindings()
        {
            Container.BindInstance(_mainView);
        }
    }
}
