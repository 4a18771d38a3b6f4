/*
 * Click handler that hides the top bar inventory, if a top bar is assigned, and then launches an
 * app with the active job's settings from the player job controller.
 */
using UnityEngine;
using CalvaVan.UI;
using Zenject;
using SeldeTra.History;
using UnityEngine.EventSystems;
using HomeOverlay;

namespace SeldeTra.ForHireApp
{
	public class ObjectiveSceneButton : MonoBehaviour,IPointerClickHandler
	{
		[SerializeField]
		private TopBarView _topBarView;

        LaunchAppCommand _launchAppCommand;
        PlayerJobController _playerJobController;
		
		[Inject]
        void Construct(LaunchAppCommand launchAppCommand, PlayerJobController playerJobController)
        {
			_launchAppCommand = launchAppCommand;
			_playerJobController = playerJobController;
		}

		#region IPointerClickHandler implementation

		public void OnPointerClick(PointerEventData eventData)
		{
			// The top bar reference is optional. Without one, the click only launches the app.
			if(_topBarView != null)
			{
				_topBarView.ShowInventory(false);
			}
			// The second argument to Execute is always passed as null here.
			_launchAppCommand.Execute(_playerJobController.GetActiveSeldeTraSettings(),null);
		}

		#endregion
	}
}
