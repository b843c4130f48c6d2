/*
 * Exercises the messages screen end to end by driving scripted players against an in-process
 * server, and checks the rules of Conversation directly. Inbox builds each sign-in script, and the
 * Hud helpers cut the printed output into screens at the "--- screen" marker. Tests that need a
 * second player, or need to change server data mid-run, start one player on a pool task and use
 * Until to poll server state before acting. Assertions read both the shown HUD lines and the
 * server's Messages and Invitations JSON arrays.
 */
using Newtonsoft.Json.Linq;
using NorviRen.FollowDORLATRA.Mensajeria;
using static NorviRen.FollowDORLATRA.Mensajeria.Message.MessageState;

public class MessagesTests
{
    // Each running player ties up a pool thread (its output read); the in-process server needs free ones.

    // Signs in (own PlayerPrefs, so players may run side by side), does `first`, opens the messages screen, then does `then`.
    static string Inbox(GameRun g, string nick, string then, string first = "") => g.Play("gps -34.6037 -58.3816; click btnLoginSession; type inputUserLogin " + nick
        + "; type inputPassLogin secreto1; click btnLogin; wait 1; " + first + "click btnMessages; wait 1; " + then + "; show", "PREFS_DIR=" + Path.Combine(g.Prefs, nick));

    /// <summary>
    /// Joins every line GameRun.Screen finds under "HUD", so one Contains check can match any HUD
    /// element.
    /// </summary>
    static string Hud(string o) => string.Join("\n", GameRun.Screen(o, "HUD"));

    // The HUD at the show before the last one.
    static string HudBefore(string o) => Hud(GameRun.Before(o));

    // The HUD at the n-th show.
    static string HudAt(string o, int n) => Hud(string.Join("--- screen", o.Split("--- screen")[..(n + 1)]));

