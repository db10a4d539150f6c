using UnityEngine;

/// <summary>
/// A downloaded texture and the bytes it was made from.
/// </summary>
public class TextureDataRes
{
	public Texture2D texture;
	public byte[] binaryData;
}
