/*
 * Pointer click handler that opens the top bar inventory when a top bar view is assigned. It then
 * executes the launch app command with the active settings from the player job controller.
 */
using SeldeTra.History;
using CalvaVan.HomeOverlay;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class ObjectiveSceneButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private TopBarView _topBarView;

    private LaunchAppCommand _launchAppCommand;
    private CalvaVan.SeldeTra.ForHireApp.PlayerJobController _playerJobController;

    [Inject]
    private void Construct(
        LaunchAppCommand launchAppCommand,
        CalvaVan.SeldeTra.ForHireApp.PlayerJobController playerJobController)
    {
        _launchAppCommand = launchAppCommand;
        _playerJobController = playerJobController;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The top bar reference is optional; the launch runs whether or not it is set.
        if (_topBarView != null)
        {
            _topBarView.ShowInventory();
        }

        _launchAppCommand.Execute(_playerJobController.GetActiveSeldeTraSettings());
    }
}
