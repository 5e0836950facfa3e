using System.Text;
using UnityEngine;

namespace Drakkar.TextBox
{
	/// <summary>
	/// A text label: what it shows is rebuilt by UpdateText (from StringBuilder when one is set),
	/// and at the frame's end whenever Text has changed.
	/// </summary>
	public class CCText : MonoBehaviour
	{
		public string Text = string.Empty;
		public StringBuilder StringBuilder;

		internal string ShownText = string.Empty;
		private string builtText;

		public void UpdateText()
		{
			builtText = Text;
			ShownText = StringBuilder != null ? StringBuilder.ToString() : Text;
		}

		void LateUpdate()
		{
			if (Text != builtText)
				UpdateText();
		}
	}
}
