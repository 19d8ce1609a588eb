/*
 * Tests the moves each piece type offers on a bare 9 by 9 board. Each test places pieces with
 * Place, reads the moved piece's move dictionary through MovesOf, and checks its keys and each
 * Move's end square, captured piece and Choose flag. In the keys checked, the tens digit is x and
 * the units digit is y, so 45 names (4,5) and 0 names (0,0). The last test plays one move in a
 * started local game, selecting tiles by the same numbers.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using T = WarBoardPieceType;

public class PieceTests : SceneTest
{
    /// <summary>
    /// Hands the piece the board's own array by ref with a 9 by 9 size, so it reads the live board.
    /// The square (x,y) must hold a piece.
    /// </summary>
    private static Dictionary<int, Move> MovesOf(WarBoard board, int x, int y) =>
        board.WarBoardPieces[x, y].GetAvailableMoves(ref board.WarBoardPieces, 9, 9);

    /// <summary>
    /// Turns EndSq into a tuple so Assert.Equal can compare it with tuple literals.
    /// </summary>
    private static (int, int) End(Move move) => (move.EndSq.x, move.EndSq.y);

    [Fact]
    public void AFighterStepsTwoTakesBesideItAndChoosesOnTheLastRow()
    {
        WarBoard board = EmptyBoard();
        Place(board, T.Fighter, 0, 4, 4);
        Place(board, T.Fighter, 0, 3, 4);
        WarBoardPiece enemy = Place(board, T.Archer, 1, 4, 5);
        Place(board, T.Archer, 1, 6, 6);
        Place(board, T.Fighter, 0, 0, 7);
        var moves = MovesOf(board, 4, 4);
        // The keys are sorted first because Assert.Equal compares the two sequences in order.
        Assert.Equal(new[] { 22, 26, 33, 35, 42, 43, 45, 53, 54, 55, 62, 64 }, moves.Keys.OrderBy(k => k));
        // The taking move is keyed by the taken piece's square, (4,5).
        Assert.Same(enemy, moves[45].Cap1);
        Assert.True(MovesOf(board, 0, 7)[8].Choose);
        Assert.False(moves[43].Choose);
    }

    [Fact]
    public void AnArcherTakesTwoBeyondTheSquareItStepsTo()
    {
        WarBoard board = EmptyBoard();
        Place(board, T.Archer, 0, 4, 4);
        WarBoardPiece target = Place(board, T.Fighter, 1, 4, 7);
        Place(board, T.Fighter, 1, 5, 5);
        var moves = MovesOf(board, 4, 4);
        // Key 47 is the target's square, while the archer ends on (4,5), two squares short of it.
        Assert.Equal(((4, 5), target), (End(moves[47]), moves[47].Cap1));
        Assert.Null(moves[46].Cap1);
        // The enemy on (5,5) gives no key 55, and the empty (6,6) gives no key 66.
        Assert.DoesNotContain(55, moves.Keys);
        Assert.DoesNotContain(66, moves.Keys);
    }

    [Fact]
    public void AMageMovesUpToThreeOverPiecesAndTakesNothing()
    {
        WarBoard board = EmptyBoard();
        Place(board, T.Mage, 0, 4, 4);
        Place(board, T.Fighter, 1, 4, 6);
        var moves = MovesOf(board, 4, 4);
        Assert.Contains(47, moves.Keys);
        Assert.Contains(41, moves.Keys);
        // The enemy's own square (4,6) and the square four steps away (4,0) have no key. The
        // square beyond the enemy (4,7) and the square three steps away (4,1) do.
        Assert.DoesNotContain(46, moves.Keys);
        Assert.DoesNotContain(40, moves.Keys);
        Assert.All(moves.Values, m => Assert.Null(m.Cap1));
    }

    [Fact]
    public void AHorsemanRidesUntilBlockedAndTakesBesideItsEndSquare()
    {
        WarBoard board = EmptyBoard();
        Place(board, T.Horseman, 0, 4, 4);
        WarBoardPiece enemy = Place(board, T.Fighter, 1, 6, 5);
        Place(board, T.Fighter, 0, 4, 7);
        var moves = MovesOf(board, 4, 4);
        // The friendly fighter on (4,7) ends the ride at (4,6).
        Assert.Contains(46, moves.Keys);
        Assert.DoesNotContain(47, moves.Keys);
        Assert.DoesNotContain(48, moves.Keys);
        Assert.Contains(84, moves.Keys);
        Assert.True(moves[64].Choose);
        // Key 16464 takes nothing. Key 16465 ends on (6,4) and takes the enemy on (6,5), and key
        // 65 maps to that same Move object.
        Assert.Null(moves[16464].Cap1);
        Assert.Equal(((6, 4), enemy), (End(moves[16465]), moves[16465].Cap1));
        Assert.Same(moves[16465], moves[65]);
    }

    [Fact]
    public void AnEliteTakesWhatItReachesWithoutAChoiceWhenNoFighterIsNear()
    {
        WarBoard board = EmptyBoard();
        Place(board, T.Elite, 0, 4, 4);
        WarBoardPiece lone = Place(board, T.Archer, 1, 4, 6);
        WarBoardPiece near = Place(board, T.Archer, 1, 2, 4);
        Place(board, T.Mage, 1, 1, 5);
        Place(board, T.Elite, 0, 6, 4);
        var moves = MovesOf(board, 4, 4);
        Assert.Equal(((4, 6), lone, false), (End(moves[46]), moves[46].Cap1, moves[46].Choose));
        Assert.Equal((near, false), (moves[24].Cap1, moves[24].Choose));
        // No key is longer than two digits.
        Assert.DoesNotContain(moves.Keys, k => k > 99);
        // The friendly Elite on (6,4) gives no key 64.
        Assert.DoesNotContain(64, moves.Keys);
    }

    [Fact]
    public void AWarlordStepsTwoAndOvertakesBesideItsEndSquare()
    {
        WarBoard board = EmptyBoard();
        Place(board, T.Warlord, 0, 4, 4);
        WarBoardPiece enemy = Place(board, T.Fighter, 1, 4, 7);
        var moves = MovesOf(board, 4, 4);
        Assert.True(moves[46].Choose);
        Assert.Null(moves[14646].Cap1);
        Assert.Equal(((4, 6), enemy), (End(moves[14647]), moves[14647].Cap1));
        Assert.Equal(((4, 6), enemy, false), (End(moves[47]), moves[47].Cap1, moves[47].Choose));
        // Only capturing moves are searched, so this checks that 42 is not a capture.
        Assert.DoesNotContain(42, moves.Keys.Where(k => moves[k].Cap1 != null));
    }

    [Fact]
    public void MovesEndingOnTheCornerBesideAnEnemyKeepKeysOfTheirOwn()
    {
        WarBoard board = EmptyBoard();
        Place(board, T.Horseman, 0, 2, 0);
        WarBoardPiece fighter = Place(board, T.Fighter, 1, 0, 1);
        var moves = MovesOf(board, 2, 0);
        // Ending on the corner (key 0) and taking the fighter on (0,1) (key 1) are separate
        // entries.
        Assert.Equal((0, 0), End(moves[0]));
        Assert.Same(fighter, moves[1].Cap1);

        board = EmptyBoard();
        Place(board, T.Elite, 0, 2, 0);
        WarBoardPiece archer = Place(board, T.Archer, 1, 0, 0);
        Place(board, T.Fighter, 1, 0, 1);
        moves = MovesOf(board, 2, 0);
        // The move to the occupied corner takes the archer there, and Cap2 stays null even though
        // a fighter stands beside it.
        Assert.Equal(((0, 0), archer, null), (End(moves[0]), moves[0].Cap1, moves[0].Cap2));
        Assert.Equal(((0, 1), archer), (End(moves[1]), moves[1].Cap1));

        board = LocalGame((T.Elite, 0, 1, 1), (T.Archer, 1, 0, 0), (T.Fighter, 1, 0, 1), (T.Warlord, 0, 8, 0), (T.Warlord, 1, 8, 8));
        WarBoardPiece elite = board.WarBoardPieces[1, 1];
        // Tile 11 picks the elite on (1,1). After tiles 0 and 1 it stands on (0,1) and the corner
        // is empty.
        board.SelectTile(11);
        board.SelectTile(0);
        board.SelectTile(1);
        Assert.Same(elite, board.WarBoardPieces[0, 1]);
        Assert.Null(board.WarBoardPieces[0, 0]);
    }
}
