/*
 * Holds a colour, white until SetColor replaces it.
 */
using UnityEngine;

namespace Drakkar
{
	public class QuadMapper : MonoBehaviour
	{
		public Color color = Color.white;

		public void SetColor(Color c)
		{
			color = c;
		}
	}
}
