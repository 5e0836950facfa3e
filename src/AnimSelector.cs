/*
 * Empty PropertyAttribute marker that a property drawer can key on.
 */
using UnityEngine;

public class AnimSelector : PropertyAttribute
{
	public AnimSelector()
	{
	}
}
