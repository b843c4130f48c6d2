/*
 * Message and invitation records; tempId is set on the client so that a send reply can be matched
 * before the server id is known.
 */
namespace NorviRen.FollowDORLATRA.Mensajeria
{
    public class Message
    {
        public string id, tempId, from, to;
        public Content message;
        public MessageState currentState;

        public enum MessageState { Pending, Sent, Received, Read }
    }

    public class Invitation
    {
        public string id, from, email, message;
        public InvitationState currentState;

        public enum InvitationState { Pending, Acepted, Rejected, InOtherEteam, NotIngame }
    }
}
