// Stand-in for the Unity 4 engine: the immediate-mode GUI (labels drawn in the last frame are kept
// for the host to print) and the legacy Network (a server that nobody joins).
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum TextAnchor { LowerLeft = 6 }
	public enum FontStyle { Normal }

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public FontStyle fontStyle;
		public bool richText;
		public bool wordWrap;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			alignment = other.alignment;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			richText = other.richText;
			wordWrap = other.wordWrap;
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle label = new GUIStyle();
		public GUIStyle box = new GUIStyle();
	}

	public class GUI
	{
		/// <summary>The labels drawn in the last frame's OnGUI calls.</summary>
		public static readonly List<KeyValuePair<Rect, string>> labels = new List<KeyValuePair<Rect, string>>();
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;

		public static void Label(Rect position, string text) { labels.Add(new KeyValuePair<Rect, string>(position, text)); }
	}

	public enum RPCMode { Others = 1, All = 2, AllBuffered = 6 }
	public enum NetworkDisconnection { }
	public enum NetworkConnectionError { NoError = 0 }

	public struct NetworkPlayer
	{
		public string ipAddress;
	}

	/// <summary>A server can be started, but no client ever connects, so RPCs to others go nowhere.</summary>
	public class Network
	{
		public static string incomingPassword = string.Empty;
		public static bool isServer { get; private set; }
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			isServer = true;
			Engine.SendToAll("OnServerInitialized");
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect() { Disconnect(200); }

		public static void Disconnect(int timeout)
		{
			isServer = false;
		}

		internal static void Reset()
		{
			isServer = false;
			incomingPassword = string.Empty;
		}
	}

	public sealed class NetworkView : Behaviour
	{
		/// <summary>Calls the [RPC] method on this object's scripts when the mode includes this player; others are never connected.</summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (mode != RPCMode.All && mode != RPCMode.AllBuffered) return;
			foreach (Component c in gameObject.components.ToArray())
			{
				if (!(c is MonoBehaviour)) continue;
				foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetCustomAttribute<RPC>() != null && m.GetParameters().Length == args.Length) m.Invoke(c, args);
			}
		}
	}
}
