// Stand-in for the LAN announcer: it keeps the announced server name and type and sends nothing.
public class UDPServer
{
	public static string ServerName;
	public static string ServerType;
	public static bool Running;

	public static void Create(string serverName, string type)
	{
		ServerName = serverName;
		ServerType = type;
		Running = true;
	}
}
