/*
 * Stand-in for the plugin API's answer to a chat line. The host shows the line as the strongest
 * answer says, in this order: hidden, team chat, chat to all, shown as typed.
 */
namespace Addon
{
    public enum ChatType
    {
        CHAT_SHOW = 0,
        ChatContinue = CHAT_SHOW,
        CHAT_ALL = 1,
        CHAT_TEAM = 2,
        CHAT_HIDE = 3,
        ChatNone = CHAT_HIDE
    }
}
