/*
 * Draws an on-screen debug log and a table of watched values. Log appends numbered lines to a
 * static string, and Expose stores key/value pairs. A hidden GameObject, created on demand, draws
 * both from OnGUI. Show, Hide, Clear and Expose do nothing outside debug builds, but Log still
 * appends text there.
 */
using UnityEngine;

public class DrakkarConsole : MonoBehaviour
{
	private const int FONTSIZE = 12;
	private const string odd = " - <color=#FFFFFFFF>";
	private const string even = " - <color=#00AAAAFF>";

	public static string console = string.Empty;
	public static int lineNumber = 0;
	public static int visibleLine = 0;
	private static bool alternate = true;
	private static GameObject go_console = null;
	private static DrakkarConsole instance;
	private GUIStyle style;
	private bool guiSetup;

	public static void Log(string text)
	{
		Show ();
		// Lines alternate between two colours. Each line is closed with </color> so the rich text
		// stays balanced.
		console += "\n" + lineNumber + (alternate ? odd : even) + text + "</color>";
		alternate = !alternate;
		lineNumber++;
		visibleLine++;
		// On the 11th log since the last trim, the buffer is cut to its last nine lines. It then
		// grows to 20 lines before the next trim.
		if (visibleLine > 10) {
			console = ClampString(console);
			visibleLine = 0;
		}
	}

	public static void Clear()
	{
		// Like Show, Hide and Expose, this returns early outside debug builds.
		if (!Debug.isDebugBuild) {
			return;
		}
		console = string.Empty;
		lineNumber = 0;
		Hide();
	}

	public static void Show()
	{
		if (!Debug.isDebugBuild) {
			return;
		}
		if( !instance )
		{
			CreateInstance();
		}
	}

	public static void Hide()
	{
		if (!Debug.isDebugBuild) {
			return;
		}
		// Clearing instance and go_console lets the next Show or Expose create a new console, in
		// this frame too.
		instance = null;
		Destroy (go_console);
		go_console = null;
	}

	public static System.Collections.Generic.Dictionary<string, string> exposed;
	public static void Expose(string param, object val)
	{
		if (!Debug.isDebugBuild) {
			return;
		}
		if(!instance)
		{
			CreateInstance();
		}
		if( exposed == null )
		{
			exposed = new System.Collections.Generic.Dictionary<string, string>();
		}
		// Repeated keys overwrite the stored value, so each parameter appears on one row.
		if (exposed.ContainsKey(param))
		{
			exposed[param] = val + "";
		}
		else
		{
			exposed.Add(param, val + "");
		}
	}


	void OnGUI()
	{
		if (!instance) {
			return;
		}
		if (!guiSetup) {
			SetupGUI();
		}
		GUI.skin.label= style;
		GUI.color = Color.green;
		// The log fills a 120-pixel box at the bottom of the left half. Exposed values are listed
		// from the top of the right half, 25 pixels per row.
		GUI.Label(new Rect(0, Screen.height - 120, Screen.width / 2, 120), console);
		if (exposed!=null && exposed.Count > 0)
		{
			int i = 0;
			foreach (System.Collections.Generic.KeyValuePair<string, string> pair in exposed)
			{
				GUI.Label(new Rect(Screen.width / 2, i * 25, Screen.width, 25), "<color=#00AAAAFF>" + pair.Key + ": </color><color=#FFFFFFFF>" + pair.Value + "</color>");
				i++;
			}
		}
		
		// Holding the Menu key closes the console.
		if (Input.GetKey(KeyCode.Menu))
		{
			Hide();
		}
	}

	private void SetupGUI()
	{
		style = new GUIStyle (GUI.skin.box);
		style.alignment = TextAnchor.LowerLeft;
		style.fontSize = FONTSIZE;
		style.fontStyle = FontStyle.Normal;
		style.richText = true;
		style.wordWrap = true;
		guiSetup = true;
	}

	private static string ClampString ( string str)
	{
		string result = string.Empty;
		string[] sep = new string[] { "\n" };
		string[] lines = str.Split(sep, System.StringSplitOptions.RemoveEmptyEntries);
		// The start index max(0, n - 9) keeps the last nine lines. RemoveEmptyEntries drops the
		// empty piece left by the leading newline.
		for (int i = Mathf.Max (0, lines.Length - 8 - 1); i < lines.Length; i++) {
			result += lines [i] + "\n";
		}
		return result;
	}

	private static void CreateInstance()
	{
		// No second console object is made while one is still referenced.
		if( go_console )
		{
			return;
		}

		go_console = new GameObject("Console");
		go_console.AddComponent<DrakkarConsole>();
		instance = go_console.GetComponent<DrakkarConsole>();
		go_console.hideFlags = HideFlags.HideInHierarchy;

		if( !instance )
		{
			Debug.LogError("Impossibile creare la console");
		}
		else
		{
			Drakkar.DDebug.Log("Console creata");
		}
	}
}
