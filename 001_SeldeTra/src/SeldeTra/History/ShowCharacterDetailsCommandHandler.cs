/*
 * Opens the contact app at a character's detail page by firing LaunchAppCommand with the contact
 * app settings and the character's id, which records the launch in history. Nothing happens until
 * the tutorial job has been completed.
 */
using Common.Content;
using SeldeTra.Tutorial;

namespace SeldeTra.History
{
    public class ShowCharacterDetailsCommandHandler
    {
        private readonly LaunchAppCommand _launchAppCommand;
        private readonly SeldeTraSettings _seldeTraSettings;
        private readonly TutorialController _tutorialController;

        public ShowCharacterDetailsCommandHandler(LaunchAppCommand launchAppCommand, SeldeTraSettings seldeTraSettings, TutorialController tutorialController)
        {
            _launchAppCommand = launchAppCommand;
            _seldeTraSettings = seldeTraSettings;
            _tutorialController = tutorialController;
        }

        public void ShowContactDetails(Character character)
        {
            // Ignored during the tutorial: no launch and no history entry.
            if (!_tutorialController.HasCompletedTutorialJob)
                return;

            _launchAppCommand.Execute(_seldeTraSettings, new ContactAppLaunchArgs(character.Id));
        }
    }
}
