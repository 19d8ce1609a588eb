/*
 * Lists a Fighter's moves: up to two squares along each of eight directions. Empty squares are
 * plain moves, and an enemy directly next to the Fighter can be captured. Any move ending on the
 * far row for its team (row 8 for team 0, row 0 for team 1) has choose set to true, and every
 * other move has it set to false.
 */
using System.Collections.Generic;
using UnityEngine;


public class Fighter : WarBoardPiece
{

    public override Dictionary<int, Move> GetAvailableMoves(ref WarBoardPiece[,] board, int tileCountX, int tileCountY)
    {
        Dictionary<int, Move> moves = new Dictionary<int, Move>();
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
        int endCol;
        int endRow;
        WarBoardPiece cap1 = null;

        foreach ((int, int) dir in directions)
        {
            for (int i = 1; i < 3; i++)
            {
                endCol = currentX + dir.Item1 * i;
                endRow = currentY + dir.Item2 * i;
                if (0 > endCol || endCol >= 9 || 0 > endRow || endRow >= 9)
                    break;
                // The far-row test is made for each landing square, so a team 0 Fighter on row 7
                // gets choose true for its northward moves and false for its southward ones.
                if ((team == 0 && endRow == 8) || (team == 1 && endRow == 0))
                {
                    endPiece = board[endCol, endRow];
                    if (endPiece == null)
                    {
                        Vector2Int prevPosition = new Vector2Int(currentX, currentY);
                        Vector2Int endPosition = new Vector2Int(endCol, endRow);

                        cap1 = null;
                        bool choose = true;
                        int moveKey = int.Parse(endCol.ToString() + endRow.ToString());
                        Move newMove = new Move(prevPosition, endPosition, cap1, null, choose, moveKey);

                        moves.Add(moveKey, newMove);
                    }
                    else
                    {
                        // Captures are only possible at distance 1: an occupied square at distance
                        // 2, or an own piece, ends the line with no move.
                        if (i >= 2 || endPiece.team == team)
                            break;

                        Vector2Int prevPosition = new Vector2Int(currentX, currentY);
                        Vector2Int endPosition = new Vector2Int(endCol, endRow);
                        WarBoardPiece firstCap = board[endCol, endRow];

                        bool choose = true;
                        int moveKey = int.Parse(endCol.ToString() + endRow.ToString());

                        Move newMove = new Move(prevPosition, endPosition, firstCap, null, choose, moveKey);

                        moves.Add(moveKey, newMove);
                        // The capture ends the line, so the Fighter never lands beyond the
                        // captured piece.
                        break;
                    }
                }
                else
                {
                    endPiece = board[endCol, endRow];
                    if (endPiece == null) // Location not occupied
                    {
                        Vector2Int prevPosition = new Vector2Int(currentX, currentY);
                        Vector2Int endPosition = new Vector2Int(endCol, endRow);

                        cap1 = null;
                        bool choose = false;
                        // The key is the column digit followed by the row digit, e.g. (2,7) gives
                        // 27.
                        int moveKey = int.Parse(endCol.ToString() + endRow.ToString());

                        Move newMove = new Move(prevPosition, endPosition, cap1, null, choose, moveKey);

                        moves.Add(moveKey, newMove);

                    }
                    else
                    {
                        // Same rule as on the far row: an empty square at distance 1 lets the scan
                        // reach distance 2, but a piece at distance 2 only blocks.
                        if (i >= 2 || endPiece.team == team)
                            break;

                        Vector2Int prevPosition = new Vector2Int(currentX, currentY);
                        Vector2Int endPosition = new Vector2Int(endCol, endRow);

                        WarBoardPiece firstCap = board[endCol, endRow];
                        bool choose = false;
                        int moveKey = int.Parse(endCol.ToString() + endRow.ToString());
                        Move newMove = new Move(prevPosition, endPosition, firstCap, null, choose, moveKey);

                        moves.Add(moveKey, newMove);
                        break;
                    }
                }
            }

        }

        return moves;
    }
}