    /// <summary>
    /// Polls done every 20 ms while run is still going and returns on the first true. If run
    /// finishes first, it returns without done ever holding, and the caller's later assertions fail
    /// instead.
    /// </summary>
    static void Until(Func<bool> done, Task run)
    {
        while (!run.IsCompleted)
        {
            // First throws InvalidOperationException while no entry matches yet, as in State, so
            // that case counts as not done.
            try { if (done()) return; } catch (InvalidOperationException) { }
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Reads currentState of the entry with the given id and throws if no entry has it.
    /// </summary>
    static string State(JArray list, string id) => (string)list.First(m => (string)m["id"] == id)["currentState"];

    [Fact]
    public void InboxShowsNoMessagesThenRefreshFetchesAndCounts()
    {
        using var g = new GameRun();
        // zero shows the empty screen, sends Hola, then refreshes twice. The wait 10 between the
        // refreshes gives the test time to add a message to the server.
        var zero = Task.Run(() => Inbox(g, "zero", "show; click btnNewMessage; wait 1; type popupNewMessage/text Hola; click popupNewMessage/send; click _refreshMessages; wait 10; show; click _refreshMessages; wait 1"));
        // More than two server messages means zero's message has arrived; only then is ana's
        // message added, so it is expected to appear through the second refresh.
        Until(() => g.Server.Messages.Count > 2, zero);
        g.Server.Messages.Add(JObject.Parse("{id:'9',from:'ana',to:'zero',message:{nickname:'ana',text:'Te espero'},currentState:'Sent'}"));
        var o = zero.Result;
        // HudAt keeps the output only up to the first show, which comes before anything is sent.
        var before = HudAt(o, 1);
        Assert.Contains("dontReceivedMessages: \"No tienes mensajes\"", before);
        Assert.Contains("dontSentMessages: \"No has enviado mensajes\"", before);
        Assert.DoesNotContain("Exception", o);
        // The show before last follows the first refresh, and its one sent row already reads Sent.
        Assert.EndsWith("\"Sent\"", Assert.Single(GameRun.Screen(GameRun.Before(o), "SentRow(Clone)/state")));
        var after = Hud(o);
        Assert.Contains("MessageRow(Clone)/emisorName: \"ana\"", after);
        Assert.Contains("MessageRow(Clone)/message: \"Te espero\"", after);
        // ana's message alone makes both the received counter and the badge 1.
        Assert.Contains("cantMessagesReceived: \"1\"", after);
        Assert.Contains("btnMessages/badge: \"1\"", after);
        Assert.Contains("SentRow(Clone)/state: \"Sent\"", after);
        Assert.DoesNotContain("dontReceivedMessages", after);
        Assert.DoesNotContain("dontSentMessages", after);
    }

    [Fact]
    public void ReadingAMessageShowsItConfirmsOnceAndLowersCounts()
    {
        using var g = new GameRun();
        // The extra show catches the map HUD before the screen opens. The row from juan is opened,
        // closed and opened again, yet the badge drops only from 2 to 1.
        var o = Inbox(g, "maria", "show; click MessageRow(Clone)/btnFriendBox; click popupReceived/close; click MessageRow(Clone)/btnFriendBox; wait 1", "show; ");
        Assert.Contains("btnMessages/badge: \"2\"", HudAt(o, 1));
        var before = HudBefore(o);
        Assert.Contains("MessageRow(Clone)/newMessagesCant: \"Nuevo\"", before);
        Assert.Contains("MessageRow(Clone)/emisorName: \"juan\"", before);
        Assert.Contains("cantMessagesReceived: \"1\"", before);
        Assert.Contains("btnMessages/badge: \"2\"", before);
        Assert.Contains("SentRow(Clone)/state: \"Read\"", before);
        var after = Hud(o);
        Assert.Contains("popupReceived/from: \"juan\"", after);
        Assert.Contains("popupReceived/text: \"Hola María, ¿jugamos?\"", after);
        Assert.Contains("btnMessages/badge: \"1\"", after);
        Assert.DoesNotContain("cantMessagesReceived", after);
        Assert.DoesNotContain("MessageRow(Clone)/newMessagesCant", after);
        Assert.Equal("Read", State(g.Server.Messages, "1"));
    }

    [Fact]
    public void WrittenMessageIsSentWithTheServerIdAndReachesTheAddressee()
    {
        using var g = new GameRun();
        // lucia shows the map, waits 30 while pedro writes to her, and shows again. Only then does
        // she open the screen and reply from the received popup.
        var lucia = Task.Run(() => Inbox(g, "lucia", "click MessageRow(Clone)/btnFriendBox; click popupReceived/reply; wait 1", "show; wait 30; show; "));
        // Waits until the server lists lucia online, so pedro writes while she is signed in and
        // waiting.
        Until(() => g.Server.Online.Values.Any(p => (string)p["nickname"] == "lucia"), lucia);
        var o = Inbox(g, "pedro", "click btnNewMessage; wait 1; select popupNewMessage/friends 1; type popupNewMessage/text Hola Lucía; click popupNewMessage/send; wait 1");
        Assert.Contains("SentRow(Clone)/addressee: \"lucia\"", Hud(o));
        Assert.Contains("SentRow(Clone)/state: \"Sent\"", Hud(o));
        // 5 is the id the server gave pedro's new message, and it is addressed to lucia.
        Assert.Equal("lucia", (string)g.Server.Messages.Single(m => (string)m["id"] == "5")["to"]);
        var seen = lucia.Result;
        // Her first show comes before pedro's message exists, her second after it.
        Assert.DoesNotContain("badge", HudAt(seen, 1));
        Assert.Contains("btnMessages/badge: \"1\"", HudAt(seen, 2));
        var l = Hud(seen);
        Assert.Contains("MessageRow(Clone)/message: \"Hola Lucía\"", l);
        // Replying opens the new-message popup with pedro already chosen.
        Assert.Contains("popupNewMessage/friends: choice \"pedro\"", l);
    }

    [Fact]
    public void SentMessageStaysPendingWithoutTheServerAnswer()
    {
        using var g = new GameRun();
        // maria opens a received row from inside the new-message popup, which marks message 1
        // Read; the wait 5 leaves time to stop the server before she sends.
        var maria = Task.Run(() => Inbox(g, "maria", "click btnNewMessage; wait 1; click MessageRow(Clone)/btnFriendBox; wait 5; click popupNewMessage/send; wait 1"));
        // Message 1 turning Read shows her client has reached the server; stopping it then leaves
        // her send without an answer.
        Until(() => State(g.Server.Messages, "1") == "Read", maria);
        g.Server.Stop();
        var o = Hud(maria.Result);
        Assert.Contains("SentRow(Clone)/state: \"Pending\"", o);
        Assert.Contains("cantMessagesPend: \"1\"", o);
    }

    [Fact]
    public void InvitationsAreAnsweredAndShowTheirState()
    {
        using var g = new GameRun();
        // pedro rejects his invitation on a pool task while maria accepts hers on this thread.
        var pedro = Task.Run(() => Inbox(g, "pedro", "click InvitationRow(Clone)/btnFriendBox; click popupInvitation/reject; wait 1"));
        var o = Inbox(g, "maria", "click InvitationRow(Clone)/btnFriendBox; wait 1; show; click popupInvitation/accept; wait 1");
        var before = HudBefore(o);
        Assert.Contains("InvitationRow(Clone)/_pendingUi: \"Pendiente\"", before);
        Assert.Contains("popupInvitation/emisorName: \"juan\"", before);
        Assert.Contains("InvitationRow(Clone)/_acceptedUi: \"Aceptada\"", Hud(o));
        Assert.Contains("btnMessages/badge: \"1\"", Hud(o));
        Assert.Contains("InvitationRow(Clone)/_rejectedUi: \"Rechazada\"", Hud(pedro.Result));
        // Invitation 3 is the one maria accepts and 4 the one pedro rejects; "Acepted" is the
        // state as stored.
        Assert.Equal(("Acepted", "Rejected"), (State(g.Server.Invitations, "3"), State(g.Server.Invitations, "4")));
        // juan signs in after both answers, so his sent invitation to maria already shows her
        // acceptance.
        var juan = Hud(Inbox(g, "juan", "wait 1"));
        Assert.Contains("SentInvitationRow(Clone)/addressee: \"maria@example.com\"", juan);
        Assert.Contains("SentInvitationRow(Clone)/state: \"Acepted\"", juan);
        Assert.DoesNotContain("badge", juan);
    }

    /// <summary>
    /// Builds a Message with only id and state set, enough for the Conversation checks.
    /// </summary>
    static Message M(string id, Message.MessageState s) => new Message { id = id, currentState = s };

    [Fact]
    public void UnreadCountCountsReceivedOnesAndDropsWhenRead()
    {
        var c = new Conversation();
        // A new Conversation throws on GetUnreadCount until received messages are added.
        Assert.Throws<NullReferenceException>(() => c.GetUnreadCount());
        c.AddReceivedMessages(new[] { M("1", Received), M("2", Read), M("3", Received) });
        // Only the two Received entries count; "2" is already Read.
        Assert.Equal(2, c.GetUnreadCount());
        c.UpdateReceived("3", Read);
        Assert.Equal(1, c.GetUnreadCount());
        var copy = M("1", Received);
        // Receiving a message whose id is already stored makes GetReceivedMessage return the new
        // object.
        c.ReceiveMessage(copy);
        Assert.Same(copy, c.GetReceivedMessage("1"));
        // An unknown id throws rather than returning null.
        Assert.Throws<NullReferenceException>(() => c.GetReceivedMessage("9"));
    }

    [Fact]
    public void UpdateSentCountsBackFromTheNewest()
    {
        var c = new Conversation();
        Message a = M(null, Pending), b = M(null, Pending);
        c.SendMessage(a);
        c.SendMessage(b);
        // Index 0 is the newest sent message, b; the third argument sets its id.
        c.updateSent(0, Sent, "7");
        Assert.Equal(("7", Sent, Pending), (b.id, b.currentState, a.currentState));
        // Index 1 reaches a, and with no id argument a keeps its null id.
        c.updateSent(1, Sent);
        Assert.Null(a.id);
        c.UpdateSentMessages("7", Read);
        Assert.Equal(Read, b.currentState);
        // With two sent messages, index 2 is out of range.
        Assert.Throws<ArgumentOutOfRangeException>(() => c.updateSent(2, Sent));
    }
}
