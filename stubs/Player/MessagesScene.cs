// Stand-in for the Unity scene "InGame": the messages part.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Messages(Transform hud)
    {
        var panel = Go("Messages", hud, false);
        var t = panel.transform;
        // The scripts sit on the HUD, so that the badge counts and listens from the game's entry.
        var ui = hud.gameObject.AddComponent<MessagesControllerUI>();
        var counters = new[] { "cantMessagesReceived", "cantMessagesPend" }.Select(n =>
        {
            var label = Label(n, Go(n + "Badge", t, false).transform, "0");
            Set(ui, n, label);
            return label;
        }).ToArray();
        var manager = hud.gameObject.AddComponent<MessagesManager>();
        Set(manager, "counters", counters);
        ui.dontReceivedMessages = Off(Label("dontReceivedMessages", t, "No tienes mensajes"));
        ui.dontSentMessages = Off(Label("dontSentMessages", t, "No has enviado mensajes"));
        Set(ui, "receivedPrefab", Row<ReceiveMessageUI>("MessageRow", "newMessagesCant", "Nuevo"));
        Set(ui, "recieveInvitationPrefab", Row<ReceiveMessageUI>("InvitationRow", "newMessagesCant", "Nuevo",
            "_pendingUi", "Pendiente", "_acceptedUi", "Aceptada", "_rejectedUi", "Rechazada"));
        Set(ui, "sentPrefab", Row<SentMessageUI>("SentRow"));
        Set(ui, "sentInvitationPrefab", Row<SentMessageUI>("SentInvitationRow"));
        Set(ui, "popupNewMessage", PopupWith<PopupNewMessageUI>("popupNewMessage", t, true));
        Set(ui, "popupReceived", PopupWith<PopupReceivedUI>("popupReceived", t, false));
        Set(ui, "popupInvitation", PopupWith<PopupInvitationUI>("popupInvitation", t, true));
        Fill(ui, t);
        Set(ui, "_refreshAnimation", Get<Button>(ui, "_refreshMessages").gameObject.AddComponent<Animation>());
        Btn("btnClose", t, () => panel.SetActive(false));
        var open = Btn("btnMessages", hud, () =>
        {
            panel.SetActive(true);
            manager.RefreshMessagesAndInvitations(() => { });
        }, "Mensajes");
        Get<Text>(hud.GetComponent<LocalPlayerUI>(), "badge").transform.SetParent(open.transform);
    }

    static GameObject Off(Component c)
    {
        c.gameObject.SetActive(false);
        return c.gameObject;
    }
}
