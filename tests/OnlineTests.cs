/*
 * The boards are real WarBoard components whose Start connects them, with game type 2 for the host
 * and 3 for the guest. Their Debug output goes to Console.Error, and the tests capture it in a
 * StringWriter to wait on messages such as "Your opponent is Ann". Each move on one board is
 * pumped until it shows on the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using T = WarBoardPieceType;

/// <summary>
/// Two players' boards in one process: NetUtility's client callbacks are static, so each board's handlers are
/// kept aside and put in place, with its player's name, while its own Client runs, as if each ran in a player
/// of its own.
/// </summary>
public class OnlineTests : SceneTest
{
    /// <summary>
    /// Only the client-side C_ callbacks are swapped per player.
    /// </summary>
    private static readonly FieldInfo[] clientCallbacks = typeof(NetUtility).GetFields().Where(f => f.Name.StartsWith("C_")).ToArray();
    /// <summary>
    /// Each board's GameObject maps to its saved callback values, in the order of clientCallbacks,
    /// and to its player's name.
    /// </summary>
    private readonly Dictionary<GameObject, (object[], string)> players = new Dictionary<GameObject, (object[], string)>();
    private readonly TextWriter stderr = Console.Error;
    private readonly StringWriter log = new StringWriter();

    /// <summary>
    /// Debug.Log writes to Console.Error, so the game's messages land in log until Dispose puts the
    /// real stream back.
    /// </summary>
    public OnlineTests() => Console.SetError(log);

    public override void Dispose()
    {
        base.Dispose();
        Console.SetError(stderr);
    }

    private WarBoard Board(int gameType, string name, ushort port)
    {
        // Start reads the game type and name from PlayerPrefs, and the private port from a field,
        // so all three are set beforehand.
        PlayerPrefs.SetInt("GameType", gameType);
        PlayerPrefs.SetString("PlayerName", name);
        var board = new GameObject().AddComponent<WarBoard>();
        typeof(WarBoard).GetField("port", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(board, port);
        // Marking the board started keeps the player from calling Start a second time, and calling
        // it here makes it register its callbacks now. These are saved and then cleared so the
        // next board registers into empty fields.
        board.started = true;
        board.SendMessage("Start");
        players[board.gameObject] = (clientCallbacks.Select(f => f.GetValue(null)).ToArray(), name);
        foreach (FieldInfo field in clientCallbacks)
            field.SetValue(null, null);
        return board;
    }

    private void Pump(Func<bool> until)
    {
        Pump(until, behaviour =>
        {
            if (players.TryGetValue(behaviour.gameObject, out var player))
            {
                for (int j = 0; j < clientCallbacks.Length; j++)
                    clientCallbacks[j].SetValue(null, player.Item1[j]);
                PlayerPrefs.SetString("PlayerName", player.Item2);
            }
        });
        // On failure the captured log becomes the assertion message.
        Assert.True(until(), log.ToString());
    }

    private static int Pieces(WarBoard board) => board.WarBoardPieces.Cast<WarBoardPiece>().Count(p => p != null);

    [Fact]
    public void TwoBoardsPlayOneGameOverALoopbackServer()
    {
        ushort port = NetworkTests.FreePort();
        WarBoard host = Board(2, "Ann", port);
        // Set after the host exists, so only the guest's Start reads the server address.
        PlayerPrefs.SetString("ServerIP", "127.0.0.1");
        WarBoard guest = Board(3, "Bob", port);
        host.SelectTile(41);
        Pump(() => log.ToString().Contains("Your opponent is Ann") && log.ToString().Contains("Your opponent is Bob"));
        Assert.Contains("You play Red", log.ToString());
        Assert.Contains("You play Brown", log.ToString());
        // The server hands out teams, so which board plays red is read from the private
        // currentTeam; team 0 is red.
        bool hostIsRed = (int)typeof(WarBoard).GetField("currentTeam", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host) == 0;
        WarBoard red = hostIsRed ? host : guest, brown = hostIsRed ? guest : host;
        brown.SelectTile(47);
        brown.SelectTile(45);
        Assert.NotNull(brown.WarBoardPieces[4, 7]);

        // Both boards get the same position so that moves sent between them stay valid.
        foreach (WarBoard board in new[] { red, brown })
            Arrange(board, (T.Warlord, 0, 0, 0), (T.Fighter, 0, 4, 7), (T.Warlord, 1, 8, 3), (T.Fighter, 1, 6, 6));
        red.SelectTile(47);
        red.SelectTile(48);
        red.Promote(5);
        Pump(() => brown.WarBoardPieces[4, 8] != null);
        Assert.Equal((T.Elite, 0), (brown.WarBoardPieces[4, 8].type, brown.WarBoardPieces[4, 8].team));
        Assert.Null(brown.WarBoardPieces[4, 7]);

        brown.SelectTile(66);
        brown.SelectTile(64);
        Pump(() => red.WarBoardPieces[6, 4] != null);
        // Red's Undo reverts brown's last move on both boards.
        red.Undo();
        Assert.NotNull(red.WarBoardPieces[6, 6]);
        Pump(() => brown.WarBoardPieces[6, 6] != null);
        Assert.Null(brown.WarBoardPieces[6, 4]);

        // One side's Rematch alone changes nothing; the board is reset to 36 pieces only after
        // both sides ask for it.
        red.Rematch();
        Assert.Equal(4, Pieces(red));
        brown.Rematch();
        Pump(() => Pieces(red) == 36);
        Assert.Equal(36, Pieces(brown));

        brown.BackToMenu();
        Pump(() => log.ToString().Contains("Opponent left"));
    }
}
