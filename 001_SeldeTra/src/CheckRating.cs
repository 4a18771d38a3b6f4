/*
 * Opens the rating window once, in Start, for a player above level 10 who has finished the
 * tutorial.
 */
using UnityEngine;
using Zenject;
using SeldeTra.Tutorial;
using Common.User;


public class CheckRating : MonoBehaviour
{
    public const string HasRatedGame = "calvavan.hasrated";

    [Inject] TutorialController _tutorialController;
    [Inject] PlayerController _playerController;
    [Inject] ModalRateWindow.Factory _rateWindowFactory;

    int _minLevel = 10;

    void Start()
    {
        if (PlayerPrefs.HasKey(HasRatedGame)) { return; }

        if (_playerController.GetLevel() > _minLevel && _tutorialController.HasCompletedTutorialJob)
        {
        // The key is stored before the window opens, so the prompt never shows again on this
        // device, whatever the player does.
        PlayerPrefs.SetInt(HasRatedGame, 0);
            _rateWindowFactory.Create(transform);
        }

    }


}
