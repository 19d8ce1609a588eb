using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Networking.Transport;

/// <summary>
/// The 9×9 board. WarBoardPieces[x, y] holds the piece on column x, row y; team 0 (Red) starts on rows 0
/// and 1, team 1 (Brown) on rows 8 and 7. Its public methods are the buttons of the scene. A tile is
/// 10·x + y, as the pieces' move keys are. GameType (PlayerPrefs) 0 plays against the AI; 1 joins the public
/// server, 2 hosts a Server on the port and 3 joins "ServerIP", and the moves go over the network.
/// </summary>
public class WarBoard : MonoBehaviour
{
    private const int TILE_COUNT_X = 9;
    private const int TILE_COUNT_Y = 9;
    [SerializeField] private float tileSize = 1.0f;
    [SerializeField] private float deathSize = 0.3f;
    [SerializeField] private float deathSpacing = 0.3f;
    [SerializeField] private int aiDepth = 2;
    [SerializeField] private string publicServerAddress = "127.0.0.1";
    [SerializeField] private ushort port = 8007;

    public WarBoardPiece[,] WarBoardPieces = new WarBoardPiece[TILE_COUNT_X, TILE_COUNT_Y];
    public List<WarBoardPiece> frozen = new List<WarBoardPiece>();
    private List<WarBoardPiece> deadReds = new List<WarBoardPiece>();
    private List<WarBoardPiece> deadBrowns = new List<WarBoardPiece>();
    private WarBoardPiece currentlySelected;
    private Dictionary<int, Move> availableMoves = new Dictionary<int, Move>();
    private int choiceTile = -1;
    // Each played move with the Fighter that its promotion replaced (null for none), for Undo.
    private List<(Move, WarBoardPiece)> moveList = new List<(Move, WarBoardPiece)>();
    private bool isRedTurn = true;
    private bool gameOver;

    private int gameType;
    private int currentTeam = 0;
    private bool gameStarted = true;
    private bool[] playerRematch = new bool[2];
    private Client client;

    private void Start()
    {
        gameType = PlayerPrefs.GetInt("GameType");
        SpawnAllPieces();
        if (gameType != 0)
            StartOnline();
    }

    private void OnDestroy()
    {
        UnregisterEvents();
    }

    /// <summary>
    /// The board takes no moves until the server starts the game. A bad address is logged, and the player can
    /// go back to the menu.
    /// </summary>
    private void StartOnline()
    {
        gameStarted = false;
        currentTeam = -1;
        RegisterEvents();
        string address = gameType == 1 ? publicServerAddress : PlayerPrefs.GetString("ServerIP");
        NetworkEndpoint endpoint = NetworkEndpoint.LoopbackIpv4;
        endpoint.Port = port;
        if (gameType != 2 && !NetworkEndpoint.TryParse(address, port, out endpoint))
        {
            Debug.LogError("Not a server address: \"" + address + "\"");
            return;
        }
        if (gameType == 2 && !gameObject.AddComponent<Server>().Init(port))
            return;
        client = gameObject.AddComponent<Client>();
        client.Init(endpoint);
        Debug.Log("Waiting for an opponent");
    }

