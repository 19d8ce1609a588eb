/*
 * Checks that WarBoard applies and reverts a double capture exactly, and that CheckFreeze reports
 * which pieces a mage freezes. Each test starts from EmptyBoard and puts single pieces down with
 * Place, giving type, team and x, y; a team-1 warlord is always placed as well.
 */
using System.Linq;
using Xunit;

public class BoardTests : SceneTest
{
    [Fact]
    public void MoveToThenUndoMoveLeavesTheBoardAsItWas()
    {
        WarBoard board = EmptyBoard();
        WarBoardPiece elite = Place(board, WarBoardPieceType.Elite, 0, 4, 4);
        WarBoardPiece first = Place(board, WarBoardPieceType.Fighter, 1, 4, 5);
        WarBoardPiece second = Place(board, WarBoardPieceType.Archer, 1, 4, 6);
        Place(board, WarBoardPieceType.Warlord, 1, 0, 8);
        // Array.Clone copies only the references, so the comparison after UndoMove checks that the
        // very same piece objects are back on the very same squares.
        var before = (WarBoardPiece[,])board.WarBoardPieces.Clone();
        Move move = elite.GetAvailableMoves(ref board.WarBoardPieces, 9, 9)[14546];
        Assert.Same(first, move.Cap1);
        Assert.Same(second, move.Cap2);

        // Both captured pieces leave the board: the fighter's square is emptied and the archer's
        // square now holds the elite.
        board.MoveTo(4, 4, move, false);
        Assert.Same(elite, board.WarBoardPieces[4, 6]);
        Assert.Null(board.WarBoardPieces[4, 5]);
        Assert.Null(board.WarBoardPieces[4, 4]);
        Assert.Equal((4, 6), (elite.currentX, elite.currentY));

        board.UndoMove(move);
        Assert.Equal(before.Cast<WarBoardPiece>(), board.WarBoardPieces.Cast<WarBoardPiece>());
        // UndoMove must also restore each piece's own currentX and currentY, not just the array;
        // here every piece's coordinates must point back at the square it occupies.
        Assert.All(board.WarBoardPieces.Cast<WarBoardPiece>().Where(p => p != null),
            p => Assert.Same(p, board.WarBoardPieces[p.currentX, p.currentY]));
    }

    [Fact]
    public void AMageFreezesAndAFriendlyMageUnfreezes()
    {
        WarBoard board = EmptyBoard();
        Place(board, WarBoardPieceType.Mage, 0, 2, 2);
        WarBoardPiece fighter = Place(board, WarBoardPieceType.Fighter, 1, 4, 4);
        Place(board, WarBoardPieceType.Warlord, 1, 5, 3);
        // The red mage at 2,2 freezes the brown fighter at 4,4 but not the brown warlord at 5,3,
        // and the list returned is the one stored in board.frozen.
        var frozen = board.CheckFreeze(ref board.WarBoardPieces);
        Assert.Equal(new[] { fighter }, frozen);
        Assert.Same(frozen, board.frozen);

        // A mage of the frozen piece's own team cancels the freeze, and each call builds a new
        // list rather than emptying the old one.
        Place(board, WarBoardPieceType.Mage, 1, 6, 6);
        Assert.Empty(board.CheckFreeze(ref board.WarBoardPieces));
        Assert.NotSame(frozen, board.frozen);
    }
}
