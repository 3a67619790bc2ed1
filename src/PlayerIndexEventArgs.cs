/*
 * Event data that carries which player index raised an event; the value is fixed at construction.
 */
using System;
using Microsoft.Xna.Framework;

namespace SaveUs
{
    class PlayerIndexEventArgs : EventArgs
    {
        PlayerIndex playerIndex;
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