    public void SelectTile(int tile)
    {
        if (gameOver || !gameStarted || currentTeam != (isRedTurn ? 0 : 1))
        {
            Debug.Log(gameOver ? "The game is over" : gameStarted ? "Not your turn" : "Waiting for an opponent");
            return;
        }
        if (choiceTile >= 0)
        {
            // A choice's key is "1", the tile chosen and the second tile: the 1 keeps the zeros of tile 0.
            int key = 10000 + 100 * choiceTile + tile;
            choiceTile = -1;
            if (currentlySelected.type != WarBoardPieceType.Fighter && availableMoves.TryGetValue(key, out Move chosen))
                PlayMove(chosen, key, 0, true);
            else
                Debug.Log("Choice cancelled");
            return;
        }
        if (currentlySelected != null && availableMoves.TryGetValue(tile, out Move move))
        {
            if (!move.Choose)
            {
                PlayMove(move, tile, 0, true);
                return;
            }
            choiceTile = tile;
            Debug.Log(currentlySelected.type == WarBoardPieceType.Fighter
                ? "Choose a promotion: 2 Archer, 3 Horseman, 4 Mage, 5 Elite"
                : "Choose: " + tile + " again to move without a capture, or a piece beside it to take it");
            return;
        }
        WarBoardPiece piece = tile >= 0 && tile / 10 < TILE_COUNT_X && tile % 10 < TILE_COUNT_Y ? WarBoardPieces[tile / 10, tile % 10] : null;
        ClearSelection();
        if (piece == null || piece.team != currentTeam)
            return;
        if (frozen.Contains(piece))
        {
            Debug.Log(piece.type + " on " + tile + " is frozen");
            return;
        }
        currentlySelected = piece;
        availableMoves = piece.GetAvailableMoves(ref WarBoardPieces, TILE_COUNT_X, TILE_COUNT_Y);
        Debug.Log(piece.type + " on " + tile + " selected, moves: " + string.Join(" ", availableMoves.Keys));
        if (piece.type == WarBoardPieceType.Mage)
            Debug.Log("Zone: " + string.Join(" ", piece.CheckZone(ref WarBoardPieces).Select(t => t.Item1 * 10 + t.Item2)));
    }

    public void Promote(int type)
    {
        if (choiceTile < 0 || currentlySelected.type != WarBoardPieceType.Fighter || type < 2 || type > 5)
        {
            Debug.Log("No promotion to " + type);
            return;
        }
        PlayMove(availableMoves[choiceTile], choiceTile, type, true);
    }

    /// <summary>
    /// Plays a move of the side to move, with the promotion to type promote (0 for none). Taking a Warlord ends
    /// the game; else the turn passes, and in the local game Brown's reply follows.
    /// </summary>
    private void PlayMove(Move move, int key, int promote, bool own)
    {
        WarBoardPiece piece = WarBoardPieces[move.StartSq[0], move.StartSq[1]];
        MoveTo(move.StartSq[0], move.StartSq[1], move, true);
        WarBoardPiece fighter = null;
        if (promote != 0)
        {
            fighter = piece;
            fighter.SetScale(Vector3.zero);
            WarBoardPieces[move.EndSq[0], move.EndSq[1]] = SpawnSinglePiece((WarBoardPieceType)promote, piece.team);
            PositionSinglePiece(move.EndSq[0], move.EndSq[1], true);
        }
        moveList.Add((move, fighter));
        Debug.Log((piece.team == 0 ? "Red " : "Brown ") + piece.type + " " + move.StartSq[0] + move.StartSq[1] + " to " + move.EndSq[0] + move.EndSq[1]
            + (move.Cap1 != null ? " takes " + move.Cap1.type : "") + (move.Cap2 != null ? " and " + move.Cap2.type : "")
            + (promote != 0 ? ", promoted to " + (WarBoardPieceType)promote : ""));
        ClearSelection();
        if (own && gameType != 0)
            client.SendToServer(new NetMakeMove { StartX = move.StartSq[0], StartY = move.StartSq[1], Move = key, Team = currentTeam, Promote = promote });
        if (move.Cap1?.type == WarBoardPieceType.Warlord || move.Cap2?.type == WarBoardPieceType.Warlord)
        {
            gameOver = true;
            Debug.Log(piece.team == 0 ? "Red wins" : "Brown wins");
            return;
        }
        isRedTurn = !isRedTurn;
        CheckFreeze(ref WarBoardPieces);
        if (gameType == 0 && !isRedTurn)
        {
            (Move reply, int moveNum) = new AI().FindBestMoveNegaMaxAlphaBeta(false, aiDepth, ref WarBoardPieces, frozen, this);
            if (reply != null)
                PlayMove(reply, moveNum, 0, false);
            else
                Debug.Log("Brown has no move");
        }
    }

