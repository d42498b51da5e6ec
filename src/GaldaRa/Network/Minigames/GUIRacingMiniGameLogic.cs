/*
 * Drives the racing minigame's screen by switching panel GameObjects on and off and by writing
 * numbers and player names into labels. The public references are not assigned by this class, so
 * an unassigned one fails when a method uses it. Other code calls the Show, Set and Hide methods
 * as the round moves on. Apart from SetWaitCountdown and HideFinalResultPanel, each method changes
 * only the objects it names, so callers must hide an earlier panel themselves.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GaldaRa.Network.Minigames
{
    /// <summary>
    /// The racing minigame's GUI: its panels, labels and ranking rows.
    /// </summary>
    public class GUIRacingMiniGameLogic : MonoBehaviour
    {
        public GameObject pnWaitingForPlayers;
        public GameObject pnWaitCountdown;
        public UILabel lbWaitCountdown;
        public GameObject pnStartCountdown;
        public UILabel lbStartCountdown;
        public GameObject pnFinalCountdown;
        public UILabel lbFinalCountdown;
        public GameObject pnSpectatorMode;
        public GameObject pnPlayerWon;
        public UILabel lbPlayerWon;

        public Transform pnFinalResults;
        public UILabel lbFinalPosition;
        public UILabel lbFinalReward;
        public UILabel lbResetCountdown;
        /// <summary>
        /// Empty by default, so SetRankingData shows nothing until rows are assigned; the ranking
        /// can show at most this many players.
        /// </summary>
        public RankingPosition[] rankingRows = new RankingPosition[0];

        public Transform wayPointArrow;
        public Transform currentTargetArrowTransform;
        public bool arrowIsActive;

        public void ShowWaitingForPlayers()
        {
            pnWaitingForPlayers.SetActive(true);
        }

        /// <summary>
        /// The countdown takes the place of the waiting for players message.
        /// </summary>
        public void SetWaitCountdown(int seconds)
        {
            pnWaitingForPlayers.SetActive(false);
            pnWaitCountdown.SetActive(true);
            // The label is rewritten on every call, so a caller ticks the countdown by calling
            // again with the new seconds; a negative value shows with its minus sign.
            lbWaitCountdown.text = seconds.ToString();
        }

        public void HideWaitCountdown()
        {
            pnWaitCountdown.SetActive(false);
        }

        public void SetStartCountdown(int seconds)
        {
            // Unlike SetWaitCountdown, this leaves the waiting and wait countdown panels as they
            // are.
            pnStartCountdown.SetActive(true);
            lbStartCountdown.text = seconds.ToString();
        }

        public void HideStartCountdown()
        {
            pnStartCountdown.SetActive(false);
        }

        public void SetFinalCountdown(int seconds)
        {
            pnFinalCountdown.SetActive(true);
            lbFinalCountdown.text = seconds.ToString();
        }

        public void HideFinalCountdown()
        {
            pnFinalCountdown.SetActive(false);
        }

        public void SetResetCountdown(int seconds)
        {
            // Only the label text changes; nothing here makes the label visible.
            lbResetCountdown.text = seconds.ToString();
        }

        public void ShowSpectatorMode()
        {
            pnSpectatorMode.SetActive(true);
        }

        public void HideSpectatorMode()
        {
            pnSpectatorMode.SetActive(false);
        }

        public void ShowPlayerWon(string playerName)
        {
            pnPlayerWon.SetActive(true);
            lbPlayerWon.text = playerName;
        }

        public void ShowFinalResultPanel()
        {
            pnFinalResults.gameObject.SetActive(true);
        }

        /// <summary>
        /// The round's results go, the winner's notice with them.
        /// </summary>
        public void HideFinalResultPanel()
        {
            pnFinalResults.gameObject.SetActive(false);
            pnPlayerWon.SetActive(false);
        }

        public void SetFinalResultTextData(int position, int reward)
        {
            lbFinalPosition.text = position.ToString();
            lbFinalReward.text = reward.ToString();
        }

        /// <summary>
        /// One row a player in finishing order; rows left over are hidden.
        /// </summary>
        public void SetRankingData(List<NetworkPlayer> ranking)
        {
            for (int i = 0; i < rankingRows.Length; i++)
            {
                // With three players and five rows, rows 0 to 2 show positions 1 to 3 and rows 3
                // and 4 are hidden; with seven players and five rows, the last two players get no
                // row.
                bool used = i < ranking.Count;
                rankingRows[i].gameObject.SetActive(used);
                if (used)
                {
                    rankingRows[i].SetNameAndPosition(ranking[i], i + 1);
                }
            }
        }
    }
}
