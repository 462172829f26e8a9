using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// "Scenes/DailyChallenges", loaded additively over the menu: the popup (named "Popup", as the
    /// slots look it up) with the description, the accept button (its label is the first child),
    /// the done stamp, the close button and the strip of seven day slots, each with its "Status"
    /// image.
    /// </summary>
    public static class DailyChallengesScene
    {
        public static void Register()
        {
            Runtime.RegisterScene("Scenes/DailyChallenges", Build);
        }

        static void Build()
        {
            GameObject canvas = Scenes.Obj("DailyChallengesCanvas");
            GameObject popupObject = Scenes.Obj("Popup", canvas);
            DailyChallengesPopup popup = popupObject.AddComponent<DailyChallengesPopup>();

            popup.description = Scenes.Label("Description", popupObject, "");
            popup.iconAtlas = new SpriteAtlas();

            Button accept = Scenes.Button("AcceptChallengeButton", popupObject, popup.AcceptChallengeButtonCallback);
            accept.gameObject.AddComponent<Image>();
            Scenes.Label("Text", accept.gameObject, "");
            popup.acceptChallengeButton = accept.gameObject;

            GameObject stamp = Scenes.Obj("DoneStamp", popupObject);
            stamp.AddComponent<Image>();
            popup.DoneStamp = stamp.transform;

            Scenes.Button("CloseButton", popupObject, popup.CloseButtonCallback);

            GameObject strip = Scenes.Obj("Slots", popupObject);
            popup.slots = new DailyChallengeStatusSlot[7];
            for (int day = 0; day < popup.slots.Length; day++)
            {
                GameObject slotObject = Scenes.Obj("Slot" + (day + 1), strip);
                slotObject.AddComponent<Image>();
                Scenes.Obj("Status", slotObject).AddComponent<Image>();
                DailyChallengeStatusSlot slot = slotObject.AddComponent<DailyChallengeStatusSlot>();
                slot.Done = Runtime.BlankSprite("challenge_done", 64, 64);
                slot.Missed = Runtime.BlankSprite("challenge_missed", 64, 64);
                slot.LabelUp = Runtime.BlankSprite("label_up", 120, 160);
                slot.LabelDown = Runtime.BlankSprite("label_down", 120, 140);
                popup.slots[day] = slot;
            }
        }
    }
}