    public void Undo()
    {
        if (moveList.Count == 0)
        {
            Debug.Log("Nothing to undo");
            return;
        }
        UndoLast();
        if (gameType == 0 && !isRedTurn)
            UndoLast();
        else if (gameType != 0)
            client.SendToServer(new NetUndoMove { Team = currentTeam });
    }

    /// <summary>
    /// Takes back the last move: the pieces back on their tiles, a promotion reverted, the mover's turn again.
    /// </summary>
    private void UndoLast()
    {
        (Move move, WarBoardPiece fighter) = moveList[moveList.Count - 1];
        moveList.RemoveAt(moveList.Count - 1);
        if (fighter != null)
        {
            Destroy(WarBoardPieces[move.EndSq[0], move.EndSq[1]].gameObject);
            WarBoardPieces[move.EndSq[0], move.EndSq[1]] = fighter;
            fighter.SetScale(Vector3.one);
        }
        UndoMove(move);
        PositionSinglePiece(move.StartSq[0], move.StartSq[1]);
        foreach (WarBoardPiece captured in new[] { move.Cap1, move.Cap2 })
        {
            if (captured == null)
                continue;
            (captured.team == 0 ? deadReds : deadBrowns).Remove(captured);
            captured.SetScale(Vector3.one);
            PositionSinglePiece(captured.currentX, captured.currentY);
        }
        isRedTurn = WarBoardPieces[move.StartSq[0], move.StartSq[1]].team == 0;
        gameOver = false;
        ClearSelection();
        CheckFreeze(ref WarBoardPieces);
        Debug.Log("Move taken back, " + (isRedTurn ? "Red" : "Brown") + " to move");
    }

    /// <summary>
    /// Online, both boards start again once both players have asked.
    /// </summary>
    public void Rematch()
    {
        if (gameType != 0)
        {
            if (!gameStarted)
            {
                Debug.Log("Waiting for an opponent");
                return;
            }
            playerRematch[currentTeam] = true;
            client.SendToServer(new NetRematch { Team = currentTeam, Rematch = 1 });
        }
        if (gameType == 0 || playerRematch[1 - currentTeam])
            ResetBoard();
    }

    /// <summary>
    /// Online, tells the opponent first. A hosted server goes down with the scene, after relaying that.
    /// </summary>
    public void BackToMenu()
    {
        if (client != null)
        {
            client.SendToServer(new NetRematch { Team = currentTeam, Rematch = 0 });
            client.Shutdown();
        }
        SceneManager.LoadScene("Menu");
    }

    private void ClearSelection()
    {
        currentlySelected = null;
        availableMoves = new Dictionary<int, Move>();
        choiceTile = -1;
    }

    /// <summary>
    /// The starting layout again, Red to move.
    /// </summary>
    private void ResetBoard()
    {
        foreach (WarBoardPiece piece in WarBoardPieces.Cast<WarBoardPiece>().Concat(deadReds).Concat(deadBrowns).Concat(moveList.Select(m => m.Item2)))
            if (piece != null)
                Destroy(piece.gameObject);
        WarBoardPieces = new WarBoardPiece[TILE_COUNT_X, TILE_COUNT_Y];
        deadReds.Clear();
        deadBrowns.Clear();
        moveList.Clear();
        playerRematch = new bool[2];
        SpawnAllPieces();
        isRedTurn = true;
        gameOver = false;
        ClearSelection();
        CheckFreeze(ref WarBoardPieces);
        Debug.Log("New game, Red to move");
    }

