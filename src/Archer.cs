/*
 * Lists an Archer's moves on a 9 by 9 board: up to two squares along each of eight directions,
 * stopping at the board edge or the first occupied square. Each empty landing square yields a
 * plain move. An enemy standing two squares further along the same line adds a second move that
 * lands on that same square while capturing that enemy.
 */
using System.Collections.Generic;
using UnityEngine;


public class Archer : WarBoardPiece
{
    public override Dictionary<int, Move> GetAvailableMoves(ref WarBoardPiece[,] board, int tileCountX, int tileCountY)
    {
        Dictionary<int, Move> moves = new Dictionary<int, Move>();
        // Piece Details //
        int endCol;
        int endRow;
        WarBoardPiece cap1 = null;
        WarBoardPiece cap2 = null;
        bool choose = false;

        // Direction Tuples //
        List<(int, int)> directions = new List<(int, int)>
        {
            (-1, 0), // West
            (-1, 1), // W-NW-NW
            (0, 1),  // North
            (1, 1),  // N-NE-NE
            (1, 0),  // East
            (1, -1), // E-SE-SE
            (0, -1), // South
            (-1, -1) // S-SW-SW
        };

        foreach ((int, int) dir in directions)
        {
            for (int i = 1; i < 3; i++)
            {
                endCol = currentX + dir.Item1 * i;
                endRow = currentY + dir.Item2 * i;
                if (0 > endCol || endCol >= 9 || 0 > endRow || endRow >= 9)
                    break;
                endPiece = board[endCol, endRow];
                if (endPiece != null) // Location occupied
                    break;

                Vector2Int prevPosition = new Vector2Int(currentX, currentY);
                Vector2Int endPosition = new Vector2Int(endCol, endRow);

                cap1 = null;
                // Keys join the column digit and the row digit, so (3,4) gives 34 and (0,5) gives
                // "05", which parses to 5.
                int moveKey = int.Parse(endCol.ToString() + endRow.ToString());
                Move newMove = new Move(prevPosition, endPosition, cap1, cap2, choose, moveKey);

                moves.Add(moveKey, newMove);

                // The target lies two squares past the landing square: moving East from (4,4),
                // landing (5,4) checks (7,4) and landing (6,4) checks (8,4).
                int finCol = endCol + dir.Item1 * 2;
                int finRow = endRow + dir.Item2 * 2;

                if (0 <= finCol && finCol < 9 && 0 <= finRow && finRow < 9)
                {
                    cap1 = board[finCol, finRow];
                    if (cap1 != null && cap1.team != team)
                    {
                        // The capture move is keyed by the enemy's square rather than the landing
                        // square, so it sits in the dictionary beside the plain move to the same
                        // landing square.
                        moveKey = int.Parse(cap1.currentX.ToString() + cap1.currentY.ToString());
                        newMove = new Move(prevPosition, endPosition, cap1, cap2, choose, moveKey);

                        moves.Add(moveKey, newMove);
                    }
                }
            }
        }
        return moves;
    }
}
