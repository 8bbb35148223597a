// Stand-in for the WebGL WebSocket plugin (WebSocket): used only in WebGL builds; there is no connection, so Recv
// gives nothing.
public class WebSocket
{
    public byte[] Recv()
    {
        return null;
    }
}
