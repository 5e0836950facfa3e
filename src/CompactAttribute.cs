/*
 * Empty PropertyAttribute marker that a property drawer can key on.
 */
using UnityEngine;

public class CompactAttribute : PropertyAttribute
{
	public CompactAttribute()
	{
	}
}
