/*
 * Lists a Horseman's moves: any distance along the four straight directions, stopping before the
 * first occupied square or the edge. At each empty landing square, GetAdjacent fills the shared
 * adjPieces and numAdjacent fields with the enemies on the two sides across the line of travel.
 * When any are present, the moves that end on that landing square are also stored under prefixed
 * keys, some of them capturing a neighbour. Their choose flags depend on the distance travelled
 * and on the squares beside the Horseman's start.
 */
using System.Collections.Generic;
using UnityEngine;

public class Horseman : WarBoardPiece
{
    /// <summary>
    /// Rebuilt by each GetAdjacent call; holds only the two perpendicular neighbours that lie
    /// inside the board, with own-team pieces stored as null.
    /// </summary>
    Dictionary<string, WarBoardPiece> adjPieces = new Dictionary<string, WarBoardPiece>();
    private int numAdjacent;

    /// <summary>
    /// direction "x" checks the squares north and south of (endCol, endRow) and "y" checks east and
    /// west; numAdjacent ends as the count of enemies among them.
    /// </summary>
    private void GetAdjacent(ref WarBoardPiece[,] board, int endCol, int endRow, string direction)
    {
        numAdjacent = 0;
        adjPieces.Clear();

        if (direction == "x")
        {
            if (endRow < 8)
            {
                adjPieces["N"] = board[endCol, endRow + 1];
                if (adjPieces["N"] != null && adjPieces["N"].team == team)
                    adjPieces["N"] = null;

            }

            if (endRow > 0)
            {
                adjPieces["S"] = board[endCol, endRow - 1];
                if (adjPieces["S"] != null && adjPieces["S"].team == team)
                    adjPieces["S"] = null;

            }

            foreach (WarBoardPiece piece in adjPieces.Values)
            {
                if (piece != null)
                {
                    numAdjacent++;
                }
            }
        }

        if (direction == "y")
        {
            if (endCol < 8)
            {
                adjPieces["E"] = board[endCol + 1, endRow];
                if (adjPieces["E"] != null && adjPieces["E"].team == team)
                    adjPieces["E"] = null;

            }

            if (endCol > 0)
            {
                adjPieces["W"] = board[endCol - 1, endRow];
                if (adjPieces["W"] != null && adjPieces["W"].team == team)
                    adjPieces["W"] = null;

            }

            foreach (WarBoardPiece piece in adjPieces.Values)
            {
                if (piece != null)
                {
                    numAdjacent++;
                }
            }
        }
    }


