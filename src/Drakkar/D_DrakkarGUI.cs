using System.Collections.Generic;

namespace Drakkar
{
	/// <summary>
	/// The registry of the GUIs in the scene: by name, the race's main GUI and the one last focused.
	/// </summary>
	public static class D_DrakkarGUI
	{
		public static Dictionary<string, DrakkarGUI> Table = new Dictionary<string, DrakkarGUI>();
		public static DrakkarGUI MainGUI;
		public static DrakkarGUI currentGUI;
	}
}
