/// <summary>
/// The game server's base address, ending in "/"; HTTP builds every request URL from it.
/// </summary>
public class HttpServerAddress
{
    public string url;

    public HttpServerAddress(string url)
    {
        this.url = url;
    }
}
