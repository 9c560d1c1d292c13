namespace MinoLix.SocketClient.Message
{
    /// <summary>
    /// Kind of a render-server socket message, sent and read as the number in its "type" value.
    /// </summary>
    public enum MessageType
    {
        RegisterMessage = 0,
        HeartMessage = 1,
        CommunicationMessage = 2,
    }
}
