using System;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scripts share static state (the live components, NetUtility's callbacks, PlayerPrefs), so tests run one
/// at a time and each leaves no component or callback behind.
/// </summary>
public abstract class SceneTest : IDisposable
{
    public virtual void Dispose()
    {
        foreach (MonoBehaviour behaviour in MonoBehaviour.Live.ToArray())
            UnityEngine.Object.Destroy(behaviour);
        foreach (FieldInfo field in typeof(NetUtility).GetFields())
            field.SetValue(null, null);
        UnityEngine.SceneManagement.SceneManager.pending = null;
    }

    /// <summary>A board whose Start has not run: no pieces until the test places them.</summary>
    protected static WarBoard EmptyBoard() => new GameObject().AddComponent<WarBoard>();

    /// <summary>The WarBoard scene loaded and started as the player does, for the GameType given.</summary>
    protected static WarBoard Scene(int gameType)
    {
        PlayerPrefs.SetInt("GameType", gameType);
        var board = (WarBoard)Player.LoadScene("WarBoard");
        Player.Frame();
        return board;
    }

    /// <summary>A local game whose board holds only the pieces given (type, team, x, y), Red to move.</summary>
    protected static WarBoard LocalGame(params (WarBoardPieceType, int, int, int)[] pieces) => Arrange(Scene(0), pieces);

    /// <summary>Leaves only the pieces given (type, team, x, y) on the board.</summary>
    protected static WarBoard Arrange(WarBoard board, params (WarBoardPieceType, int, int, int)[] pieces)
    {
        foreach (WarBoardPiece piece in board.WarBoardPieces)
            if (piece != null)
                UnityEngine.Object.Destroy(piece.gameObject);
        board.WarBoardPieces = new WarBoardPiece[9, 9];
        foreach (var (type, team, x, y) in pieces)
            Place(board, type, team, x, y);
        board.CheckFreeze(ref board.WarBoardPieces);
        return board;
    }

    /// <summary>
    /// Runs the live components' Update, as the player's frames do, until the condition holds (at most 400
    /// rounds). beforeUpdate sets up each component's player before its Update.
    /// </summary>
    protected static void Pump(Func<bool> until, Action<MonoBehaviour> beforeUpdate)
    {
        for (int i = 0; i < 400 && !until(); i++)
        {
            foreach (MonoBehaviour behaviour in MonoBehaviour.Live.ToArray())
            {
                beforeUpdate(behaviour);
                behaviour.SendMessage("Update");
            }
            Thread.Sleep(5);
        }
    }

    protected static WarBoardPiece Place(WarBoard board, WarBoardPieceType type, int team, int x, int y)
    {
        var piece = (WarBoardPiece)new GameObject().AddComponent(typeof(WarBoard).Assembly.GetType(type.ToString()), null);
        piece.type = type;
        piece.team = team;
        piece.currentX = x;
        piece.currentY = y;
        return board.WarBoardPieces[x, y] = piece;
    }
}