    public override Dictionary<int, Move> GetAvailableMoves(ref WarBoardPiece[,] board, int tileCountX, int tileCountY)
    {
        Dictionary<int, Move> moves = new Dictionary<int, Move>();
        // Direction Tuples //

        List<(int, int)> directions = new List<(int, int)>
        {
            (-1, 0), // West
            (0, 1),  // North
            (1, 0),  // East
            (0, -1) // South
        };

        int endCol;
        int endRow;
        WarBoardPiece cap2 = null;
        WarBoardPiece adjN, adjE, adjS, adjW = null;

        foreach ((int, int) dir in directions)
        {
            // i runs up to 8, enough to cross the 9-square board; the bounds check or an occupied
            // square ends the line earlier.
            for (int i = 1; i < 9; i++)
            {

                bool choose = false;
                bool addCap = false;

                endCol = currentX + dir.Item1 * i;
                endRow = currentY + dir.Item2 * i;
                if (0 > endCol || endCol >= 9 || 0 > endRow || endRow >= 9)
                    break;
                endPiece = board[endCol, endRow];
                if (endPiece != null)
                {
                    break;
                }
                

                Vector2Int prevPosition = new Vector2Int(currentX, currentY);
                Vector2Int endPosition = new Vector2Int(endCol, endRow);
                cap2 = null;

                // A horizontal move looks north and south of the landing square and a vertical one
                // east and west: moving East from (4,4) to (5,4) checks (5,5) and (5,3).
                if (dir.Item1 != 0) GetAdjacent(ref board, endCol, endRow, "x");
                else if (dir.Item2 != 0) GetAdjacent(ref board, endCol, endRow, "y");
                // Sides that GetAdjacent did not fill are read as null.
                if (adjPieces.ContainsKey("N")) adjN = adjPieces["N"];
                else adjN = null;
                if (adjPieces.ContainsKey("E")) adjE = adjPieces["E"];
                else adjE = null;
                if (adjPieces.ContainsKey("S")) adjS = adjPieces["S"];
                else adjS = null;
                if (adjPieces.ContainsKey("W")) adjW = adjPieces["W"];
                else adjW = null;

                // addCap becomes true when an enemy beside the landing square is matched by a
                // piece on the same side of the Horseman's starting square, e.g. an enemy at (5,5)
                // and a piece at (4,5).
                if (adjN != null && board[currentX, currentY + 1])
                {
                    addCap = true;
                }
                if (adjE != null && board[currentX + 1, currentY])
                {
                    addCap = true;
                }
                if (adjS != null && board[currentX, currentY - 1])
                {
                    addCap = true;
                }
                if (adjW != null && board[currentX - 1, currentY])
                {
                    addCap = true;
                }


                // A first step with enemies beside it and no such match: the plain key and the
                // self-prefixed key, e.g. 54 and 15454, both hold the same move with choose true
                // and no capture.
                if (numAdjacent > 0 && i == 1 && !addCap)
                {
                    choose = true;
                    int moveKey = int.Parse(endCol.ToString() + endRow.ToString());

                    Move newMove = new Move(prevPosition, endPosition, cap2, null, choose, moveKey);

                    moves.Add(moveKey, newMove);

                    moveKey = int.Parse("1" + endCol.ToString() + endRow.ToString() + endCol.ToString() + endRow.ToString());
                    moves.Add(moveKey, newMove);

                    foreach (WarBoardPiece adjPiece in adjPieces.Values)
                    {
                        if (adjPiece != null)
                        {
                            cap2 = adjPiece;
                            // Each Move here is built with the key from before the reassignment
                            // below, then stored under the new key of 1 plus landing plus
                            // neighbour, e.g. 15455 for an enemy at (5,5).
                            newMove = new Move(prevPosition, endPosition, cap2, null, choose, moveKey);

                            moveKey = int.Parse("1" + endCol.ToString() + endRow.ToString() + adjPiece.currentX.ToString() + adjPiece.currentY.ToString());

                            moves.Add(moveKey, newMove);
                        }
                    }
                }

                else if (numAdjacent > 0)
                {
                    // Reached for longer steps, or for a first step with a match: the same two
                    // choose-true entries are added, then each enemy neighbour gets a capture with
                    // choose false.
                    choose = true;
                    int moveKey = int.Parse(endCol.ToString() + endRow.ToString());

                    Move newMove = new Move(prevPosition, endPosition, cap2, null, choose, moveKey);

                    moves.Add(moveKey, newMove);

                    moveKey = int.Parse("1" + endCol.ToString() + endRow.ToString() + endCol.ToString() + endRow.ToString());
                    moves.Add(moveKey, newMove);

                    foreach (WarBoardPiece adjPiece in adjPieces.Values)
                    {
                        if (adjPiece != null)
                        {
                            cap2 = adjPiece;
                            choose = false;
                            newMove = new Move(prevPosition, endPosition, cap2, null, choose, moveKey);

                            // The capture is stored twice: under the neighbour's own two-digit key
                            // and under the prefixed landing-plus-neighbour key.
                            moveKey = int.Parse(adjPiece.currentX.ToString() + adjPiece.currentY.ToString());

                            moves.Add(moveKey, newMove);

                            moveKey = int.Parse("1" + endCol.ToString() + endRow.ToString() + adjPiece.currentX.ToString() + adjPiece.currentY.ToString());

                            moves.Add(moveKey, newMove);
                        }
                    }


                }
                else
                {
                    // No enemy beside the landing square, so only a plain move is added.
                    choose = false;
                    int moveKey = int.Parse(endCol.ToString() + endRow.ToString());

                    Move newMove = new Move(prevPosition, endPosition, cap2, null, choose, moveKey);

                    moves.Add(moveKey, newMove);
                }

            }
        }
        return moves;
    }
}
