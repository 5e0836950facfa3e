// The GUI prefabs: the achievements list's item (an AchiItem whose root renderer gives the item's
// height).
using UnityEngine;
using Drakkar.TextBox;

namespace Example
{
	public static partial class Assets
	{
		static partial void Guis()
		{
			GuiAssets.AchiItem = Blank.Make("AchiItem", null);
			Blank.Renderer(GuiAssets.AchiItem, new Vector3(6, 1, 0.1f));
			Blank.Renderer(Blank.Make("icon", GuiAssets.AchiItem.transform), Vector3.one);
			Blank.Renderer(Blank.Make("Lock", GuiAssets.AchiItem.transform), Vector3.one);
			Blank.Add<CCText>("title", GuiAssets.AchiItem.transform);
			Blank.Add<CCText>("desc", GuiAssets.AchiItem.transform);
			Blank.Add<CCText>("prizeText", Blank.Make("Prize", GuiAssets.AchiItem.transform).transform);
			GuiAssets.AchiItem.AddComponent<AchiItem>();
		}
	}

	public static class GuiAssets
	{
		public static GameObject AchiItem;
	}
}
