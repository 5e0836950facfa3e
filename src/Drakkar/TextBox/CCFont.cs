using UnityEngine;

namespace Drakkar.TextBox
{
	/// <summary>
	/// A bitmap font asset for CCText.
	/// </summary>
	public class CCFont : ScriptableObject
	{
	}
}
