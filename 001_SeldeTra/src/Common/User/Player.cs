/*
 * Holds a player's id, name and state record, which the injectable parameterless constructor sets
 * to empty defaults.
 */
using GalnoRex;
using System;
using Zenject;

namespace Common.User
{
    public class Player
    {
        public readonly uint Id;

        [Inject]
        public Player()
        {
            this.Name = String.Empty;
            // Id is readonly, so every Player keeps the value 0.
            this.Id = 0;
            this.PlayerState = new MeResponseVO.State();
        }
        public string Name
        {
            get;
            set;
        }

        public MeResponseVO.State PlayerState
        {
            get;
            set;
        }
    }
}
