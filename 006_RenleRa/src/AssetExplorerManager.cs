/*
 * Builds and runs a modal texture picker. On start it mirrors bundled Resources listings into a
 * hierarchy of folder and texture objects under the root category, builds the folder tree table
 * from that hierarchy, and fills the content table with the first folder's textures. Tree rows and
 * thumbnails call back into SetCurrentDirectory and SetCurrentAsset, which move the highlight and
 * refresh the content or details panel. Show stores the caller's callbacks; Open passes the chosen
 * entry to one, Cancel fires the other, and both hide the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class AssetExplorerManager : MonoBehaviour
{
	// Functions
	#region Behaviour Functions

	private void Start ()
	{
		// The root can be assigned in the inspector; otherwise it is located in the scene by
		// treeRootDirectoryName.
		if (treeRootDirectory == null)
		{
			treeRootDirectory = GameObject.Find(treeRootDirectoryName).GetComponent<DatabaseCategoryManager>();
		}

		if (treeRootDirectory != null)
		{
			// Order matters: the hierarchy must exist before the tree is built, building the tree
			// sets currentDirectory, and the layout decides which prefab and parent the content
			// rows use.
			IngestResources();
			CreateDirectoryTree();
			UpdateDirectoryLayout();

			// The column count is recalculated after a short delay so the panel width reflects the
			// finished layout.
			StartCoroutine ("UpdateDirectorySize");

			if (currentDirectory != null)
			{
				CreateDirectoryContent(currentDirectory.directory.GetCategoryPath());
			}
		}
	}

	#endregion

	// Functions
	#region Implementation

	public void Show (Action<DatabaseTextureEntryManager> selectDelegate, Action cancelDelegate)
	{
		// These callbacks replace any from an earlier Show; the window stays open until Open or
		// Cancel hides it.
		this.selectDelegate = selectDelegate;
		this.cancelDelegate = cancelDelegate;

		windowPanel.gameObject.SetActive(true);
	}

	// MonoBehaviour Functions

	void Update ()
	{
	}

	/// <summary>
	/// Both values are truncated to int before dividing, so partial columns are dropped: a
	/// 530.7-wide panel with 110.5-wide cells gives 530 / 110 = 4. A grid size below 1 truncates to
	/// 0 and the division throws.
	/// </summary>
	public int CalculateColumnCount (float inPanelWidth, float inGridSize)
	{
		return (int)inPanelWidth / (int)inGridSize;
	}

	public void Cancel ()
	{
		windowPanel.gameObject.SetActive(false);

		if (cancelDelegate != null)
		{
			cancelDelegate();
		}
	}

	public void CreateDirectoryContent (string inPath)
	{
		// Children without a texture entry component, such as folders, are skipped here.
		Transform[] categoryContents = treeRootDirectory.GetDatabaseCategoryContents(inPath);

		directoryTable.Clear();

		for (int i = 0; i < categoryContents.Length; i++)
		{
			if (categoryContents[i].GetComponent<DatabaseTextureEntryManager>() != null)
			{
				// Rows are keyed by entry id; the cast requires both the grid and list prefabs to
				// carry an AssetExplorerThumbnailManager.
				AssetExplorerThumbnailManager currentRow = (AssetExplorerThumbnailManager)directoryTable.CreateRow(categoryContents[i].GetComponent<DatabaseTextureEntryManager>().id);
				currentRow.SetTextField(0, categoryContents[i].GetComponent<DatabaseTextureEntryManager>().id);

				// Defaults are captured before any highlight is applied, otherwise unhighlighting
				// would restore the highlight colors.
				currentRow.SetDefaultColors();

				currentRow.SetHighlightColors(highlightedBGColor, highlightedTextColor);

				currentRow.thumbnailImage.texture = categoryContents[i].GetComponent<DatabaseTextureEntryManager>().textureImage;
				// The fitter keeps the thumbnail's proportions, e.g. a 512 x 256 texture gives
				// 2.0.
				if (currentRow.thumbnailImage.texture != null)
				{
					currentRow.thumbnailRatio.aspectRatio = (float)currentRow.thumbnailImage.texture.width / (float)currentRow.thumbnailImage.texture.height;
				}

				currentRow.databaseEntry = categoryContents[i].GetComponent<DatabaseTextureEntryManager>();
				currentRow.explorer = this;

				// Matching by instance ID keeps the chosen texture highlighted, and points
				// currentThumbnail at the new row, whenever the folder or layout is rebuilt.
				if (currentAsset != null)
				{
					if (currentRow.databaseEntry.GetInstanceID() == currentAsset.GetInstanceID())
					{
						currentRow.SetHighlightState(true);
						currentThumbnail = currentRow;
					}
					else
					{
						currentRow.SetHighlightState(false);
					}
				}
			}
		}

		directoryTable.FilterList();
	}

	void IngestResources ()
	{
		IngestFolder(treeRootDirectory.transform, "CustomSkins", "CustomSkins");
	}

	void IngestFolder (Transform parentTransform, string path, string name)
	{
		// Each level may hold a text asset named folders listing subfolders and one named files
		// listing images, one name per line; either may be absent.
		TextAsset folders = Resources.Load<TextAsset>(path + "/folders");

		if (folders != null)
		{
			StringReader reader = new StringReader(folders.text);

			while (reader.Peek() != -1)
			{
				// Lines are trimmed and blank ones skipped; each subfolder becomes a category
				// object under this one and is ingested depth first, before this level's files.
				string folderName = reader.ReadLine().Trim();

				if (folderName != string.Empty)
				{
					GameObject newFolder = Instantiate(templateFolder.gameObject);
					newFolder.name = folderName;

					DatabaseCategoryManager folderManager = newFolder.GetComponent<DatabaseCategoryManager>();
					folderManager.id = folderName;

					newFolder.transform.SetParent(parentTransform);

					IngestFolder(newFolder.transform, path + "/" + folderName, folderName);
				}
			}
		}

		TextAsset files = Resources.Load<TextAsset>(path + "/files");

		if (files != null)
		{
			StringReader reader = new StringReader(files.text);

			while (reader.Peek() != -1)
			{
				// The .png extension is stripped because Resources.Load takes paths without
				// extensions.
				string fileName = reader.ReadLine().Trim().Replace(".png", string.Empty);

				if (fileName != string.Empty)
				{
					IngestFile (parentTransform, path + "/" + fileName, fileName);
				}
			}
		}
	}

	void IngestFile (Transform parentTransform, string path, string name)
	{
		GameObject newFile = Instantiate(templateFile.gameObject);
		newFile.name = name;

		DatabaseTextureEntryManager fileManager = newFile.GetComponent<DatabaseTextureEntryManager>();
		fileManager.id = name;

		fileManager.textureImagePath = path;
		// A texture that fails to load leaves textureImage null and isTileable unchanged; one
		// imported with Repeat wrap mode counts as tileable.
		fileManager.textureImage = Resources.Load<Texture2D>(path);

		if (fileManager.textureImage != null)
		{
			fileManager.isTileable = fileManager.textureImage.wrapMode == TextureWrapMode.Repeat;
		}

		newFile.transform.SetParent(parentTransform);
	}

	public void CreateDirectoryTree ()
	{
		treeTable.Clear();

		GUI2TransitionManager rootTransitionManager = treeTable.GetComponent<GUI2TransitionManager>();
		// The transition list is rebuilt from scratch so rows from an earlier build are not kept.
		rootTransitionManager.transitionList = new List<GUI2Transition>();

		CreateDirectoryTreeEntry(treeRootDirectory, treeTable, rootTransitionManager);
	}

	/// <summary>
	/// Recurses over subcategories only, adding one row per category to parentTable and that
	/// category's children to the row's subTable; returns true when inCategory has any subcategory,
	/// which marks the parent row as expandable.
	/// </summary>
	public bool CreateDirectoryTreeEntry (DatabaseCategoryManager inCategory, GUI2TableManager parentTable, GUI2TransitionManager inTransitionManager)
	{
		bool childrenDetected = false;
		Transform[] categoryContents = inCategory.GetDatabaseCategoryContents(string.Empty);

		for (int i = 0; i < categoryContents.Length; i++)
		{
			if (categoryContents[i].GetComponent<DatabaseCategoryManager>() != null)
			{
				DatabaseCategoryManager subCategory = categoryContents[i].GetComponent<DatabaseCategoryManager>();

				childrenDetected = true;

				AssetExplorerTreeEntryManager currentRow = (AssetExplorerTreeEntryManager)parentTable.CreateRow(categoryContents[i].GetComponent<DatabaseCategoryManager>().id);

				// The first row created, the first top-level folder, becomes the initial current
				// directory.
				if (currentDirectory == null)
				{
					currentDirectory = currentRow;
				}

				currentRow.SetTextField(0, categoryContents[i].GetComponent<DatabaseCategoryManager>().id);
				currentRow.directory = subCategory;
				currentRow.explorer = this;
				currentRow.SetDefaultColors();
				currentRow.SetHighlightColors(highlightedBGColor, highlightedTextColor);

				if (inTransitionManager != null)
				{
					inTransitionManager.transitionList.Add(currentRow.transition);
				}

				bool subHasChildren = CreateDirectoryTreeEntry(subCategory, currentRow.subTable, currentRow.transitionManager);

				if (subHasChildren == true)
				{
					currentRow.hasSubdirectory = true;
					currentRow.UpdateButton();
				}

				// At the root level the root manager's transition is applied after each top-level
				// row is added.
				if (inCategory.rootCategory == true)
				{
					inTransitionManager.SetTransition (string.Empty, true);
				}
			}
		}

		return childrenDetected;
	}

	public void DisplayCurrentAssetDetails ()
	{
		Texture2D texture = currentThumbnail.databaseEntry.textureImage;
		infoPanelImage.texture = texture;
		if (texture != null)
		{
			infoPanelImageRatio.aspectRatio = (float)texture.width / (float)texture.height;
		}
		// Opaque white shows the texture untinted.
		infoPanelImage.color = new Color (1f, 1f, 1f, 1f);

		// The details read as id, size and an optional flag on separate lines, e.g. Bricks, 512 x
		// 512, Tileable.
		string currentID = currentThumbnail.databaseEntry.id;
		string currentSize = texture == null ? "?" : texture.width + " x " + texture.height;
		string currentDetails = currentID + "\n" + currentSize;

		if (currentThumbnail.databaseEntry.isTileable == true)
		{
			currentDetails += "\nTileable";
		}

		infoPanelDetails.text = currentDetails;
	}

	public void HighlightDirectory (DatabaseCategoryManager inCategory)
	{
	}
	
	public void Open ()
	{
		Debug.Log ("Opening current asset");

		if (selectDelegate != null)
		{
			// The callback receives currentAsset as it stands, which is null if no thumbnail was
			// ever chosen.
			selectDelegate (currentAsset);
		}

		windowPanel.gameObject.SetActive(false);
	}

	public void SetCurrentAsset (AssetExplorerThumbnailManager inAsset)
	{
		// Only one thumbnail is highlighted at a time; currentAsset keeps the entry itself, so the
		// choice survives the rows being rebuilt.
		if (currentThumbnail != null)
		{
			currentThumbnail.SetHighlightState(false);
		}

		currentThumbnail = inAsset;
		currentAsset = inAsset.databaseEntry;
		currentThumbnail.SetHighlightState(true);

		DisplayCurrentAssetDetails();
	}

	public void SetCurrentDirectory (AssetExplorerTreeEntryManager inDirectory)
	{
		if (currentDirectory != null)
		{
			currentDirectory.SetHighlightState(false);
		}

		currentDirectory = inDirectory;
		currentDirectory.SetHighlightState(true);

		// Changing folder rebuilds the rows; the chosen asset is re-highlighted only if it lives
		// in this folder.
		CreateDirectoryContent(currentDirectory.directory.GetCategoryPath());
	}

	public void SetDetailsPanelState (bool inState)
	{
		if (infoPanel.gameObject.activeSelf == true && inState == false)
		{
			infoPanel.gameObject.SetActive(false);
		}

		else if (infoPanel.gameObject.activeSelf == false && inState == true)
		{
			infoPanel.gameObject.SetActive(true);
		}

		// The columns are recalculated after the delay because showing or hiding the panel can
		// change the space left for the grid.
		StartCoroutine ("UpdateDirectorySize");
	}

	public void SetDirectoryLayout (int inLayoutType)
	{
		// The int comes from UI events and follows the enum order: 0 is Grid, 1 is Vertical.
		directoryDisplayType = (LayoutType)inLayoutType;

		UpdateDirectoryLayout();
	}

	public void ToggleDetailsPanelState ()
	{
		SetDetailsPanelState(infoPanel.gameObject.activeSelf == false);
	}

	public void UpdateDirectoryLayout ()
	{
		// The old container is hidden before rowParent is swapped, so only the active layout's
		// container ends up visible.
		directoryTable.rowParent.gameObject.SetActive(false);

		switch (directoryDisplayType)
		{
		case LayoutType.Grid : 
			directoryTable.rowPrefabName = directoryGridPrefabName;
			directoryTable.rowParent = directoryGridParent;
			UpdateGridColumnCount();
			break;
		case LayoutType.Vertical : 
			directoryTable.rowPrefabName = directoryListPrefabName;
			directoryTable.rowParent = directoryListParent;
			break;
		default : 
			break;
		}

		directoryTable.rowParent.gameObject.SetActive(true);

		if (currentDirectory != null)
		{
			// Rows are rebuilt so they use the newly chosen prefab and parent.
			CreateDirectoryContent(currentDirectory.directory.GetCategoryPath());
		}
	}

	public IEnumerator UpdateDirectorySize ()
	{
		// The wait lets the UI layout settle before the panel is measured.
		yield return new WaitForSeconds(resizeDelay);

		UpdateGridColumnCount();
	}

	public void UpdateGridColumnCount ()
	{
		// Each column takes the cell width plus horizontal spacing, e.g. a 600-wide panel with
		// 100-wide cells and 10 spacing gives 600 / 110 = 5 columns.
		directoryGridParent.GetComponent<GridLayoutGroup>().constraintCount = CalculateColumnCount(directoryPanel.sizeDelta.x, directoryGridParent.GetComponent<GridLayoutGroup>().cellSize.x + directoryGridParent.GetComponent<GridLayoutGroup>().spacing.x);
	}
	#endregion

	/// <summary>
	/// currentAsset is the entry Open returns, currentThumbnail is its row in the current view, and
	/// currentDirectory is the highlighted tree row whose folder fills the content table.
	/// </summary>
	public DatabaseTextureEntryManager currentAsset;
	public AssetExplorerThumbnailManager currentThumbnail;
	public AssetExplorerTreeEntryManager currentDirectory;

	[Space]
	public RectTransform windowPanel;

	[Space]
	public RectTransform treePanel;
	public GUI2TableManager treeTable;
	public DatabaseCategoryManager treeRootDirectory;
	public DatabaseCategoryManager templateFolder;
	public DatabaseTextureEntryManager templateFile;
	public string treeRootDirectoryName;

	[Space]
	public RectTransform directoryPanel;
	public GUI2TableManager directoryTable;
	public LayoutType directoryDisplayType;
	public string directoryGridPrefabName;
	public string directoryListPrefabName;
	public Transform directoryGridParent;
	public Transform directoryListParent;
	/// <summary>
	/// Seconds to wait before measuring the panel for the column count.
	/// </summary>
	private float resizeDelay = 0.025f;

	[Space]
	public RectTransform infoPanel;
	public RawImage infoPanelImage;
	public AspectRatioFitter infoPanelImageRatio;
	public Text infoPanelDetails;

	[Space]
	public InputField searchField;

	[Space]
	public Button selectButton;
	public Button cancelButton;

	[Space]
	public Color highlightedBGColor;
	public Color highlightedTextColor;

	private Action<DatabaseTextureEntryManager> selectDelegate;
	private Action cancelDelegate;

	public enum LayoutType
	{
		Grid,
		Vertical
	}
}
