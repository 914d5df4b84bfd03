/*
 * Highlightable thumbnail entry that links a texture database entry to its image; SelectAsset
 * hands it to the explorer as the current asset.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssetExplorerThumbnailManager : AssetExplorerHighlightableEntryManager {
	public RawImage 			thumbnailImage;
	public AspectRatioFitter 	thumbnailRatio;
	
	public DatabaseTextureEntryManager 	databaseEntry;
	public AssetExplorerManager			explorer;
	
	public void SelectAsset() {
		explorer.SetCurrentAsset(this);
	}
}