    // Spawning
    private void SpawnAllPieces()
    {
        WarBoardPieceType[] backRow =
        {
            WarBoardPieceType.Horseman, WarBoardPieceType.Archer, WarBoardPieceType.Mage,
            WarBoardPieceType.Elite, WarBoardPieceType.Warlord, WarBoardPieceType.Elite,
            WarBoardPieceType.Mage, WarBoardPieceType.Archer, WarBoardPieceType.Horseman
        };
        for (int x = 0; x < TILE_COUNT_X; x++)
        {
            WarBoardPieces[x, 0] = SpawnSinglePiece(backRow[x], 0);
            WarBoardPieces[x, 1] = SpawnSinglePiece(WarBoardPieceType.Fighter, 0);
            WarBoardPieces[x, 7] = SpawnSinglePiece(WarBoardPieceType.Fighter, 1);
            WarBoardPieces[x, 8] = SpawnSinglePiece(backRow[x], 1);
        }
        for (int x = 0; x < TILE_COUNT_X; x++)
            for (int y = 0; y < TILE_COUNT_Y; y++)
                if (WarBoardPieces[x, y] != null)
                    PositionSinglePiece(x, y, true);
    }

    private WarBoardPiece SpawnSinglePiece(WarBoardPieceType type, int team)
    {
        GameObject go = new GameObject(type.ToString());
        WarBoardPiece wp = type switch
        {
            WarBoardPieceType.Fighter => go.AddComponent<Fighter>(),
            WarBoardPieceType.Archer => go.AddComponent<Archer>(),
            WarBoardPieceType.Horseman => go.AddComponent<Horseman>(),
            WarBoardPieceType.Mage => go.AddComponent<Mage>(),
            WarBoardPieceType.Elite => go.AddComponent<Elite>(),
            _ => go.AddComponent<Warlord>(),
        };
        wp.type = type;
        wp.team = team;
        return wp;
    }

    // Positioning
    private void PositionSinglePiece(int x, int y, bool force = false)
    {
        WarBoardPieces[x, y].currentX = x;
        WarBoardPieces[x, y].currentY = y;
        WarBoardPieces[x, y].SetPosition(GetTileCenter(x, y), force);
    }

    private Vector3 GetTileCenter(int x, int y)
    {
        return new Vector3(x * tileSize, 0, y * tileSize);
    }

    /// <summary>
    /// Every piece's CheckFreeze, then CheckUnFreeze of each frozen piece. Returns a new list each call, which
    /// is also kept in frozen.
    /// </summary>
    public List<WarBoardPiece> CheckFreeze(ref WarBoardPiece[,] board)
    {
        List<WarBoardPiece> frozenPieces = new List<WarBoardPiece>();
        foreach (WarBoardPiece piece in board)
            if (piece != null)
                frozenPieces.AddRange(piece.CheckFreeze(ref board));
        foreach (WarBoardPiece piece in frozenPieces.ToArray())
            piece.CheckUnFreeze(ref board, frozenPieces);
        frozen = frozenPieces;
        return frozenPieces;
    }

    /// <summary>
    /// Moves the piece on (x, y) to move.EndSq and takes move.Cap1 and move.Cap2 off the board. With animate
    /// false (the AI's search) only the array and the pieces' coordinates change; with true the captured
    /// pieces are set aside, shrunk, and a move with Cap2 goes by Cap1's square first.
    /// </summary>
    public void MoveTo(int x, int y, Move move, bool animate)
    {
        WarBoardPiece wp = WarBoardPieces[x, y];
        foreach (WarBoardPiece captured in new[] { move.Cap1, move.Cap2 })
        {
            if (captured == null)
                continue;
            WarBoardPieces[captured.currentX, captured.currentY] = null;
            if (animate)
            {
                List<WarBoardPiece> dead = captured.team == 0 ? deadReds : deadBrowns;
                dead.Add(captured);
                captured.SetScale(Vector3.one * deathSize);
                captured.SetPosition(new Vector3(captured.team == 0 ? -tileSize : TILE_COUNT_X * tileSize, 0, dead.Count * deathSpacing));
            }
        }
        WarBoardPieces[x, y] = null;
        WarBoardPieces[move.EndSq[0], move.EndSq[1]] = wp;
        wp.currentX = move.EndSq[0];
        wp.currentY = move.EndSq[1];
        if (animate)
        {
            if (move.Cap2 != null)
                wp.SetPosition2(GetTileCenter(move.Cap1.currentX, move.Cap1.currentY));
            wp.SetPosition(GetTileCenter(wp.currentX, wp.currentY));
        }
    }

