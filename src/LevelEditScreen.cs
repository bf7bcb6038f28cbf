/*
 * Runs the level editor screen: a horizontal palette of piece types above a grid of board cells,
 * where each cell has a piece slot and an item slot. Showing the screen hooks up button and item
 * events and spawns palette and board items from the manager's pool. When a preview string is set,
 * it then refills the board from the stored editor level. Hiding unhooks the same handlers and
 * returns the items. Board clicks read the shared _currentPieceSelect, _currentPieceBoard and
 * _isLinking to decide whether to place, clear, link or inspect, and UpdateInfo redraws the side
 * panel from the selected cell.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelEditScreen : BaseScreen
{
	/// <summary>
	/// Its ScrollRect is cached in OnInitialize so OnHide can reset the palette scroll position.
	/// </summary>
	public RectTransform scrollView;
	/// <summary>
	/// Parent of the palette items; CreatePieces widens it to fit them all.
	/// </summary>
	public RectTransform content;
	/// <summary>
	/// Parent of the board items; CreateBoard sizes it to the grid and centres it.
	/// </summary>
	public RectTransform boardContent;

	public Button deselectButton;

	public Text infoTypeLabel;

	public Button infoActiveButton;
	public Text infoActiveLabel;

	public Button infoPlayerButton;
	public Text infoPlayerLabel;

	public Button infoTokenButton;
	public Text infoTokenLabel;

	public Button infoStateButton;
    public Text infoStateLabel;

	public Button infoSpotlightButton;
	public Text infoSpotlightLabel;

	public Button infoSpotlightIdButton;
	public Text infoSpotlightIdLabel;

	public Button infoSpotlightRotationButton;
	public Text infoSpotlightRotationLabel;

	public Button infoRotationButton;
	public Text infoRotationLabel;

	/// <summary>
	/// Shown with the selected piece's data only while that piece is a trap.
	/// </summary>
	public LevelAttackDirections attackDirections;

	public LabelButton linkButton;
	public LabelButton unlinkButton;
	public LabelButton saveButton;
	public LabelButton previewButton;
	public LabelButton cancelButton;
	public IconButton settingsButton;

	/// <summary>
	/// Set by the link button; the next board click then tries to link a target instead of only
	/// selecting. It is cleared by OnShow, deselect, any palette click, and any board click made
	/// while linking.
	/// </summary>
	private bool _isLinking;

	private ScrollRect _scrollRect;
	private List<LevelPieceSelectItem> _selectPieces;
	private List<LevelPieceBoardItem> _boardPieces;

	/// <summary>
	/// While non-null, board clicks place this piece type instead of inspecting the clicked cell.
	/// </summary>
	private LevelPieceSelectItem _currentPieceSelect;
	/// <summary>
	/// The cell whose settings the side panel shows; null means the panel is cleared.
	/// </summary>
	private LevelPieceBoardItem _currentPieceBoard;

	public List<LevelPieceBoardItem> boardPieces
	{
		get
		{
			return _boardPieces;
		}
	}

	protected override void OnInitialize ()
	{
		attackDirections.Initialize();
		_scrollRect = scrollView.GetComponent<ScrollRect> ();
	}

	/// <summary>
	/// Every listener added here is removed in OnHide, so showing the screen again does not
	/// subscribe twice.
	/// </summary>
	protected override void OnShow ()
	{
		_isLinking = false;

		deselectButton.onClick.AddListener (OnDeselectClick);

		infoActiveButton.onClick.AddListener (OnInfoActiveClick);
		infoPlayerButton.onClick.AddListener (OnInfoPlayerClick);
		infoTokenButton.onClick.AddListener (OnInfoTokenClick);
		infoStateButton.onClick.AddListener (OnInfoStateClick);
		infoSpotlightButton.onClick.AddListener (OnInfoSpotlightClick);
		infoSpotlightIdButton.onClick.AddListener (OnInfoSpotlightIdClick);
		infoSpotlightRotationButton.onClick.AddListener (OnInfoSpotlightRotationClick);
		infoRotationButton.onClick.AddListener (OnInfoRotationClick);

		linkButton.OnButtonClick += OnLinkClick;
		unlinkButton.OnButtonClick += OnUnlinkClick;
		saveButton.OnButtonClick += OnSaveClick;
		previewButton.OnButtonClick += OnPreviewClick;
		cancelButton.OnButtonClick += OnCancelClick;
		settingsButton.OnButtonClick += OnSettingsClick;

		// The board must exist before UpdateInfo and before the preview reload, because the reload
		// fills the board items already in _boardPieces.
		CreatePieces ();
		CreateBoard ();

		UpdateInfo ();

		// After a preview, the board is rebuilt from LevelEditorGlobals.editorStringLevel.
		// OnCancelClick empties both strings, so the screen then opens blank.
		if(LevelEditorGlobals.previewStringLevel != string.Empty)
		{
			UpdateEditorFromPreview();
		}
	}

	protected override void OnHide ()
	{
		// Hacky reset of scroll view position for next load
		_scrollRect.horizontalNormalizedPosition = 0f;

		deselectButton.onClick.RemoveListener (OnDeselectClick);

		infoActiveButton.onClick.RemoveListener (OnInfoActiveClick);
		infoPlayerButton.onClick.RemoveListener (OnInfoPlayerClick);
		infoTokenButton.onClick.RemoveListener (OnInfoTokenClick);
		infoStateButton.onClick.RemoveListener (OnInfoStateClick);
		infoSpotlightButton.onClick.RemoveListener (OnInfoSpotlightClick);
		infoSpotlightIdButton.onClick.RemoveListener (OnInfoSpotlightIdClick);
		infoSpotlightRotationButton.onClick.RemoveListener (OnInfoSpotlightRotationClick);
		infoRotationButton.onClick.RemoveListener (OnInfoRotationClick);

		linkButton.OnButtonClick -= OnLinkClick;
		unlinkButton.OnButtonClick -= OnUnlinkClick;
		saveButton.OnButtonClick -= OnSaveClick;
		previewButton.OnButtonClick -= OnPreviewClick;
		cancelButton.OnButtonClick -= OnCancelClick;
		settingsButton.OnButtonClick -= OnSettingsClick;

		// Both lists are emptied here and rebuilt from the pool on the next OnShow.
		RemovePieces ();
		RemoveBoard ();
	}

	/// <summary>
	/// Shortcuts on key release: Space deselects and P previews. Both are ignored while the file
	/// browser window is open, so typing in it does not trigger them.
	/// </summary>
	private void Update()
	{
		if(!LevelEditorManager.instance.fileBrowser.IsWindowOpen)
		{
			if(Input.GetKeyUp(KeyCode.Space))
			{
				OnDeselectClick();
			}
			else if(Input.GetKeyUp(KeyCode.P))
			{
				OnPreviewClick();
			}
		}
	}

	#region pieces
	
	/// <summary>
	/// Lays the palette out left to right. Each item is anchored at startingX, which then moves on
	/// by the item's width plus 40, rounded. A trailing 60 is added before the content width is
	/// set. Example: two items 100 wide sit at 90 and 230, and the content ends at 370 + 60 = 430.
	/// </summary>
	private void CreatePieces()
	{
		_selectPieces = new List<LevelPieceSelectItem> ();
		List<LevelEditorPieceData> pieces = LevelEditorManager.instance.pieces;

		float startingX = 90f;

		LevelPieceSelectItem item;
		
		foreach (LevelEditorPieceData data in pieces)
		{
			item = LevelEditorManager.instance.pool.Spawn("Piece Select Item").GetComponent<LevelPieceSelectItem>();
			item.name = "Piece Select Item";
			// SetParent keeps world position by default, so scale and local position are reset
			// before the item is anchored.
			item.rectTransform.SetParent(content);
			item.rectTransform.localScale = new Vector3(1f, 1f, 1f);
			item.rectTransform.localPosition = Vector3.zero;
			item.rectTransform.anchoredPosition = new Vector2(startingX, 0f);

			item.OnItemClick += OnPieceSelectClick;
			item.Initialize(data);
			item.Show();

			startingX += Mathf.Round(item.rectTransform.sizeDelta.x + 40f);

			_selectPieces.Add(item);
		}

		startingX += 60f;

		content.sizeDelta = new Vector2(startingX, content.sizeDelta.y);
	}

	/// <summary>
	/// Handlers are detached before each item goes back to the pool, so a respawned item does not
	/// call this screen's old handler.
	/// </summary>
	private void RemovePieces()
	{
		foreach(LevelPieceSelectItem item in _selectPieces)
		{
			item.OnItemClick -= OnPieceSelectClick;
			item.Remove();
		}
		
		_selectPieces.Clear();
	}

	/// <summary>
	/// Builds two items per cell, the piece slot first and then the item slot. Columns come from
	/// dimension 1 of the size grid and rows from dimension 0. The list is ordered column by
	/// column, so a cell's slots sit at index (x * tileY + y) * 2, plus 1 for the item slot.
	/// </summary>
	private void CreateBoard()
	{
		_boardPieces = new List<LevelPieceBoardItem> ();

		bool[,] boardSize = LevelManager.GetBoardSize(LevelEditorManager.instance.boardSize);

		int tileX = boardSize.GetLength (1);
		int tileY = boardSize.GetLength (0);

		float itemWidth = 172;
		float itemHeight = 172;
        
		for (int x = 0; x < tileX; x++)
		{
			for (int y = 0; y < tileY; y++)
			{
				_boardPieces.Add(CreateBoardItem(x, y, (int)itemWidth, (int)itemHeight, false));
				_boardPieces.Add(CreateBoardItem(x, y, (int)itemWidth, (int)itemHeight, true));
			}
		}

		boardContent.sizeDelta = new Vector2 (tileX * itemWidth, tileY * itemHeight);
		// Shifting left by half the width centres the board horizontally on its anchor.
		boardContent.SetX(-boardContent.GetWidth() / 2f);

		// The board is centred vertically in a band from -590 down to -2410, which is 1820 units
		// tall. Example: 5 rows give a height of 860, so Y = -590 - (1820 - 860) / 2 = -1070.
		int topEdge = -590;
		int bottomEdge = -2410;
		float contentHeight = topEdge - bottomEdge;

		boardContent.SetY(topEdge - (contentHeight - boardContent.GetHeight()) / 2f);
	}

	/// <summary>
	/// Larger y values are drawn lower, because y is negated. The piece slot sits half a cell below
	/// the item slot of the same cell. Example: with x=1, y=2 and size 172, the item slot is at
	/// (172, -344) and the piece slot at (172, -430).
	/// </summary>
	private LevelPieceBoardItem CreateBoardItem(int x, int y, int itemWidth, int itemHeight, bool isItem)
	{
		LevelPieceBoardItem item = LevelEditorManager.instance.pool.Spawn("Piece Board Item").GetComponent<LevelPieceBoardItem>();
		item.name = "Piece Board Item";
		item.rectTransform.SetParent(boardContent);
		item.rectTransform.localScale = new Vector3(1f, 1f, 1f);
		item.rectTransform.localPosition = Vector3.zero;

		if(isItem)
		{
			item.rectTransform.anchoredPosition = new Vector2(x * itemWidth, -y * itemHeight);
		}
		else
		{
			item.rectTransform.anchoredPosition = new Vector2(x * itemWidth, -y * itemHeight - itemHeight / 2);
		}
		
		item.OnItemClick += OnPieceBoardClick;
		item.Initialize(new PuzzleCoordinate(x, y), isItem);

		item.Show();

		return item;
	}

	private void RemoveBoard()
	{
		foreach(LevelPieceBoardItem item in _boardPieces)
		{
			item.OnItemClick -= OnPieceBoardClick;
			item.Remove();
		}
		
		_boardPieces.Clear();
	}

	#endregion

	/// <summary>
	/// Passing null matches nothing, so every palette item is deselected. On a match,
	/// OnDeselectClick runs first to clear the board selection and highlights. That call also nulls
	/// _currentPieceSelect, so the field is assigned only after it.
	/// </summary>
	private void SelectPieceSelect(LevelPieceSelectItem selected)
	{
		foreach(LevelPieceSelectItem item in _selectPieces)
		{
			if(item == selected)
			{
				OnDeselectClick();
				item.Select();
				_currentPieceSelect = item;
			}
			else
			{
				item.Deselect();
			}
		}
	}
	
	/// <summary>
	/// Passing null deselects every cell but leaves _currentPieceBoard unchanged, so callers clear
	/// the field themselves.
	/// </summary>
	private void SelectPieceBoard(LevelPieceBoardItem selected)
	{
		foreach(LevelPieceBoardItem item in _boardPieces)
		{
			if(item == selected)
			{
				item.Select();
				_currentPieceBoard = item;
			}
			else
			{
				item.Deselect();
			}
		}
	}

	/// <summary>
	/// Marks every cell as a placement target while a palette piece is selected.
	/// </summary>
	private void HighlightBoard()
	{
		foreach(LevelPieceBoardItem item in _boardPieces)
		{
			item.Highlight();
		}
	}

	/// <summary>
	/// Marks every cell except the linker itself as a possible link target.
	/// </summary>
	private void HighlightLinkBoard(LevelPieceBoardItem original)
	{
		foreach(LevelPieceBoardItem item in _boardPieces)
		{
			if(item != original)
			{
				item.HighlightLink();
			}
		}
	}

	private void UnhighlightBoard()
	{
		foreach(LevelPieceBoardItem item in _boardPieces)
		{
			item.Unhighlight();
		}
	}

	/// <summary>
	/// Later blocks can override earlier Show or Hide calls on the same button, so the order of
	/// these blocks decides what is visible. For example, the spotlight block can re-show or hide
	/// the active button already set by the machine check.
	/// </summary>
	private void UpdateInfo()
	{
		// Both spotlight buttons start hidden and come back only for an item with a spotlight, or
		// for a spotlight dock.
		infoSpotlightIdButton.Hide ();
		infoSpotlightRotationButton.Hide ();

		if(_currentPieceBoard != null)
		{
			infoTypeLabel.text = _currentPieceBoard.isItem ? ("ITEM: " + _currentPieceBoard.data.name.ToUpper()) : ("PIECE: " + _currentPieceBoard.data.name.ToUpper());

			if(_currentPieceBoard.data.isMachine)
			{
				infoActiveButton.Show();
				infoActiveLabel.text = _currentPieceBoard.data.isActive ? "ACTIVE: TRUE" : "ACTIVE: FALSE";
			}
			else
			{
				infoActiveButton.Hide();;
			}

			if(_currentPieceBoard.data.isWalkable && !_currentPieceBoard.isItem)
			{
				infoPlayerButton.Show();
				infoPlayerLabel.text = _currentPieceBoard.data.hasPlayer ? "PLAYER: TRUE" : "PLAYER: FALSE";
			}
			else
			{
				infoPlayerButton.Hide();;
			}

			if(_currentPieceBoard.data.isTokenHolder && _currentPieceBoard.isItem)
			{
				infoTokenButton.Show();
				// Token 0 means none and 1 means treasure; any other value shows as an orb.
				infoTokenLabel.text = _currentPieceBoard.data.token == 0 ? "NO TOKEN" : _currentPieceBoard.data.token == 1 ? "HAS TREASURE" : "HAS ORB";
			}
			else
			{
				infoTokenButton.Hide();;
			}

            if(_currentPieceBoard.data.statesCount > 0)
            {
                infoStateButton.Show();
                infoStateLabel.text = "STATE: " + _currentPieceBoard.data.state;
            }
            else
            {
                infoStateButton.Hide();
            }

			if(_currentPieceBoard.isItem)
			{
				infoSpotlightButton.Show();
				switch(_currentPieceBoard.data.spotlight)
				{
					case 0:{ infoSpotlightLabel.text = "LIGHT: FALSE"; break;}
					case 1:{ infoSpotlightLabel.text = "LIGHT: opposite_all"; break;}
					case 2:{ infoSpotlightLabel.text = "LIGHT: opposite_vertical"; break;}
					case 3:{ infoSpotlightLabel.text = "LIGHT: opposite_horizontal"; break;}
					case 4:{ infoSpotlightLabel.text = "LIGHT: together_all"; break;}
					case 5:{ infoSpotlightLabel.text = "LIGHT: together_vertical"; break;}
					case 6:{ infoSpotlightLabel.text = "LIGHT: together_horizontal"; break;}
					case 7:{ infoSpotlightLabel.text = "LIGHT: tog_hor op_vert"; break;}
					case 8:{ infoSpotlightLabel.text = "LIGHT: op_hor tog_vert"; break;}
				}

				if(_currentPieceBoard.data.spotlight > 0)
				{
					infoActiveButton.Show();
					infoActiveLabel.text = _currentPieceBoard.data.isActive ? "ACTIVE: TRUE" : "ACTIVE: FALSE";
					infoSpotlightIdButton.Show();
					infoSpotlightRotationButton.Show();

					infoSpotlightIdLabel.text = "ID: " + _currentPieceBoard.data.spotlightId;
					// A stored rotation of 0 means none; any other value n shows (n - 1) * 45
					// degrees. Example: 3 shows 90.
					infoSpotlightRotationLabel.text = _currentPieceBoard.data.spotlightRotation > 0 ? "ROTATION: " + ((_currentPieceBoard.data.spotlightRotation - 1) * 45) : "ROTATION: NONE";
				}
				else
				{
					infoActiveButton.Hide ();
					infoSpotlightIdButton.Hide ();
				}
			}
			else
			{
				infoSpotlightButton.Hide();
			}

			if(_currentPieceBoard.data.isTrap)
			{
				infoRotationButton.Show();
				infoRotationLabel.text = _currentPieceBoard.data.attackRotation == BaseTrap.EnemyAttackRotation.None ? "ROTATION: NONE" : _currentPieceBoard.data.attackRotation == BaseTrap.EnemyAttackRotation.Clockwise ? "ROTATION: CW" : "ROTATION: CCW";

				attackDirections.UpdateInfo(_currentPieceBoard.data);
				attackDirections.Show();
			}
			else
			{
				infoRotationButton.Hide();
				attackDirections.Hide();
			}

			if(_currentPieceBoard.data.type == PuzzleTileType.SpotlightDock)
			{
				infoSpotlightIdButton.Show ();
				infoSpotlightRotationButton.Show ();
				
				infoSpotlightIdLabel.text = "ID: " + _currentPieceBoard.data.spotlightId;
				infoSpotlightRotationLabel.text = _currentPieceBoard.data.spotlightRotation > 0 ? "ROTATION: " + ((_currentPieceBoard.data.spotlightRotation - 1) * 45) : "ROTATION: NONE";
			}

			// A linker highlights the pieces it links to. A receiver instead highlights every
			// linker the manager finds pointing at it.
			if(_currentPieceBoard.data.linkType == LevelEditorManager.LinkType.Linker)
			{
				linkButton.Show();
				unlinkButton.Show();

				List<LevelPieceBoardItem> linkedPieces = _currentPieceBoard.data.linkedPieces;
				foreach(LevelPieceBoardItem item in linkedPieces)
				{
					item.HighlightLink();
				}
			}
			else
			{
				linkButton.Hide();
				unlinkButton.Hide();

				if (_currentPieceBoard.data.linkType == LevelEditorManager.LinkType.Receiver)
				{
					List<LevelPieceBoardItem> linkers = LevelEditorManager.instance.GetLinkersForPiece(_currentPieceBoard);
					if (linkers.Count > 0)
					{
						foreach (LevelPieceBoardItem item in linkers)
						{
							item.Highlight();
						}
					}
				}
			}
		}
		else
		{
			infoTypeLabel.text = string.Empty;
			infoActiveButton.Hide();
			infoPlayerButton.Hide();
			infoTokenButton.Hide();
            infoStateButton.Hide();
			infoSpotlightButton.Hide();
			infoRotationButton.Hide();
			linkButton.Hide();
			unlinkButton.Hide();
			attackDirections.Hide();
		}
	}

	/// <summary>
	/// Two passes over the board. The first sets each slot's type and per-piece settings from the
	/// parsed level. The second reads piece slots only: it copies tokens and spotlights onto the
	/// item slot at the same coordinate and restores links. Because links are restored in the
	/// second pass, linked cells already carry their restored data.
	/// </summary>
	private void UpdateEditorFromPreview()
	{
		PuzzleLevelData data = new PuzzleLevelData(LevelEditorGlobals.editorStringLevel);
		PuzzlePieceData pieceData;
		LevelEditorPieceData editorPieceData;

		PuzzleCoordinate playerCoords = data.board.playerCoordinate;

		// add pieces and items
		foreach(LevelPieceBoardItem item in _boardPieces)
		{
			if(item.isItem)
			{
				pieceData = data.board.GetItem(item.coordinate.x, item.coordinate.y);
			}
			else
			{
				pieceData = data.board.GetPiece(item.coordinate.x, item.coordinate.y);
			}

			if(pieceData != null)
			{
				// Editor data is taken from the manager by type and then given this cell's stored
				// values before being applied to the board item.
				editorPieceData = LevelEditorManager.instance.GetPiece(pieceData.type);
				editorPieceData.SetActive(pieceData.isActive);
				editorPieceData.SetState(pieceData.state);

                if(PuzzleEditorHelper.IsTrap(editorPieceData))
                {
				    editorPieceData.SetAttackRotation(pieceData.attackRotation);
					editorPieceData.SetAttackDirection(pieceData.attackDirection);
                }

				if(editorPieceData.type == PuzzleTileType.SpotlightDock)
				{
					editorPieceData.SetSpotlightId(pieceData.spotlightId);
					editorPieceData.SetSpotlightRotation(pieceData.spotlightRotation);
				}

				// The player flag is restored only on a walkable piece slot at the level's player
				// coordinate.
				if(!item.isItem && editorPieceData.isWalkable && pieceData.coordinate.Equals(playerCoords))
				{
					editorPieceData.SetPlayer(true);
				}

				item.UpdateData(editorPieceData);
				item.UpdateInfo();
			}
		}

		// add tokens, spotlights and links
		foreach(LevelPieceBoardItem item in _boardPieces)
		{
			if(!item.isItem)
			{
				pieceData = data.board.GetPiece(item.coordinate.x, item.coordinate.y);

				// Tokens and spotlights are read from the piece record but are edited and shown on
				// the item slot of the same cell.
				if(pieceData.token != 0)
				{
					LevelPieceBoardItem itemBoard = GetPieceBoard(pieceData.coordinate, true);
					itemBoard.data.SetToken(pieceData.token);
					itemBoard.UpdateInfo();
				}

				if(pieceData.spotlight != 0)
				{
					LevelPieceBoardItem itemBoard = GetPieceBoard(pieceData.coordinate, true);
					itemBoard.data.SetSpotlight(pieceData.spotlight);
					itemBoard.data.SetSpotlightId(pieceData.spotlightId);
					itemBoard.data.SetSpotlightRotation(pieceData.spotlightRotation);
					itemBoard.data.SetActive(pieceData.isActive);
					itemBoard.UpdateInfo();
				}

				if(pieceData.initialLinkedTiles.Count > 0)
				{
					foreach(PuzzlePieceData piece in pieceData.initialLinkedTiles)
					{
						// A linked tile whose piece slot is not on the board is skipped.
						LevelPieceBoardItem boardPiece = GetPieceBoard(piece.coordinate, false);
		
						if(boardPiece != null)
						{
							item.data.LinkPiece(boardPiece);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Linear search over both slot kinds; it returns null when nothing matches, for example for a
	/// neighbour outside the board.
	/// </summary>
	private LevelPieceBoardItem GetPieceBoard(PuzzleCoordinate coordinate, bool isItem)
	{
		LevelPieceBoardItem boardPiece = null;
		foreach(LevelPieceBoardItem board in _boardPieces)
		{
			if(board.coordinate.Equals(coordinate) && board.isItem == isItem)
			{
				boardPiece = board;
				break;
			}
		}

		return boardPiece;
	}

	/// <summary>
	/// Picks a wall sprite state from the four neighbouring piece slots. The manager combines their
	/// connection flags with OR and maps the result to a state; a negative result means no mapping.
	/// In that case the first non-None side decides, checked in the order right, left, bottom, top,
	/// and 0 is returned when every side is None. Vector2.down subtracts 1 from y, and since larger
	/// y is drawn lower, that neighbour appears one row higher on screen.
	/// </summary>
	private int GetWallState(PuzzleCoordinate coordinate)
	{
		LevelPieceBoardItem bottom = GetPieceBoard((PuzzleCoordinate)((Vector2)coordinate + Vector2.down), false);
		LevelPieceBoardItem left = GetPieceBoard((PuzzleCoordinate)((Vector2)coordinate + Vector2.left), false);
		LevelPieceBoardItem right = GetPieceBoard((PuzzleCoordinate)((Vector2)coordinate + Vector2.right), false);
		LevelPieceBoardItem top = GetPieceBoard((PuzzleCoordinate)((Vector2)coordinate + Vector2.up), false);

		LevelEditorManager.WallConnection bottomConnection = LevelEditorManager.instance.GetWallConnection(coordinate, bottom);
		LevelEditorManager.WallConnection leftConnection = LevelEditorManager.instance.GetWallConnection(coordinate, left);
		LevelEditorManager.WallConnection rightConnection = LevelEditorManager.instance.GetWallConnection(coordinate, right);
		LevelEditorManager.WallConnection topConnection = LevelEditorManager.instance.GetWallConnection(coordinate, top);

		int wallState = LevelEditorManager.instance.GetWallStateByConnections(bottomConnection | leftConnection | rightConnection | topConnection);
		
		if(wallState >= 0)
			return wallState;
		
		if(rightConnection != LevelEditorManager.WallConnection.None)
			return LevelEditorManager.instance.GetWallConfiguration(left) == LevelEditorManager.WallConnection.None ? 4 : 1;
		
		if(leftConnection != LevelEditorManager.WallConnection.None)
			return LevelEditorManager.instance.GetWallConfiguration(right) == LevelEditorManager.WallConnection.None ? 4 : 0;
		
		if(bottomConnection != LevelEditorManager.WallConnection.None)
			return LevelEditorManager.instance.GetWallConfiguration(top) == LevelEditorManager.WallConnection.None ? 3 : 9;
		
		if(topConnection != LevelEditorManager.WallConnection.None)
			return LevelEditorManager.instance.GetWallConfiguration(bottom) == LevelEditorManager.WallConnection.None ? 3 : 10;
		
		return 0;
	}

	/// <summary>
	/// Leaves linking mode, drops both selections and all highlights, then clears the panel. The
	/// Space key calls this too.
	/// </summary>
	private void OnDeselectClick()
	{
		_isLinking = false;

		SelectPieceSelect(null);
		SelectPieceBoard(null);

		_currentPieceSelect = null;
		_currentPieceBoard = null;

		UnhighlightBoard();

		UpdateInfo();
	}

	/// <summary>
	/// The guard matches the conditions under which UpdateInfo shows this button: a machine, or a
	/// spotlight.
	/// </summary>
	private void OnInfoActiveClick()
	{
		if(_currentPieceBoard.data.isMachine || _currentPieceBoard.data.spotlight > 0)
		{
			_currentPieceBoard.data.SetActive(!_currentPieceBoard.data.isActive);
			UpdateInfo();
		}
	}

	/// <summary>
	/// The manager is asked to remove the player from pieces, given the current one, before this
	/// piece's flag is toggled. Both the cell and the panel are then redrawn.
	/// </summary>
	private void OnInfoPlayerClick()
	{
		if(_currentPieceBoard.data.isWalkable && !_currentPieceBoard.isItem)
		{
			LevelEditorManager.instance.RemovePlayerFromPieces(_currentPieceBoard);
			_currentPieceBoard.data.SetPlayer(!_currentPieceBoard.data.hasPlayer);
			_currentPieceBoard.UpdateInfo();
			UpdateInfo();
		}
	}

	/// <summary>
	/// Cycles the token 0 → 1 → 2 → 0.
	/// </summary>
	private void OnInfoTokenClick()
	{
		if(_currentPieceBoard.data.isTokenHolder)
		{
			if(_currentPieceBoard.data.token == 0)
			{
				_currentPieceBoard.data.SetToken(1);
			}
			else if(_currentPieceBoard.data.token == 1)
			{
				_currentPieceBoard.data.SetToken(2);
			}
			else
			{
				_currentPieceBoard.data.SetToken(0);
			}
			_currentPieceBoard.UpdateInfo();
			UpdateInfo();
		}
	}

	/// <summary>
	/// Steps to the next state; the cell is redrawn so its look matches.
	/// </summary>
	private void OnInfoStateClick()
	{
        if(_currentPieceBoard.data.statesCount > 0)
        {
            _currentPieceBoard.data.NextState();
            _currentPieceBoard.UpdateInfo();
            UpdateInfo();
        }
	}

	/// <summary>
	/// Steps through the spotlight kinds; UpdateInfo then names the new one.
	/// </summary>
	private void OnInfoSpotlightClick()
	{
		if(_currentPieceBoard.isItem)
		{
			_currentPieceBoard.data.NextSpotlight();
			_currentPieceBoard.UpdateInfo();
			UpdateInfo();
		}
	}

	/// <summary>
	/// Allowed for items and for spotlight docks, which matches where UpdateInfo shows the id
	/// button.
	/// </summary>
	private void OnInfoSpotlightIdClick()
	{
		if(_currentPieceBoard.isItem || _currentPieceBoard.data.type == PuzzleTileType.SpotlightDock)
		{
			_currentPieceBoard.data.NextSpotlightId();
			_currentPieceBoard.UpdateInfo();
			UpdateInfo();
		}
	}

	private void OnInfoSpotlightRotationClick()
	{
		if(_currentPieceBoard.isItem || _currentPieceBoard.data.type == PuzzleTileType.SpotlightDock)
		{
			_currentPieceBoard.data.NextSpotlightRotation();
			_currentPieceBoard.UpdateInfo();
			UpdateInfo();
		}
	}

	/// <summary>
	/// Cycles None → Clockwise → CounterClockwise → None. There is no guard, because UpdateInfo
	/// shows this button only for traps.
	/// </summary>
	private void OnInfoRotationClick()
	{
		if(_currentPieceBoard.data.attackRotation == BaseTrap.EnemyAttackRotation.None)
		{
			_currentPieceBoard.data.SetAttackRotation(BaseTrap.EnemyAttackRotation.Clockwise);
		}
		else if(_currentPieceBoard.data.attackRotation == BaseTrap.EnemyAttackRotation.Clockwise)
		{
			_currentPieceBoard.data.SetAttackRotation(BaseTrap.EnemyAttackRotation.CounterClockwise);
		}
		else
		{
			_currentPieceBoard.data.SetAttackRotation(BaseTrap.EnemyAttackRotation.None);
		}
		UpdateInfo();
	}

	/// <summary>
	/// Enters linking mode; OnPieceBoardClick handles the next board click as a link target.
	/// </summary>
	private void OnLinkClick()
	{
		if(_currentPieceBoard.data.linkType == LevelEditorManager.LinkType.Linker)
		{
			_isLinking = true;
			HighlightLinkBoard(_currentPieceBoard);
		}
	}

	/// <summary>
	/// Removes every link from the linker, then drops the selection so the panel clears.
	/// </summary>
	private void OnUnlinkClick()
	{
		if(_currentPieceBoard.data.linkType == LevelEditorManager.LinkType.Linker)
		{
			_currentPieceBoard.data.UnlinkAllPieces();
			SelectPieceBoard(null);

			_currentPieceBoard = null;

			UpdateInfo();
		}
	}

	/// <summary>
	/// Closes the file browser window if it is open before exporting.
	/// </summary>
	private void OnSaveClick()
	{
		if(LevelEditorManager.instance.fileBrowser.IsWindowOpen)
		{
			LevelEditorManager.instance.fileBrowser.HideWindow();
		}
		LevelEditorManager.instance.ExportBoard();
	}

	private void OnPreviewClick()
	{
		if(LevelEditorManager.instance.fileBrowser.IsWindowOpen)
		{
			LevelEditorManager.instance.fileBrowser.HideWindow();
		}
		LevelEditorManager.instance.PreviewBoard();
	}

	/// <summary>
	/// Clears both level strings so the next OnShow does not rebuild from a preview.
	/// </summary>
	private void OnCancelClick()
	{
		if(LevelEditorManager.instance.fileBrowser.IsWindowOpen)
		{
			LevelEditorManager.instance.fileBrowser.HideWindow();
		}

		LevelEditorGlobals.editorStringLevel = string.Empty;
		LevelEditorGlobals.previewStringLevel = string.Empty;

		_screenManager.Show<LevelCreateScreen>();
	}

	private void OnSettingsClick()
	{
		LevelEditorManager.instance.levelEditorUI.settings.Show();
	}

	#region data

	/// <summary>
	/// Enters placement mode: the palette item is selected, the board selection is dropped and
	/// every cell is highlighted.
	/// </summary>
	private void OnPieceSelectClick(LevelPieceSelectItem item)
	{
		_isLinking = false;

		SelectPieceSelect(item);
		SelectPieceBoard(null);

		_currentPieceBoard = null;

		HighlightBoard();
	}

	/// <summary>
	/// A click is handled in order: first as a link target if linking, then as a placement if a
	/// palette piece is selected, and otherwise as an inspection. A click while linking on an
	/// unsuitable cell only cancels linking and is then handled as an ordinary click.
	/// </summary>
	private void OnPieceBoardClick(LevelPieceBoardItem item)
	{
		bool clearBoardInfo 		= false;

		if(_isLinking)
		{
			if(item.data.linkType == LevelEditorManager.LinkType.Receiver)
			{
				_isLinking = false;
				clearBoardInfo = true;
				_currentPieceBoard.data.LinkPiece(item);
			}
			else if(item.data.spotlight != 0)
			{
				LevelPieceBoardItem itemBoard = GetPieceBoard(item.coordinate, true);

				_isLinking = false;
				clearBoardInfo = true;
				_currentPieceBoard.data.LinkPiece(itemBoard);
			}
			else
			{
				_isLinking = false;
			}
		}

		// The clicked cell is selected first; the branches below may deselect it again straight
		// away.
		SelectPieceBoard(item);

		if(clearBoardInfo)
		{
			SelectPieceBoard(null);
			_currentPieceBoard = null;
			UpdateInfo();
		}
		else
		{
			if(_currentPieceSelect != null)
			{
				// The empty palette piece clears any cell, whatever its current contents.
				if(_currentPieceSelect.data.type == PuzzleTileType.EmptyPiece)
				{
					item.ClearData(LevelEditorManager.instance.GetPiece(_currentPieceSelect.data.type));
					SelectPieceBoard(null);
					_currentPieceBoard = null;
					HighlightBoard();
				}
				else
				{
					// Other pieces fill only an empty slot whose kind (item or piece) matches the
					// palette piece; occupied slots are left alone.
					if(item.data.type == PuzzleTileType.EmptyPiece && item.isItem == PuzzleEditorHelper.IsItem(_currentPieceSelect.data))
					{
						item.UpdateData(LevelEditorManager.instance.GetPiece(_currentPieceSelect.data.type));

						if(item.data.type == PuzzleTileType.Wall)
						{
							// A new wall takes its state from its neighbours' connections.
							item.data.SetState(GetWallState(item.coordinate));
							item.UpdateInfo();
						}
					}

					// The palette piece stays selected and the board is highlighted again, so
					// further cells can be placed without reselecting.
					SelectPieceBoard(null);
					_currentPieceBoard = null;
					HighlightBoard();
				}
			}
			else
			{
				// Shift-click resets the cell to path data and deselects it, so UpdateInfo then
				// clears the panel.
				if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				{
					item.ClearData(LevelEditorManager.instance.GetPiece(PuzzleTileType.Path));
					SelectPieceBoard(null);
					_currentPieceBoard = null;
				}

				UpdateInfo();
			}
		}
	}

	#endregion
}
