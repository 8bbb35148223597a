/*
 * Shows the body of one mail. It hides every node in NodeStorage, then turns on the one node that
 * fits the mail. The choices are a friend invite, an energy-potion gift handed on to
 * MailEnergyGift, any other attachment shown as a reward with an OK button, or plain text. GetNode
 * finds a node by the name of its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using StaticData;

internal class MailBodyItem : ExtMonoBeh
{
    private UserData.UserMail _mail;
    public GameObject[] NodeStorage;

    public void Setup(UserData.UserMail mail)
    {
        _mail = mail;
        // Every node is hidden first, so a reused item never keeps a node from an earlier mail.
        foreach (var node in NodeStorage)
            node.SetActive(false);
        if (_mail.IsFriendInvite)
        {
            var node = GetNode("node_invite");
            node.SetActive(true);
            Helper.GetChild<Image>(node, "avatar").sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/empty");
            Helper.GetChild<Text>(node, "txt_mail").text = Lang.Get("invite_text");
        } else if (_mail.AttachType != RewardType.None)
        {
            // A potion whose type is Energy gets its own node. The Potions indexer expects
            // AttachValue to be a known key.
            if (_mail.AttachType == RewardType.Potion && DataStorage.Potions[_mail.AttachValue].Type == PotionType.Energy)
            {
                var node = GetNode("node_energy");
                node.SetActive(true);
                node.GetComponent<MailEnergyGift>().Setup(_mail);
            }
            else
            {
                var node = GetNode("node_gift");
                node.SetActive(true);
                Helper.GetChild<RewardItem>(node, "gift").Setup(_mail.AttachType, _mail.AttachValue, true);
                Helper.GetChild<Text>(node, "txt_mail").text = string.Empty;
                var btn = Helper.GetChild<ButtonAnims>(node, "btn_ok");
                // The button is green while the attachment is still to be taken and grey once it
                // has been taken.
                if (!_mail.IsTookAttach)
                    btn.PaintToGreen();
                else
                    btn.PaintToGrey();
            }
        }
        else
        {
            var node = GetNode("node_text");
            node.SetActive(true);
            // Content holds words split by spaces. The first word is the language key of the
            // template, and the rest are keys whose translations fill its placeholders. For "a b
            // c", the template is Lang.Get("a") and the arguments are the translations of b and c.
            // One word gives an empty texts array.
            var split = _mail.Content.Split(' ');
            var texts = new string[split.Length-1];
            for (int i = 1; i < split.Length; i++)
            {
                texts[i - 1] = Lang.Get(split[i]);
            }
            var text = Helper.GetChild<Text>(node, "txt_mail");
            text.text = Lang.Get(split[0]);
            // The template is only formatted when it contains {0}.
            if (text.text.Contains("{0}"))
                text.text = string.Format(text.text, texts);
        }
    }

    /// <summary>
    /// Returns the first node whose GameObject name matches, or null when none does.
    /// </summary>
    private GameObject GetNode(string nodeName)
    {
        return NodeStorage.FirstOrDefault(x => x.name == nodeName);
    }
}