    /// <summary>
    /// The exact inverse of MoveTo on the array and the coordinates: the piece goes back to move.StartSq and
    /// the captured pieces back to their squares, which they kept.
    /// </summary>
    public void UndoMove(Move move)
    {
        WarBoardPiece wp = WarBoardPieces[move.EndSq[0], move.EndSq[1]];
        WarBoardPieces[move.EndSq[0], move.EndSq[1]] = null;
        WarBoardPieces[move.StartSq[0], move.StartSq[1]] = wp;
        wp.currentX = move.StartSq[0];
        wp.currentY = move.StartSq[1];
        foreach (WarBoardPiece captured in new[] { move.Cap1, move.Cap2 })
            if (captured != null)
                WarBoardPieces[captured.currentX, captured.currentY] = captured;
    }

    // Multiplayer
    private void RegisterEvents()
    {
        NetUtility.C_WELCOME += OnWelcomeClient;
        NetUtility.C_STARTGAME += OnStartGameClient;
        NetUtility.C_MAKEMOVE += OnMakeMoveClient;
        NetUtility.C_UNDOMOVE += OnUndoMoveClient;
        NetUtility.C_REMATCH += OnRematchClient;
        NetUtility.C_SHARENAME += OnShareNameClient;
    }

    private void UnregisterEvents()
    {
        NetUtility.C_WELCOME -= OnWelcomeClient;
        NetUtility.C_STARTGAME -= OnStartGameClient;
        NetUtility.C_MAKEMOVE -= OnMakeMoveClient;
        NetUtility.C_UNDOMOVE -= OnUndoMoveClient;
        NetUtility.C_REMATCH -= OnRematchClient;
        NetUtility.C_SHARENAME -= OnShareNameClient;
    }

    private void OnWelcomeClient(NetMessage msg)
    {
        currentTeam = (msg as NetWelcome).Team;
        Debug.Log(currentTeam == 0 ? "You play Red" : "You play Brown");
    }

    private void OnStartGameClient(NetMessage msg)
    {
        ResetBoard();
        gameStarted = true;
        client.SendToServer(new NetShareName { Team = currentTeam, PlayerName = PlayerPrefs.GetString("PlayerName") });
    }

    // The server relays every message to both players, so a message with this player's own team is ignored.
    private void OnShareNameClient(NetMessage msg)
    {
        NetShareName sn = msg as NetShareName;
        if (sn.Team != currentTeam)
            Debug.Log("Your opponent is " + sn.PlayerName);
    }

    private void OnMakeMoveClient(NetMessage msg)
    {
        NetMakeMove mm = msg as NetMakeMove;
        if (mm.Team == currentTeam)
            return;
        WarBoardPiece piece = WarBoardPieces[mm.StartX, mm.StartY];
        if (piece != null && piece.GetAvailableMoves(ref WarBoardPieces, TILE_COUNT_X, TILE_COUNT_Y).TryGetValue(mm.Move, out Move move))
            PlayMove(move, mm.Move, mm.Promote, false);
        else
            Debug.LogError("The opponent's move " + mm.Move + " from " + mm.StartX + mm.StartY + " is not on this board");
    }

    private void OnUndoMoveClient(NetMessage msg)
    {
        if ((msg as NetUndoMove).Team != currentTeam && moveList.Count > 0)
            UndoLast();
    }

    private void OnRematchClient(NetMessage msg)
    {
        NetRematch rm = msg as NetRematch;
        if (rm.Team == currentTeam)
            return;
        if (rm.Rematch == 0)
        {
            Debug.Log("Opponent left");
            return;
        }
        playerRematch[rm.Team] = true;
        Debug.Log("Your opponent wants a rematch");
        if (playerRematch[currentTeam])
            ResetBoard();
    }
}
