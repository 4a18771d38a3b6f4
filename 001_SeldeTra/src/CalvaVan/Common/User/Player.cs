/*
 * Holds the player's name and state, starting with an empty name, id 0 and a new State. Id can
 * only be set in the constructor.
 */
using GalnoRex;
using UnityEngine.Scripting;
using Zenject;

namespace CalvaVan.Common.User
{
    public class Player
    {
        public readonly uint Id;

        [Inject]
        public Player()
        {
            Name = string.Empty;
            Id = 0;
            PlayerState = new MeResponseVO.State();
        }

        public string Name { get; set; }
        public MeResponseVO.State PlayerState { get; set; }
    }
}
