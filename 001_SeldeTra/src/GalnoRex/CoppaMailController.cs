using Dalton;
using RSG;
using Zenject;

namespace GalnoRex
{
    /// <summary>
    /// Tells whether the parent has confirmed the signed-in account's e-mail (COPPA).
    /// </summary>
    public class CoppaMailController
    {
        private readonly DaltonService _daltonService;

        [Inject]
        public CoppaMailController(DaltonService daltonService)
        {
            _daltonService = daltonService;
        }

        public IPromise<bool> HasConfirmedMail()
        {
            return _daltonService.GetUser().Then(user => user.emailConfirmed);
        }
    }
}
