/*
 * Fills one ranking row: keeps the given player, shows their name and the position followed by a
 * period, and tints the background by whether that player is local.
 */
using UnityEngine;

namespace GaldaRa.Network.Minigames
{
    public class RankingPosition : MonoBehaviour
    {
        public UILabel lbPosition;
        public UILabel lbPlayerName;
        public UISprite spBackground;
        public NetworkPlayer player;

        public Color myPositionColor;
        public Color otherPositionColor;

        public void SetNameAndPosition(NetworkPlayer player, int position)
        {
            this.player = player;
            lbPlayerName.text = player.name;
            if (player.isLocal)
            {
                spBackground.color = this.myPositionColor;
            }
            else
            {
                spBackground.color = this.otherPositionColor;
            }
            // The position is printed as given, with no offset, so 2 shows as "2.".
            lbPosition.text = position+".";
        }
    }
}
