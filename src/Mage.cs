/*
 * Handles three things for a Mage: its moves, the enemies it freezes and the tiles of its zone.
 * Moves reach empty squares up to three steps away along eight directions, and occupied squares
 * are skipped rather than ending the line. CheckFreeze and CheckZone each scan the four diagonals
 * to the board edge. CheckFreeze collects enemy pieces and CheckZone collects squares; both stop
 * at a Mage and treat Warlords specially.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mage : WarBoardPiece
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

        foreach ((int, int) dir in directions)
        {
            // There is no break on an occupied square, so a Mage at (4,4) can land on (6,6) with a
            // piece on (5,5).
            for (int i = 1; i < 4; i++)
            {
                endCol = currentX + dir.Item1 * i;
                endRow = currentY + dir.Item2 * i;
                if (0 > endCol || endCol >= 9 || 0 > endRow || endRow >= 9)
                    break;

                endPiece = board[endCol, endRow];
                if (endPiece == null) // Location not occupied
                {
                    Vector2Int prevPosition = new Vector2Int(currentX, currentY);
                    Vector2Int endPosition = new Vector2Int(endCol, endRow);

                    WarBoardPiece cap1 = null,
                        cap2 = null;
                    bool choose = false;
                    int moveKey = int.Parse(endCol.ToString() + endRow.ToString());
                    Move newMove = new Move(prevPosition, endPosition, cap1, cap2, choose, moveKey);

                    moves.Add(moveKey, newMove);
                }
            }
        }
        return moves;
    }


    public override List<WarBoardPiece> CheckFreeze(ref WarBoardPiece[,] board)
    {
        int endCol;
        int endRow;
        // Diagnol Direction Tuples //
        List<(int, int)> directions = new List<(int, int)>
        {
            (-1, 1), // W-NW-NW
            (1, 1),  // N-NE-NE
            (1, -1), // E-SE-SE
            (-1, -1) // S-SW-SW
        };

        List<WarBoardPiece> frozenPieces = new List<WarBoardPiece>();
        foreach ((int, int) dir in directions)
        {
            for (int i = 1; i < 9; i++)
            {
                endCol = currentX + dir.Item1 * i;
                endRow = currentY + dir.Item2 * i;
                if (0 > endCol || endCol >= 9 || 0 > endRow || endRow >= 9)
                    break;

                endPiece = board[endCol, endRow];
                // An own piece, or a Mage of either team, ends the diagonal.
                if (endPiece != null && (endPiece.team == team || endPiece.type == WarBoardPieceType.Mage))
                    break;
                else if (endPiece != null && endPiece.team != team && endPiece.type != WarBoardPieceType.Mage && endPiece.type != WarBoardPieceType.Warlord)
                {
                    // Every ordinary enemy before that point is frozen and the scan carries on
                    // past it; an enemy Warlord matches neither branch, so it is passed over
                    // without being frozen.
                    frozenPieces.Add(endPiece);
                }

            }
        }

        return frozenPieces;
    }


    public override List<(int, int)> CheckZone(ref WarBoardPiece[,] board)
    {
        int endCol;
        int endRow;
        // Diagnol Direction Tuples //
        List<(int, int)> directions = new List<(int, int)>
        {
            (-1, 1), // W-NW-NW
            (1, 1),  // N-NE-NE
            (1, -1), // E-SE-SE
            (-1, -1) // S-SW-SW
        };

        List<(int, int)> zoneTiles = new List<(int, int)>();
        foreach ((int, int) dir in directions)
        {
            // setSafe is reset for each diagonal and turns true once an own non-Mage piece is met.
            bool setSafe = false;
            for (int i = 1; i < 9; i++)
            {
                endCol = currentX + dir.Item1 * i;
                endRow = currentY + dir.Item2 * i;
                if (0 > endCol || endCol >= 9 || 0 > endRow || endRow >= 9)
                    break;

                endPiece = board[endCol, endRow];

                if (endPiece == null)
                {
                    // Empty squares count only until an own piece has been met.
                    if (!setSafe)
                    {
                        zoneTiles.Add((endCol, endRow));
                    }
                }
                else if (endPiece != null && endPiece.team == team)
                {
                    if (endPiece.type == WarBoardPieceType.Mage)
                    {
                        break;
                    }
                    else
                    {
                        // An own non-Mage piece is included itself and closes the zone to later
                        // empty squares.
                        zoneTiles.Add((endCol, endRow));
                        setSafe = true;
                    }
                }
                else if (endPiece != null && endPiece.team != team && endPiece.type != WarBoardPieceType.Mage && endPiece.type != WarBoardPieceType.Warlord)
                {
                    // After an own piece, the next ordinary enemy ends the diagonal; before one,
                    // enemies are included and the scan continues.
                    if (setSafe)
                    {
                        break;
                    }
                    else
                    {
                        zoneTiles.Add((endCol, endRow));
                    }
                }
                else if (endPiece != null && endPiece.team != team && (endPiece.type == WarBoardPieceType.Mage || endPiece.type == WarBoardPieceType.Warlord))
                {
                    // An enemy Mage or Warlord ends the diagonal without being included. Tracing
                    // north-east from (4,4): empty (5,5) and an enemy Fighter at (6,6) are
                    // included, an own Archer at (7,7) is included and sets setSafe, and an empty
                    // (8,8) is not included.
                    break;
                }
            }
        }

        return zoneTiles;
    }
}
