/*
 * Picks a move for one side by negamax search with alpha-beta pruning over a 9x9 board. Each
 * candidate is played on the live WarBoard with MoveTo and reverted with UndoMove, so every level
 * of the search shares WB.WarBoardPieces, and each move must be undone before the next is tried.
 * FindBestMoveNegaMaxAlphaBeta sets the shared root state (side, depth, sign) and starts the
 * recursion. Only the root level records the chosen move in AIMove and movenum. Leaves are scored
 * by material, and captures along the path add a bonus weighted by remaining depth.
 */
using UnityEngine;
using System.Collections.Generic;
public class AI
{
    private const int TILECOUNTX = 9;
    private const int TILECOUNTY = 9;
    /// <summary>
    /// Piece values: team 0 adds them and the other team subtracts them. The Warlord's 1000
    /// outweighs any mix of other material, and the search window of ±1007 is set around it.
    /// </summary>
    private Dictionary<WarBoardPieceType, int> scoreValues = new()
    {
            {WarBoardPieceType.Fighter, 2},
            {WarBoardPieceType.Archer, 6},
            {WarBoardPieceType.Horseman, 6},
            {WarBoardPieceType.Mage, 6},
            {WarBoardPieceType.Elite, 6},
            {WarBoardPieceType.Warlord, 1000},

        };
    Move AIMove;
    int movenum;
    int MaxDepth;
    private bool initialTurn;
    private int TurnMulti;
    private int totalcount;
    private int movecount;
    private int undomovecount;
    public (Move,int) FindBestMoveNegaMaxAlphaBeta(bool Turn, int depth, ref WarBoardPiece[,] pieces, List<WarBoardPiece> frozen, WarBoard WB)
    {
        totalcount = 0;
        initialTurn = Turn;
        MaxDepth = depth;
        if (Turn)
        {
            Debug.Log("Calculating Red");
            TurnMulti = 1;
        }
        else
        {
            Debug.Log("Calculating Brown");
            TurnMulti = -1;
        }
        // The sign is 1 when Turn is true (team 0 moves) and -1 otherwise, so leaf scores come out
        // from the mover's side.
        FindMoveNegaMaxAlphaBeta(Turn, depth, -1007, 1007, TurnMulti, ref pieces, WB.frozen, WB);
        return(AIMove,movenum);//Return the move for the AI board and for the PlayerBoard
    }

    private int FindMoveNegaMaxAlphaBeta(bool Turn, int depth, int alpha, int beta, int TurnMultiplier, ref WarBoardPiece[,] pieces, List<WarBoardPiece> frozen, WarBoard WB)
    {
        int score = 0;

        // Frozen pieces are recomputed at every node, because the moves already played on this
        // path change the board.
        frozen = WB.CheckFreeze(ref WB.WarBoardPieces);
        if (depth == 0)
        {
            // ScoreBoard counts from team 0's side. For example, team 0 ahead by 4 with sign -1
            // returns -4.
            return TurnMultiplier * ScoreBoard(ref pieces);
        }
        // If the side has no playable move, this floor of -1007 is returned unchanged.
        int maxScore = -1007;
        int movecounter = 0;
        foreach (WarBoardPiece piece in pieces)
        {
            if (piece != null && !frozen.Contains(piece))
            {
                // Turn true moves team 0 pieces and Turn false moves team 1 pieces.
                if ((Turn == true && piece.team == 0) || (Turn == false && piece.team == 1))
                {
                    var validmoves = piece.GetAvailableMoves(ref WB.WarBoardPieces, TILECOUNTX, TILECOUNTY);
                    foreach (Move move in validmoves.Values)
                    {
                        // Skips a move whose start square is empty on the shared board.
                        if (WB.WarBoardPieces[move.StartSq[0],move.StartSq[1]] != null)
                        {
                            totalcount++;
                            movecounter++;

                            WB.MoveTo(move.StartSq[0],move.StartSq[1], move, false);
                            movecount++;
                            // Captures are weighted by remaining depth, so earlier captures count
                            // more. Taking an Archer (6) at depth 3 adds 18 for the side that takes it.
                            int material_score = move.Cap1 != null ? (scoreValues[move.Cap1.type] * depth) : 0;

                            // The child's score is the opponent's, so it is negated, and its window is
                            // shifted by the capture that is added to it.
                            score = -FindMoveNegaMaxAlphaBeta(!Turn, depth - 1, material_score - beta, material_score - alpha, -TurnMultiplier, ref WB.WarBoardPieces, WB.frozen, WB) + material_score;
                            Debug.Log(Turn + " " + score);
                            // The >= means a later move with an equal score replaces an earlier
                            // one, so at the root the last of the tied best moves wins.
                            if (score >= maxScore)
                            {
                                maxScore = score;

                                // Only the top call, where depth still equals the requested depth,
                                // stores the move to return.
                                if (depth == MaxDepth)
                                {
                                    AIMove = move;
                                    movenum = move.moveNum;
                                }
                            }
                            // The move is undone before the cutoff check, so the board is restored
                            // even when the loop breaks.
                            WB.UndoMove(move);
                            undomovecount++;
                            if (maxScore > alpha)
                            {
                                alpha = maxScore;
                            }
                            // Once alpha reaches beta, the opponent will avoid this line, so the
                            // remaining moves of this piece are skipped.
                            if (alpha >= beta)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
        return maxScore;

    }
    /// <summary>
    /// Sums material over all 81 squares. Team 0 with a Warlord and an Archer (1006) against a
    /// Warlord and two Fighters (1004) gives 2.
    /// </summary>
    private int ScoreBoard(ref WarBoardPiece[,] pieces)
    {
        int scored = 0;
        for (int i = 0; i < TILECOUNTX; i++)
        {
            for (int j = 0; j < TILECOUNTY; j++)
            {
                if (pieces[i, j] != null && pieces[i,j].team==0)
                {
                    scored = scored + scoreValues[pieces[i, j].type];
                }
                else if (pieces[i, j] != null)
                {
                    scored = scored - scoreValues[pieces[i, j].type];
                }
            }
        }
        return scored;
    }
}
