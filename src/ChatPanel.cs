using System.Collections.Generic;
using UnityEngine;
using GaldaRa.Network;

/// <summary>
/// The chat panel: tells when a player joins or leaves the room.
/// </summary>
public class ChatPanel : MonoBehaviour
{
    public UILabel chatLabel;
    public List<string> lines = new List<string>();

    public void PlayerAddMessage(NetworkPlayer player)
    {
        AddLine(player.name + " joined");
    }

    public void PlayerLeftMessage(NetworkPlayer player)
    {
        AddLine(player.name + " left");
    }

    private void AddLine(string line)
    {
        lines.Add(line);
        chatLabel.text = string.Join("\n", lines.ToArray());
    }
}
