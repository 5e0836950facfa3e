using System;

/// <summary>
/// A recorded road piece: its CHUNK_TYPE and its index in that kind's prefab list.
/// </summary>
[Serializable]
public class ChunkDef
{
	public byte type;
	public byte index;
}
