/*
 * Database entry that adds a texture, its path and a tileable flag.
 */
using UnityEngine;

public class DatabaseTextureEntryManager : DatabaseEntryManager {
	public Texture2D			textureImage;
	public string				textureImagePath;
	public bool					isTileable;
}
