/*
 * Binds the scene's login view so other objects can have it injected.
 */
using Zenject;
using UnityEngine;

public class LoginInstaller : MonoInstaller
{
    [SerializeField]
    private LoginMainView _mainView;
  
    public override void InstallBindings()
    {
        Container.BindInstance(_mainView);
    }
}
