using LitJson;

namespace MinoLix.SocketClient.Message
{
    /// <summary>
    /// A message another client sent through the render server.
    /// </summary>
    public delegate void OnRecCommunicationMsg(JsonData message);
}
