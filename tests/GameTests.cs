/*
 * Plays whole turns through WarBoard.SelectTile, where each tile number is ten times x plus y, so
 * 43 is the square [4,3]. The tests cover turn order with the AI reply, the choice of what an
 * elite captures, promotion with Undo, the end of a game and Rematch, and check the AI search
 * directly. LocalGame builds a board from (type, team, x, y) tuples; Scene(0) loads the starting
 * position.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using T = WarBoardPieceType;

public class GameTests : SceneTest
{
    /// <summary>
    /// Empty squares hold null, so they are skipped before the team is read.
    /// </summary>
    private static int Count(WarBoard board, int team) => board.WarBoardPieces.Cast<WarBoardPiece>().Count(p => p != null && p.team == team);

    [Fact]
    public void ASelectedPieceMovesAndTheAIReplies()
    {
        WarBoard board = Scene(0);
        WarBoardPiece fighter = board.WarBoardPieces[4, 1];
        // Brown cannot move first: its fighter at 4,7 does not reach 4,5.
        board.SelectTile(47);
        board.SelectTile(45);
        Assert.Null(board.WarBoardPieces[4, 5]);

        board.SelectTile(41);
        board.SelectTile(43);
        Assert.Same(fighter, board.WarBoardPieces[4, 3]);
        Assert.Null(board.WarBoardPieces[4, 1]);
        // After red's move the AI answers with exactly one brown piece leaving its two home rows,
        // and brown still has all 18 pieces.
        int brownMoved = 0;
        for (int x = 0; x < 9; x++)
            foreach (int y in new[] { 7, 8 })
                brownMoved += board.WarBoardPieces[x, y] == null ? 1 : 0;
        Assert.Equal(1, brownMoved);
        Assert.Equal(18, Count(board, 1));

        // Red has the turn again, so the same fighter moves on from 4,3 to 4,5.
        board.SelectTile(43);
        board.SelectTile(45);
        Assert.Same(fighter, board.WarBoardPieces[4, 5]);
    }

    [Fact]
    public void ACaptureChoiceTakesThePieceBesideOrNoneOrIsCancelled()
    {
        WarBoard board = LocalGame((T.Warlord, 0, 0, 0), (T.Elite, 0, 4, 4), (T.Fighter, 1, 4, 5), (T.Archer, 1, 4, 6), (T.Warlord, 1, 8, 8));
        WarBoardPiece elite = board.WarBoardPieces[4, 4];
        board.SelectTile(44);
        // Choosing a square beside two enemy pieces leaves the move pending; the next tile decides
        // it, and 88 here cancels it with the elite unmoved.
        board.SelectTile(45);
        Assert.Same(elite, board.WarBoardPieces[4, 4]);
        board.SelectTile(88);
        Assert.Same(elite, board.WarBoardPieces[4, 4]);

        board.SelectTile(44);
        board.SelectTile(45);
        // Going on to 4,6 takes both the fighter and the archer, leaving brown only its warlord.
        board.SelectTile(46);
        Assert.Same(elite, board.WarBoardPieces[4, 6]);
        Assert.Null(board.WarBoardPieces[4, 5]);
        Assert.Equal(1, Count(board, 1));

        board.Undo();
        Assert.Same(elite, board.WarBoardPieces[4, 4]);
        Assert.Equal(T.Archer, board.WarBoardPieces[4, 6].type);
        board.SelectTile(44);
        board.SelectTile(45);
        // Picking the same square a second time stops the elite on 4,5 and takes the fighter
        // alone.
        board.SelectTile(45);
        Assert.Same(elite, board.WarBoardPieces[4, 5]);
        Assert.Equal(T.Archer, board.WarBoardPieces[4, 6].type);
    }

    [Fact]
    public void APromotionReplacesTheFighterAndUndoRevertsItWithTheReply()
    {
        WarBoard board = LocalGame((T.Warlord, 0, 0, 0), (T.Fighter, 0, 4, 7), (T.Warlord, 1, 8, 3));
        WarBoardPiece fighter = board.WarBoardPieces[4, 7];
        board.SelectTile(47);
        board.SelectTile(48);
        // Reaching the last row waits for a promotion choice: Promote(6) leaves the fighter where
        // it was, and Promote(5) replaces it with a new Elite on 4,8.
        board.Promote(6);
        Assert.Same(fighter, board.WarBoardPieces[4, 7]);
        board.Promote(5);
        WarBoardPiece elite = board.WarBoardPieces[4, 8];
        Assert.IsType<Elite>(elite);
        Assert.Equal((T.Elite, 0, 4, 8), (elite.type, elite.team, elite.currentX, elite.currentY));
        Assert.Null(board.WarBoardPieces[8, 3]);

        // One Undo reverts both the promotion and the AI's reply that moved the warlord off 8,3,
        // and the discarded Elite is destroyed, so it tests false.
        board.Undo();
        Assert.Same(fighter, board.WarBoardPieces[4, 7]);
        Assert.Null(board.WarBoardPieces[4, 8]);
        Assert.Equal(T.Warlord, board.WarBoardPieces[8, 3].type);
        Assert.False(elite);
        // With nothing left to undo, the fighter stays at 4,7.
        board.Undo();
        Assert.Same(fighter, board.WarBoardPieces[4, 7]);
    }

    [Fact]
    public void TakingAWarlordWinsUntilRematch()
    {
        WarBoard board = LocalGame((T.Warlord, 0, 0, 0), (T.Elite, 0, 4, 5), (T.Warlord, 1, 4, 7));
        board.SelectTile(45);
        // Once the warlord is taken the game is over, so brown's selections on 4,7 then 4,8 move
        // nothing.
        board.SelectTile(47);
        Assert.Equal(T.Elite, board.WarBoardPieces[4, 7].type);
        Assert.Equal(0, Count(board, 1));
        board.SelectTile(47);
        board.SelectTile(48);
        Assert.Null(board.WarBoardPieces[4, 8]);

        // Rematch restores the full 18 against 18 position, and red moves first again.
        board.Rematch();
        Assert.Equal((18, 18), (Count(board, 0), Count(board, 1)));
        Assert.Equal(T.Warlord, board.WarBoardPieces[4, 8].type);
        board.SelectTile(41);
        board.SelectTile(43);
        Assert.Equal(T.Fighter, board.WarBoardPieces[4, 3].type);
    }

    [Fact]
    public void TheAIKeepsItsWarlordRatherThanTakeAFighter()
    {
        WarBoard board = LocalGame((T.Warlord, 0, 0, 0), (T.Fighter, 0, 4, 5), (T.Elite, 0, 6, 4), (T.Warlord, 1, 4, 8));
        var before = (WarBoardPiece[,])board.WarBoardPieces.Clone();
        (Move move, int _) = new AI().FindBestMoveNegaMaxAlphaBeta(false, 2, ref board.WarBoardPieces, board.frozen, board);
        // The search has to leave the board exactly as it found it, and it picks a warlord move
        // that captures nothing.
        Assert.Equal(before.Cast<WarBoardPiece>(), board.WarBoardPieces.Cast<WarBoardPiece>());
        Assert.Equal((4, 8), (move.StartSq.x, move.StartSq.y));
        Assert.Null(move.Cap1);
    }
}
