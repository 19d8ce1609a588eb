/*
 * Computes the Warlord's moves. It walks one or two squares along each of the eight directions and
 * stops at the edge or at any occupied square. Each empty destination is checked with AdjCount,
 * which fills the shared adjPieces map with opposing neighbours. Destinations with no opposing
 * neighbours give plain moves. Otherwise it adds choice-flagged moves, overtake moves and one move
 * per neighbour that could be captured. A final pass adds a two-digit entry keyed by a captured
 * piece's square when only one destination can capture it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Warlord : WarBoardPiece
{
    /// <summary>
    /// Shared scratch filled by each AdjCount call and read right after it, so a later call
    /// replaces the previous square's neighbours.
    /// </summary>
    private Dictionary<string, WarBoardPiece> adjPieces = new Dictionary<string, WarBoardPiece> {{"N", null}, {"NE", null}, {"E", null}, {"SE", null}, {"S", null}, {"SW", null}, {"W", null}, {"NW", null}};
    /// <summary>
    /// Returns how many of the eight neighbours of (endCol, endRow) hold a piece of another team,
    /// and leaves those pieces in adjPieces.
    /// </summary>
    private int AdjCount(ref WarBoardPiece[,] board, int endCol, int endRow)
    {
        adjPieces["N"] = null;
        adjPieces["NE"] = null;
        adjPieces["E"] = null;
        adjPieces["SE"] = null;
        adjPieces["S"] = null;
        adjPieces["SW"] = null;
        adjPieces["W"] = null;
        adjPieces["NW"] = null;
        // Index 8 is the last row and column, so edge squares skip outside neighbours; at (8,8)
        // only S, SW and W can be set.
        if (endRow < 8)
        {
            adjPieces["N"] = board[endCol,endRow+1];
            // Same-team pieces, including this Warlord when it is adjacent, are cleared so that
            // only opponents are counted.
            if(adjPieces["N"] != null && adjPieces["N"].team == team)
            {
                adjPieces["N"] = null;
            }
        }
        if (endCol < 8 && endRow < 8)
        {
            adjPieces["NE"] = board[endCol+1,endRow+1];
            if(adjPieces["NE"] != null && adjPieces["NE"].team == team)
            {
                adjPieces["NE"] = null;
            }
        }
        if (endCol < 8)
        {
            adjPieces["E"] = board[endCol+1,endRow];
            if(adjPieces["E"] != null && adjPieces["E"].team == team)
            {
                adjPieces["E"] = null;
            }
        }
        if (endCol < 8 && endRow > 0)
        {
            adjPieces["SE"] = board[endCol+1,endRow-1];
            if(adjPieces["SE"] != null && adjPieces["SE"].team == team)
            {
                adjPieces["SE"] = null;
            }
        }
        if (endRow > 0)
        {
            adjPieces["S"] = board[endCol,endRow-1];
            if(adjPieces["S"] != null && adjPieces["S"].team == team)
            {
                adjPieces["S"] = null;
            }
        }
        if (endCol > 0 && endRow > 0)
        {
            adjPieces["SW"] = board[endCol-1,endRow-1];
            if(adjPieces["SW"] != null && adjPieces["SW"].team == team)
            {
                adjPieces["SW"] = null;
            }
        }
        if (endCol > 0)
        {
            adjPieces["W"] = board[endCol-1,endRow];
            if(adjPieces["W"] != null && adjPieces["W"].team == team)
            {
                adjPieces["W"] = null;
            }
        }
        if (endCol > 0 && endRow < 8)
        {
            adjPieces["NW"] = board[endCol-1,endRow+1];
            if(adjPieces["NW"] != null && adjPieces["NW"].team == team)
            {
                adjPieces["NW"] = null;
            }
        }
        int count = 0;
        foreach (var item in adjPieces)
        {
            if (item.Value != null)
            {
                count++;
            }
        }
        return count;
    }
    public override Dictionary<int, Move> GetAvailableMoves(ref WarBoardPiece[,] board, int tileCountX, int tileCountY)
    {
        Dictionary<int, Move> moves = new Dictionary<int, Move>();
        Vector2Int Start = new Vector2Int(currentX, currentY);
        Vector2Int End;
        WarBoardPiece cap1 = null;
        List<(int, int)> movePattern = new List<(int, int)>();
        movePattern.Add((-1,0));
        movePattern.Add((-1,1));
        movePattern.Add((0,1));
        movePattern.Add((1,1));
        movePattern.Add((1,0));
        movePattern.Add((1,-1));
        movePattern.Add((0,-1));
        movePattern.Add((-1,-1));
        int _x, _y;
        WarBoardPiece cap2 = null;
        foreach (var (dirX, dirY) in movePattern)
        {
            // Distances 1 and 2 only, so the Warlord moves at most two squares in a straight line.
            for (int distance=1; distance<3; distance++)
            {
                _x = currentX + dirX*distance; _y = currentY + dirY*distance;
                if (_x >= 9 || _x < 0 || _y >= 9 || _y < 0)
                    break;
                endPiece = board[_x, _y];
                // Any piece, friend or foe, blocks that square and everything beyond it in this
                // direction.
                if (endPiece != null)
                    break;
                int count = AdjCount(ref board, _x, _y);
                if (count == 0)
                {
                    Start = new Vector2Int(currentX, currentY);
                    End = new Vector2Int(_x, _y);
                    cap1 = null;
                    bool choose = false;
                    // The key joins the digits of x and y, so (3,4) gives 34 and (0,4) gives 4.
                    int moveKey = int.Parse(_x.ToString() + _y.ToString());
                    Move move = new Move(Start, End, cap1, cap2, choose, moveKey);
                    moves.Add(moveKey, move);
                    // Continues to distance 2, so opponents next to the first square do not stop
                    // the Warlord from passing it.
                    continue;
                }
                 else if (count >= 1)
                {
                    // Add lone overtake moves
                    foreach (var item in adjPieces)
                    {
                        // Runs once for each opposing neighbour of this destination.
                        WarBoardPiece adjP = item.Value;
                        if (adjP != null)
                        {
                            Start = new Vector2Int(currentX, currentY);
                            End = new Vector2Int(_x, _y);
                            cap1 = null;
                            // The plain key is rewritten with choose set to true, replacing any
                            // earlier entry for the same square.
                            bool choose = true;
                            int moveKey = int.Parse(_x.ToString() + _y.ToString());
                            Move move = new Move(Start, End, cap1, cap2, choose, moveKey);
                            if (!moves.ContainsKey(moveKey))
                                moves.Add(moveKey, move);
                            else
                            {
                                moves.Remove(moveKey);
                                moves.Add(moveKey, move);
                            }
                            // Overtake Move
                            moveKey = int.Parse("1" + _x.ToString() + _y.ToString() + _x.ToString() + _y.ToString());
                            // The overtake key is "1" followed by the destination twice, so (3,4)
                            // gives 13434.
                            move = new Move(Start, End, cap1, cap2, choose, moveKey);
                            if (!moves.ContainsKey(moveKey))
                                moves.Add(moveKey, move);
                            else
                            {
                                moves.Remove(moveKey);
                                moves.Add(moveKey, move);
                            }
                            // Overtake choose move
                            cap1 = adjP;
                            choose = true;
                            // The capture key is "1" followed by the destination and the captured
                            // square, so a destination of (3,4) and a capture at (4,5) give 13445.
                            moveKey = int.Parse("1" + _x.ToString() + _y.ToString() + cap1.currentX.ToString() + cap1.currentY.ToString());
                            move = new Move(Start, End, cap1, cap2, choose, moveKey);
                            // No duplicate check is made here because each destination is visited
                            // once and its neighbour squares are distinct.
                            moves.Add(moveKey, move);
                        }
                    }
                    continue;
                }
            }
        }
        List<int> choiceKeys = new List<int> { };
        List<int> captureKeys = new List<int> { };
        foreach (var item in moves)
        {
            // Overtake keys such as 13434 have a null Cap1, so only capture moves are collected.
            if (item.Value.Cap1 != null && item.Key > 99)
            {
                choiceKeys.Add(item.Key);
                // The last two digits are the captured square, so 13445 gives 45 and a capture at
                // (0,5) gives 5, matching int.Parse("05").
                captureKeys.Add(item.Key%100);
            }
        }
        // Counts how many destinations can capture each square; the count stops at 2 because only
        // one or more than one matters.
        foreach (var item in captureKeys.Distinct().ToList())
        {
            int count = 0;
            foreach (var otherKey in captureKeys)
            {
                if (item == otherKey)
                {
                    count++;
                    if (count > 1)
                        break;
                }
                else
                {
                    continue;
                }
            }
            bool result;
            if (count > 1)
            {
                result = true;
            }
            else 
            {
                result = false;
            }
            // A square that only one destination can capture, and that has no existing entry under
            // its two-digit key, gets its capture move added under that key.
            if (!result && !moves.ContainsKey(captureKeys[captureKeys.IndexOf(item)]))
            {
                // With a count of 1, IndexOf finds the only capture move for this square.
                Move move = moves[choiceKeys[captureKeys.IndexOf(item)]];
                // Choose is turned off for the entry added under the captured square's key.
                move.Choose = false;
                moves.Add(captureKeys[captureKeys.IndexOf(item)], move);
            }
        }

        return moves;
    }
}
