/*
 * Holds one candidate move: start and end squares, up to two captured pieces, a Choose flag, and
 * the moveNum that AI returns alongside the move.
 */
using UnityEngine;

public class Move
{
    public Vector2Int StartSq;
    public Vector2Int EndSq;
    public WarBoardPiece Cap1;
    public WarBoardPiece Cap2;
    public bool Choose;
    public int moveNum;

    public Move(Vector2Int StartSq, Vector2Int EndSq, WarBoardPiece Cap1, WarBoardPiece Cap2, bool Choose,int moveNum)
    {
        this.StartSq = StartSq;
        this.EndSq = EndSq;
        this.Cap1 = Cap1;
        this.Cap2 = Cap2;
        this.Choose = Choose;
        this.moveNum = moveNum;
    }
}
