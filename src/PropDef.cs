using System;

/// <summary>
/// A recorded prop: its index in the prop list (255 for an empty place) and its rotation packed in
/// a byte.
/// </summary>
[Serializable]
public class PropDef
{
	public byte index;
	public byte rot;
}
