/*
 * Runs the level editor: it holds the chosen board size, the palette of placeable piece templates
 * and the wall shape definitions, and turns the pieces on the edit screen into level data.
 * Preview, export and load follow the same order: validate, then SavePreview writes the level
 * string into the editor globals, then the level is played, shared, saved to a file, or the edit
 * screen is shown. A board with no player or no exit yields null and is rejected. Wall pieces use
 * their state as an index into the wall definitions to answer which sides connect.
 */
using PathologicalGames;
using SkywardRay.FileBrowser;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelEditorManager : BaseManager
{
    #region Variables

    /// <summary>
    /// Link role that GetPiece assigns to each tile type.
    /// </summary>
    public enum LinkType { None, Linker, Receiver }

    /// <summary>
    /// Bit flags, so one value can hold several sides; for example Top|Right is 5, and exact
    /// matching in IsConfiguration compares the whole combined value.
    /// </summary>
    [Flags]
    public enum WallConnection { None = 0, Top = 1, Left = 2, Right = 4, Bottom = 8 }

    /// <summary>
    /// One wall shape, read from a serialized 3x3 grid of booleans in row order with index 4 as the
    /// wall cell itself; only the edge-centre slots 1, 3, 5 and 7 are read.
    /// </summary>
    [Serializable]
    public class WallDefinition
    {
        [SerializeField]
        private bool[] connections;

        /// <summary>
        /// Cache for GetConfiguration, filled on the first call and reused afterwards, so later
        /// changes to the connections array are not seen.
        /// </summary>
        private WallConnection? configuration = null;

        /// <summary>
        /// With exact, the combined flags must equal the wall's shape; otherwise one shared side is
        /// enough. Example: a Top|Left wall checked against Top gives false when exact and true
        /// when not; None never matches inexactly, since None &amp; anything is 0.
        /// </summary>
        public bool IsConfiguration(WallConnection connections, bool exact)
        {
            WallConnection current = GetConfiguration();

            return exact ? connections == current : ((connections & current) != 0);
        }

        /// <summary>
        /// Takes a unit offset from the wall to a neighbour and, if the slot on that side is set,
        /// returns the flag for the opposite side. Example: dx = 1 reads slot 5 (Right) and returns
        /// Left; dy = 1 reads slot 7 (Bottom) and returns Top.
        /// </summary>
        public WallConnection GetConnection(int dx, int dy)
        {
            int center = 4;

            // The horizontal offset wins: for a diagonal offset only the dx slot is read, and if
            // it is empty the result is None without looking at dy.
            if (dx != 0)
            {
                if (connections[center + dx])
                {
                    return dx > 0 ? WallConnection.Left : WallConnection.Right;
                }
            }
            else if (dy != 0 && connections[center + dy * 3])
            {
                return dy > 0 ? WallConnection.Top : WallConnection.Bottom;
            }

            return WallConnection.None;
        }

        public WallConnection GetConfiguration()
        {
            if (configuration.HasValue)
            {
                return configuration.Value;
            }

            // Folds the four edge slots into one flag value; for example, slots 1 and 5 set give
            // Top|Right.
            WallConnection value = WallConnection.None;
            AddConnection(connections[1], WallConnection.Top, ref value);
            AddConnection(connections[3], WallConnection.Left, ref value);
            AddConnection(connections[5], WallConnection.Right, ref value);
            AddConnection(connections[7], WallConnection.Bottom, ref value);
            configuration = value;
            return configuration.Value;
        }

        private void AddConnection(bool direction, WallConnection type, ref WallConnection connection)
        {
            if (direction)
            {
                connection |= type;
            }
        }
    }

    /// <summary>
    /// Static, so the value is shared by every instance and outlives this object, for example
    /// across scene loads; SetProperties overwrites it during setup.
    /// </summary>
    private static LevelManager.BoardSize _boardSize;

    public SkywardFileBrowser fileBrowser;

    [SerializeField]
    private WallDefinition[] wallDefinitions;

    private LevelEditorUI _levelEditorUI;
    private SpawnPool _pool;
    private List<LevelEditorPieceData> _pieces;

    #endregion Variables

    #region Properties

    /// <summary>
    /// Cast of the base manager's shared instance with as, so it is null when that instance is a
    /// different manager type.
    /// </summary>
    public static LevelEditorManager instance { get { return _instance as LevelEditorManager; } }
    public LevelManager.BoardSize boardSize { get { return _boardSize; } }
    public LevelEditorUI levelEditorUI { get { return _levelEditorUI; } }
    public SpawnPool pool { get { return _pool; } }
    public List<LevelEditorPieceData> pieces { get { return _pieces; } }

    #endregion Properties

    #region Setup Methods

    protected override void SetProperties()
    {
        base.SetProperties();

        // A stored preview level string decides the board size, so a size saved by SavePreview is
        // restored; with no stored string the size resets to Small.
        if (LevelEditorGlobals.previewStringLevel != string.Empty)
        {
            var data = new PuzzleLevelData(LevelEditorGlobals.previewStringLevel);
            SetBoardSize(data.board.size);
        }
        else
        {
            SetBoardSize(LevelManager.BoardSize.Small);
        }

        _levelEditorUI = GetUI<LevelEditorUI>();
        _pool = PoolManager.Pools["LevelEditor"];

        CreatePieces();
    }

    #endregion Setup Methods

    #region Private Methods

    /// <summary>
    /// Builds the palette in a fixed order, one new template per listed type; every listed type has
    /// a case in GetPiece, so no entry is null. Pedestal and Spotlight have cases in GetPiece but
    /// are not added here.
    /// </summary>
    private void CreatePieces()
    {
        _pieces = new List<LevelEditorPieceData>();

        _pieces.Add(GetPiece(PuzzleTileType.Path));
        _pieces.Add(GetPiece(PuzzleTileType.Exit));
        _pieces.Add(GetPiece(PuzzleTileType.Hole));
        _pieces.Add(GetPiece(PuzzleTileType.FallingPath));
        _pieces.Add(GetPiece(PuzzleTileType.PressurePad));
        _pieces.Add(GetPiece(PuzzleTileType.Switch));
        _pieces.Add(GetPiece(PuzzleTileType.Toggle));
        _pieces.Add(GetPiece(PuzzleTileType.SpotlightDock));
        _pieces.Add(GetPiece(PuzzleTileType.Dock));
        _pieces.Add(GetPiece(PuzzleTileType.Wall));
        _pieces.Add(GetPiece(PuzzleTileType.Gate));
        _pieces.Add(GetPiece(PuzzleTileType.Elevator));
        _pieces.Add(GetPiece(PuzzleTileType.DartTrap));
        _pieces.Add(GetPiece(PuzzleTileType.SpikeTrap));
        _pieces.Add(GetPiece(PuzzleTileType.MovableBlocker));
        _pieces.Add(GetPiece(PuzzleTileType.Explosive));
        _pieces.Add(GetPiece(PuzzleTileType.Gong));
        _pieces.Add(GetPiece(PuzzleTileType.Stone));
    }

    /// <summary>
    /// Builds a level from the edit screen's board in two passes and returns null unless it has a
    /// player and at least one Exit added as a piece.
    /// </summary>
    private PuzzleLevelData GeneratePreviewLevel()
    {
        var data = new PuzzleLevelData(_boardSize);

        var pieces = _levelEditorUI.screenManager.GetScreen<LevelEditScreen>().boardPieces;

        PuzzlePieceData piece;
        PuzzleCoordinate playerCoordinate = null;
        int exits = 0;

        // First pass: for each cell, adds the tile as an item or a piece, then applies token,
        // spotlight settings, state and player position; EmptyPiece cells skip the tile but still
        // go through the later steps.
        foreach (var item in pieces)
        {
            if (item.data.type != PuzzleTileType.EmptyPiece)
            {
                // Items are added with AddItem and skip the active flag, attack settings and exit
                // count that pieces get.
                if (item.data.isItem)
                {
                    piece = data.board.AddItem(item.coordinate, item.data.type);
                }
                else
                {
                    piece = data.board.AddPiece(item.coordinate, item.data.type);

                    piece.SetActive(item.data.isActive);
                    piece.SetAttackDirection(item.data.attackDirection);
                    piece.SetAttackRotation(item.data.attackRotation);

                    if (item.data.type == PuzzleTileType.Exit)
                    {
                        exits++;
                    }
                }
            }

            // The token is set on the piece at the cell, not on an item.
            if (item.data.token != PuzzleTokenType.None)
            {
                piece = data.board.GetPiece(item.coordinate);
                piece.SetToken(item.data.token);
            }

            // A SpotlightDock always takes this branch, even with spotlight 0, so its id, rotation
            // and active flag are copied.
            if (item.data.spotlight != 0 || item.data.type == PuzzleTileType.SpotlightDock)
            {
                piece = data.board.GetPiece(item.coordinate);
                piece.SetSpotlight(item.data.spotlight);
                piece.SetActive(item.data.isActive);
                piece.SetSpotlightId(item.data.spotlightId);
                piece.SetSpotlightRotation(item.data.spotlightRotation);
            }

            // The state goes to the item or the piece, matching how the tile was added above.
            if (item.data.statesCount > 0)
            {
                if (item.data.isItem)
                {
                    piece = data.board.GetItem(item.coordinate);
                    piece.SetState(item.data.state);
                }
                else
                {
                    piece = data.board.GetPiece(item.coordinate);
                    piece.SetState(item.data.state);
                }
            }

            // If several cells have hasPlayer, the last one in board order wins;
            // RemovePlayerFromPieces is what keeps it to one.
            if (item.data.hasPlayer)
            {
                playerCoordinate = item.coordinate;
            }
        }

        // Second pass: links are added only after every cell has been placed, so both ends of each
        // link already exist.
        foreach (var item in pieces)
        {
            if (item.data.HasLink())
            {
                foreach (var linkedPiece in item.data.linkedPieces)
                {
                    data.board.LinkPiece(item.coordinate.x, item.coordinate.y, linkedPiece.coordinate.x, linkedPiece.coordinate.y);
                }
            }
        }

        // Example: a board with a player but no Exit piece leaves exits at 0 and returns null,
        // which ValidateLevel reports as invalid. IDs are generated only after the player is set.
        if (playerCoordinate != null && exits > 0)
        {
            data.board.SetPlayer(playerCoordinate);
            data.board.GenerateIDS();
        }
        else
        {
            data = null;
        }

        return data;
    }

    /// <summary>
    /// Makes a new template on each call; the link type and third argument come from the type's
    /// group, e.g. Gate gives Receiver and false, Gong gives None and true. Types with no case,
    /// such as EmptyPiece, return null.
    /// </summary>
    public LevelEditorPieceData GetPiece(PuzzleTileType type)
    {
        LevelEditorPieceData data = null;

        switch (type)
        {
            case PuzzleTileType.Path:
            case PuzzleTileType.Hole:
            case PuzzleTileType.FallingPath:
            case PuzzleTileType.Wall:
                data = new LevelEditorPieceData(type, LinkType.None, false);
                break;

            case PuzzleTileType.PressurePad:
            case PuzzleTileType.Toggle:
            case PuzzleTileType.Pedestal:
            case PuzzleTileType.Switch:
            case PuzzleTileType.Dock:
            case PuzzleTileType.SpotlightDock:
                data = new LevelEditorPieceData(type, LinkType.Linker, false);
                break;

            case PuzzleTileType.Exit:
            case PuzzleTileType.DartTrap:
            case PuzzleTileType.SpikeTrap:
            case PuzzleTileType.Gate:
            case PuzzleTileType.Elevator:
            case PuzzleTileType.Spotlight:
                data = new LevelEditorPieceData(type, LinkType.Receiver, false);
                break;

            case PuzzleTileType.Explosive:
            case PuzzleTileType.MovableBlocker:
            case PuzzleTileType.Gong:
            case PuzzleTileType.Stone:
                data = new LevelEditorPieceData(type, LinkType.None, true);
                break;
        }

        return data;
    }

    /// <summary>
    /// Display name for each palette type plus Pedestal; any other type, such as Spotlight, gives
    /// an empty string.
    /// </summary>
    public string GetPieceName(PuzzleTileType type)
    {
        string returnValue = string.Empty;

        switch (type)
        {
            case PuzzleTileType.Path:
                returnValue = "Path";
                break;

            case PuzzleTileType.Hole:
                returnValue = "Hole";
                break;

            case PuzzleTileType.FallingPath:
                returnValue = "Falling Path";
                break;

            case PuzzleTileType.PressurePad:
                returnValue = "Pressure Pad";
                break;

            case PuzzleTileType.Toggle:
                returnValue = "Toggle";
                break;

            case PuzzleTileType.Switch:
                returnValue = "Switch";
                break;

            case PuzzleTileType.Pedestal:
                returnValue = "Pedestal";
                break;

            case PuzzleTileType.Exit:
                returnValue = "Exit";
                break;

            case PuzzleTileType.DartTrap:
                returnValue = "Dart Trap";
                break;

            case PuzzleTileType.SpikeTrap:
                returnValue = "Spike Trap";
                break;

            case PuzzleTileType.Explosive:
                returnValue = "Explosive";
                break;

            case PuzzleTileType.Wall:
                returnValue = "Wall";
                break;

            case PuzzleTileType.MovableBlocker:
                returnValue = "Movable Blocker";
                break;

            case PuzzleTileType.Gate:
                returnValue = "Gate";
                break;

            case PuzzleTileType.Elevator:
                returnValue = "Elevator";
                break;

            case PuzzleTileType.Gong:
                returnValue = "Gong";
                break;

            case PuzzleTileType.Stone:
                returnValue = "Stone";
                break;

            case PuzzleTileType.Dock:
                returnValue = "Dock";
                break;

            case PuzzleTileType.SpotlightDock:
                returnValue = "Spotlight Dock";
                break;
        }

        return returnValue;
    }

    /// <summary>
    /// Three-letter code for each type; Path and any unlisted type both give an empty string.
    /// </summary>
    public string GetPieceAbbreviation(PuzzleTileType type)
    {
        string returnValue = string.Empty;

        switch (type)
        {
            case PuzzleTileType.Path:
                returnValue = string.Empty;
                break;

            case PuzzleTileType.Hole:
                returnValue = "HOL";
                break;

            case PuzzleTileType.FallingPath:
                returnValue = "FPA";
                break;

            case PuzzleTileType.PressurePad:
                returnValue = "PRP";
                break;

            case PuzzleTileType.Toggle:
                returnValue = "TOG";
                break;

            case PuzzleTileType.Switch:
                returnValue = "SWI";
                break;

            case PuzzleTileType.Pedestal:
                returnValue = "PED";
                break;

            case PuzzleTileType.Exit:
                returnValue = "EXI";
                break;

            case PuzzleTileType.DartTrap:
                returnValue = "DAR";
                break;

            case PuzzleTileType.SpikeTrap:
                returnValue = "SPK";
                break;

            case PuzzleTileType.Explosive:
                returnValue = "EXP";
                break;

            case PuzzleTileType.Wall:
                returnValue = "WAL";
                break;

            case PuzzleTileType.MovableBlocker:
                returnValue = "MBL";
                break;

            case PuzzleTileType.Gate:
                returnValue = "GAT";
                break;

            case PuzzleTileType.Elevator:
                returnValue = "ELE";
                break;

            case PuzzleTileType.Gong:
                returnValue = "GON";
                break;

            case PuzzleTileType.Stone:
                returnValue = "STO";
                break;

            case PuzzleTileType.Dock:
                returnValue = "DOC";
                break;

            case PuzzleTileType.SpotlightDock:
                returnValue = "SPD";
                break;
        }

        return returnValue;
    }

    /// <summary>
    /// Clamps the offset from the wall to the given coordinate to -1..1 on each axis, so any
    /// distance reduces to a direction; e.g. a wall at (2,2) and coordinate (5,2) give dx = 1, dy =
    /// 0. Non-wall pieces or unknown states give None.
    /// </summary>
    public WallConnection GetWallConnection(PuzzleCoordinate coordinate, LevelPieceBoardItem piece)
    {
        WallDefinition wallDefinition = GetWallDefinition(piece);

        if (wallDefinition != null)
        {
            int dx = Mathf.Clamp(coordinate.x - piece.coordinate.x, -1, 1);
            int dy = Mathf.Clamp(coordinate.y - piece.coordinate.y, -1, 1);

            return wallDefinition.GetConnection(dx, dy);
        }

        return WallConnection.None;
    }

    /// <summary>
    /// Whole shape of a wall piece, or None when the piece is not a wall or its state has no
    /// definition.
    /// </summary>
    public WallConnection GetWallConfiguration(LevelPieceBoardItem piece)
    {
        WallDefinition wallDefinition = GetWallDefinition(piece);

        if (wallDefinition != null)
        {
            return wallDefinition.GetConfiguration();
        }

        return WallConnection.None;
    }

    /// <summary>
    /// The state doubles as the definition index; a null piece, a non-wall, or a state outside
    /// 0..Length-1 gives null.
    /// </summary>
    public WallDefinition GetWallDefinition(LevelPieceBoardItem piece)
    {
        if (piece != null && piece.data.type == PuzzleTileType.Wall)
        {
            if (piece.data.state >= 0 && piece.data.state < wallDefinitions.Length)
            {
                return wallDefinitions[piece.data.state];
            }
        }

        return null;
    }

    /// <summary>
    /// Reverse of GetWallDefinition: the first index whose shape equals the given flags exactly, or
    /// -1 if none does; with duplicate shapes the lowest index wins.
    /// </summary>
    public int GetWallStateByConnections(WallConnection connections)
    {
        for (int i = 0; i < wallDefinitions.Length; i++)
        {
            if (wallDefinitions[i].IsConfiguration(connections, true))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Reverse lookup over the edit screen's board: collects every piece whose linkedPieces
    /// contains this exact object. A piece listing it twice is added twice, and a null board gives
    /// an empty list.
    /// </summary>
    public List<LevelPieceBoardItem> GetLinkersForPiece(LevelPieceBoardItem piece)
    {
        var list = new List<LevelPieceBoardItem>();

        var pieces = _levelEditorUI.screenManager.GetScreen<LevelEditScreen>().boardPieces;

        if (pieces != null)
        {
            foreach (var item in pieces)
            {
                var listLinks = item.data.linkedPieces;

                foreach (var linked in listLinks)
                {
                    if (linked == piece)
                    {
                        list.Add(item);
                    }
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Clears hasPlayer on every board piece except the given one and refreshes those cells, so
    /// only the exception can keep the player.
    /// </summary>
    public void RemovePlayerFromPieces(LevelPieceBoardItem exception)
    {
        var pieces = _levelEditorUI.screenManager.GetScreen<LevelEditScreen>().boardPieces;

        foreach (var item in pieces)
        {
            if (item == exception)
            {
                continue;
            }

            if (item.data.hasPlayer)
            {
                item.data.SetPlayer(false);
                item.UpdateInfo();
            }
        }
    }

    #endregion Private Methods

    #region Public Methods

    /// <summary>
    /// Writes the static size, so later instances of the manager see the change too.
    /// </summary>
    public void SetBoardSize(LevelManager.BoardSize size)
    {
        _boardSize = size;
    }

    #region Buttons

    /// <summary>
    /// ValidateLevel and SavePreview each build the level from the board; SavePreview stores the
    /// level string before the editor flag is set and the puzzle scene is loaded.
    /// </summary>
    public void PreviewBoard()
    {
        if (ValidateLevel())
        {
            SavePreview();
            SaveToClipboard(LevelEditorGlobals.previewStringLevel);

            ApplicationGlobals.isLevelEditor = true;
            ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Puzzle, false);
        }
        else
        {
            // Failure is reported through the loader overlay in Input mode with a fixed message.
            ApplicationManager.instance.ui.loader.SetType(LoaderOverlay.LoaderType.Input, "ERROR: INVALID LEVEL DATA");
        }
    }

    /// <summary>
    /// Opens a .txt file picker at the desktop; the chosen file arrives later in OnFileLoad.
    /// </summary>
    public void LoadBoardFromFile()
    {
        fileBrowser.Settings.RequireFileExtensionInSaveMode = true;
        fileBrowser.prefabCanvas = gameObject;
        fileBrowser.OpenFile(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), OnFileLoad, ".txt");
    }

    public void LoadBoardFromString(string data)
    {
        // The text is parsed in ValidateLevel first, so SavePreview, which catches nothing, only
        // receives text that parsed once.
        if (ValidateLevel(data))
        {
            SavePreview(data);
            _levelEditorUI.screenManager.Show<LevelEditScreen>();
        }
        else
        {
            ApplicationManager.instance.ui.loader.SetType(LoaderOverlay.LoaderType.Input, "ERROR: INVALID LEVEL DATA");
        }
    }

    /// <summary>
    /// On mobile the level string goes to native share; elsewhere a save dialog opens and the file
    /// is written later in OnFileSelected, using the string SavePreview stored here.
    /// </summary>
    public void ExportBoard()
    {
        if (ValidateLevel())
        {
            SavePreview();

            if (Application.isMobilePlatform)
            {
                NativeShareEditor.Instance.ShareLevelNative(LevelEditorGlobals.previewStringLevel);
            }
            else
            {
                fileBrowser.Settings.RequireFileExtensionInSaveMode = true;
                fileBrowser.prefabCanvas = _levelEditorUI.screenManager.GetScreen<LevelEditScreen>().gameObject;
                fileBrowser.SaveFile(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), OnFileSelected, ".txt");
                SaveToClipboard(LevelEditorGlobals.previewStringLevel);
            }
        }
        else
        {
            ApplicationManager.instance.ui.loader.SetType(LoaderOverlay.LoaderType.Input, "ERROR: INVALID LEVEL DATA");
        }
    }

    #endregion Buttons

    /// <summary>
    /// An empty string means the level is checked from the board on screen; any other text is
    /// parsed. A null result, or text that cannot be parsed, counts as invalid.
    /// </summary>
    public bool ValidateLevel(string levelData = "")
    {
        bool returnValue = true;

        PuzzleLevelData data = null;

        if (levelData == string.Empty)
        {
            data = GeneratePreviewLevel();
        }
        else
        {
            try
            {
                data = new PuzzleLevelData(levelData);
            }
            catch (Exception)
            {
                data = null;
            }
        }

        if (data == null)
        {
            returnValue = false;
        }

        return returnValue;
    }

    /// <summary>
    /// Expects input that ValidateLevel accepted: nothing here is caught or null-checked, so a null
    /// board result fails at data.board. It also copies the level's board size into the static
    /// size.
    /// </summary>
    private void SavePreview(string levelData = "")
    {
        PuzzleLevelData data;

        if (levelData == string.Empty)
        {
            data = GeneratePreviewLevel();
        }
        else
        {
            data = new PuzzleLevelData(levelData);
        }

        SetBoardSize(data.board.size);

        string previewLevelString = data.ConvertToString();
        string editorLevelString = data.ConvertToString();

        // Both globals receive the same text; previewStringLevel is also what SetProperties reads
        // to restore the board size.
        LevelEditorGlobals.previewStringLevel = previewLevelString;
        LevelEditorGlobals.editorStringLevel = editorLevelString;
    }

    private void SaveToClipboard(string value)
    {
    }

    #region File IO       

    /// <summary>
    /// Uses only the first returned path and reads the whole file as the level text, then follows
    /// the same validate, save and show path as LoadBoardFromString.
    /// </summary>
    private void OnFileLoad(string[] output)
    {
        string fullPath = output[0];

        string data = System.IO.File.ReadAllText(fullPath);

        if (ValidateLevel(data))
        {
            SavePreview(data);
            _levelEditorUI.screenManager.Show<LevelEditScreen>();
        }
        else
        {
            ApplicationManager.instance.ui.loader.SetType(LoaderOverlay.LoaderType.Input, "ERROR: INVALID LEVEL DATA");
        }
    }

    private void OnFileSelected(string[] output)
    {
        string fileName = output[0];

        // The save dialog returns the chosen path, so the file is written there.
        string fullPath = fileName;

        // WriteAllText creates or overwrites the file with the string ExportBoard stored before
        // opening the dialog.
        System.IO.File.WriteAllText(fullPath, LevelEditorGlobals.previewStringLevel);
    }

    #endregion File IO

    #endregion Public Methods
}
