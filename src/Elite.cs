/*
 * Lists an Elite's moves: up to two squares along eight directions. A step onto an empty square is
 * a plain move, an own piece ends the line, and an enemy is a capture that ends it. GetAdjacent
 * fills the shared adjPieces and adjFighter fields with the enemies around a captured piece. When
 * there are any, extra moves capture that piece together with a neighbouring enemy, and a Fighter
 * among them sets the choose flag. A final pass also files a neighbour capture under the
 * neighbour's own two-digit key when only one target leads to that neighbour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Elite : WarBoardPiece
{
    /// <summary>
    /// Filled by GetAdjacent for one target square and read by GetAvailableMoves right after; keys
    /// exist only for neighbours inside the board, and own-team pieces are stored as null.
    /// </summary>
    Dictionary<string, WarBoardPiece> adjPieces = new Dictionary<string, WarBoardPiece>();
    private WarBoardPiece lastEndPiece;
    /// <summary>
    /// Set by GetAdjacent when any enemy neighbour of the last examined square is a Fighter.
    /// </summary>
    private bool adjFighter;
    private List<int> duplicateMoves = new List<int>();


    /// <summary>
    /// Examines the up to eight squares around (endCol, endRow) and returns how many hold an enemy
    /// of this Elite; a square on an edge has fewer entries, e.g. a corner has three.
    /// </summary>
    private int GetAdjacent(ref WarBoardPiece[,] board, int endCol, int endRow)
    {
        adjFighter = false;
        // Cleared on each call so entries from the previously examined target do not carry into
        // this one.
        adjPieces.Clear();
        if (endRow < 8)
        {
            adjPieces["N"] = board[endCol, endRow + 1];
            if (adjPieces["N"] != null && adjPieces["N"].team == team)
                adjPieces["N"] = null;
            if (adjPieces["N"] != null && adjPieces["N"].type == WarBoardPieceType.Fighter)
                adjFighter = true;
        }

        if (endCol < 8 && endRow < 8)
        {
            adjPieces["NE"] = board[endCol + 1, endRow + 1];
            if (adjPieces["NE"] != null && adjPieces["NE"].team == team)
                adjPieces["NE"] = null;
            if (adjPieces["NE"] != null && adjPieces["NE"].type == WarBoardPieceType.Fighter)
                adjFighter = true;
        }

        if (endCol < 8)
        {
            adjPieces["E"] = board[endCol + 1, endRow];
            if (adjPieces["E"] != null && adjPieces["E"].team == team)
                adjPieces["E"] = null;
            if (adjPieces["E"] != null && adjPieces["E"].type == WarBoardPieceType.Fighter)
                adjFighter = true;
        }

        if (endCol < 8 && endRow > 0)
        {
            adjPieces["SE"] = board[endCol + 1, endRow - 1];
            if (adjPieces["SE"] != null && adjPieces["SE"].team == team)
                adjPieces["SE"] = null;
            if (adjPieces["SE"] != null && adjPieces["SE"].type == WarBoardPieceType.Fighter)
                adjFighter = true;
        }

        if (endRow > 0)
        {
            adjPieces["S"] = board[endCol, endRow - 1];
            if (adjPieces["S"] != null && adjPieces["S"].team == team)
                adjPieces["S"] = null;
            if (adjPieces["S"] != null && adjPieces["S"].type == WarBoardPieceType.Fighter)
                adjFighter = true;
        }

        if (endCol > 0 && endRow > 0)
        {
            adjPieces["SW"] = board[endCol - 1, endRow - 1];
            if (adjPieces["SW"] != null && adjPieces["SW"].team == team)
                adjPieces["SW"] = null;
            if (adjPieces["SW"] != null && adjPieces["SW"].type == WarBoardPieceType.Fighter)
                adjFighter = true;
        }

        if (endCol > 0)
        {
            adjPieces["W"] = board[endCol - 1, endRow];
            if (adjPieces["W"] != null && adjPieces["W"].team == team)
                adjPieces["W"] = null;
            if (adjPieces["W"] != null && adjPieces["W"].type == WarBoardPieceType.Fighter)
                adjFighter = true;
        }

        if (endCol > 0 && endRow < 8)
        {
            adjPieces["NW"] = board[endCol - 1, endRow + 1];
            if (adjPieces["NW"] != null && adjPieces["NW"].team == team)
                adjPieces["NW"] = null;
            if (adjPieces["NW"] != null && adjPieces["NW"].type == WarBoardPieceType.Fighter)
                adjFighter = true;
        }

        // Entries nulled for being own-team are skipped, so only enemies are counted.
        int adjacents = 0;
        foreach (KeyValuePair<string, WarBoardPiece> kvp in adjPieces)
        {
            if (kvp.Value != null)
            {
                adjacents++;
            }
        }

        return adjacents;
    }

    /// <summary>
    /// Builds a move from this Elite's square to adjPiece's square, with the inherited endPiece as
    /// first capture and adjPiece as second, keyed by adjPiece's column and row digits, and returns
    /// that key as a string together with the move.
    /// </summary>
    private (string, Move) GetAdjMove(WarBoardPiece adjPiece, bool Choose)
    {
        Vector2Int prevPosition = new Vector2Int(currentX, currentY);
        WarBoardPiece cap1 = endPiece;
        WarBoardPiece cap2 = adjPiece;
        Vector2Int endPosition = new Vector2Int(cap2.currentX, cap2.currentY);
        string moveKeyString = cap2.currentX.ToString() + cap2.currentY.ToString();
        Move newMove = new Move(prevPosition, endPosition, cap1, cap2, Choose, int.Parse(moveKeyString));

        return (moveKeyString, newMove);
    }


    public override Dictionary<int, Move> GetAvailableMoves(ref WarBoardPiece[,] board, int tileCountX, int tileCountY)
    {

        duplicateMoves.Clear();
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
        int numAdjacent = 0;
        bool choose = false;
        WarBoardPiece cap2;

        foreach ((int, int) dir in directions)
        {
            for (int i = 1; i < 3; i++)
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

                    WarBoardPiece cap1 = null;
                    cap2 = null;
                    choose = false;
                    int moveKey = int.Parse(endCol.ToString() + endRow.ToString());
                    Move newMove = new Move(prevPosition, endPosition, cap1, cap2, choose, moveKey);

                    moves.Add(moveKey, newMove);
                    lastEndPiece = endPiece;
                }
                else
                {
                    if (endPiece.team == team)
                    {
                        // An own piece blocks the line, so no move lands on it or beyond it.
                        break;
                    }
                    if (endPiece.team != team)
                    {
                        // Counts the enemies around the enemy piece, not around the Elite.
                        numAdjacent = GetAdjacent(ref board, endCol, endRow);

                        // A lone enemy gives one plain capture keyed by its square, and the line
                        // ends there.
                        if (numAdjacent == 0)
                        {
                            Vector2Int prevPosition = new Vector2Int(currentX, currentY);
                            Vector2Int endPosition = new Vector2Int(endCol, endRow);

                            WarBoardPiece cap1 = endPiece;
                            cap2 = null;
                            choose = false;
                            int moveKey = int.Parse(endCol.ToString() + endRow.ToString());
                            Move newMove = new Move(prevPosition, endPosition, cap1, cap2, choose, moveKey);

                            moves.Add(moveKey, newMove);
                            break;
                        }
                        else if (numAdjacent > 0)
                        {
                            Vector2Int prevPosition = new Vector2Int(currentX, currentY);
                            Vector2Int endPosition = new Vector2Int(endCol, endRow);

                            WarBoardPiece cap1 = endPiece;
                            cap2 = null;

                            // A Fighter, either as the target or next to it, sets choose to true,
                            // and choose then stays true for this target's remaining moves.
                            if (adjFighter || endPiece.type == WarBoardPieceType.Fighter)
                            {
                                choose = true;
                                // Prefixed keys are 1, then the target's digits, then the captured
                                // square's digits: a target at (3,4) gives 13434 here. Plain keys
                                // never exceed 88, so any key above 99 marks a prefixed move.
                                int moveKey = int.Parse("1" + endCol.ToString() + endRow.ToString() + endCol.ToString() + endRow.ToString());
                                Move newMove = new Move(prevPosition, endPosition, cap1, cap2, choose, moveKey);

                                moves.Add(moveKey, newMove);
                            }
                            else
                            {
                                choose = false;
                            }

                            // The target's two-digit key is registered as well, carrying the same
                            // choose value.
                            int moveKey2 = int.Parse(endCol.ToString() + endRow.ToString());
                            Move newMove2 = new Move(prevPosition, endPosition, cap1, cap2, choose, moveKey2);
                            moves.Add(moveKey2, newMove2);

                            foreach (WarBoardPiece adjPiece in adjPieces.Values)
                            {
                                cap2 = adjPiece;
                                if (adjPiece == null) continue;
                                // A second capture is only offered when the neighbour or the
                                // target is a Fighter, so choose is always true here.
                                if (adjPiece.type == WarBoardPieceType.Fighter || endPiece.type == WarBoardPieceType.Fighter)
                                {
                                    int moveKey = int.Parse("1" + endCol.ToString() + endRow.ToString() + adjPiece.currentX.ToString() + adjPiece.currentY.ToString());

                                    // The move's end becomes the neighbour's square, with the
                                    // target as first capture and the neighbour as second.
                                    endPosition = new Vector2Int(adjPiece.currentX, adjPiece.currentY);
                                    newMove2 = new Move(prevPosition, endPosition, cap1, cap2, choose, moveKey);
                                    moves.Add(moveKey, newMove2);
                                }
                            }

                            break;
                        }
                    }
                }
            }
        }

        // The pass below looks at prefixed moves that have a second capture; key % 100 recovers
        // the neighbour's two-digit key, e.g. 13457 gives 57, meaning (5,7).
        List<int> choiceKeys = new List<int>();
        List<int> captureKeys = new List<int>();
        bool addMove = false;

        foreach (KeyValuePair<int, Move> move in moves)
        {
            if (move.Value.Cap2 != null && move.Key > 99)
            {
                choiceKeys.Add(move.Key);
                captureKeys.Add(move.Key % 100);
            }
        }

        // For each neighbour square, count stops at 2, which is enough to tell a neighbour reached
        // from one target from a neighbour shared by several targets.
        foreach (int num1 in captureKeys.Distinct().ToList())
        {
            int count = 0;

            foreach (int num2 in captureKeys)
            {
                if (num1 == num2)
                {
                    count++;
                    if (count > 1) break;
                    else continue;
                }
                else
                {
                    addMove = false;
                }
            }

            if (count > 1)
            {
                addMove = true;
            }
            else
            {
                addMove = false;
            }

            // A neighbour next to only one target also gets that move under its plain two-digit
            // key, with Choose set to false, unless a plain move already uses the key. Shared
            // neighbours, e.g. 57 from both 14657 and 16657, keep only their prefixed keys.
            if (!addMove)
            {
                // IndexOf returns the single position of num1, which lines up with the matching
                // entry in choiceKeys.
                if(!moves.ContainsKey(captureKeys[captureKeys.IndexOf(num1)]))
                {
                    Move newMove = moves[choiceKeys[captureKeys.IndexOf(num1)]];
                    newMove.Choose = false;
                    moves.Add(captureKeys[captureKeys.IndexOf(num1)], newMove);
                }

            }
        }

        return moves;
    }


}
