/*
 * Base behaviour for a piece on a 9x9 board. Each frame, Update eases the transform toward a
 * target position and scale. SetPosition2 sets a second target that takes priority until it is
 * reached, with (10,10,10) meaning that no second target is set. The virtual move, freeze and zone
 * queries return empty results unless a subclass overrides them. CheckUnFreeze removes this piece
 * from a shared frozen list when a same-team Mage is found on a diagonal.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarBoardPiece : MonoBehaviour
{
    private Vector3 desiredPosition = new Vector3(10,10,10);
    /// <summary>
    /// The sentinel (10,10,10) means no pending second target; Update compares against it and
    /// resets to it once the target is reached.
    /// </summary>
    private Vector3 desiredPosition2 = new Vector3(10, 10, 10);
    private Vector3 desiredScale = Vector3.one;
    private float speed = 1000.0f;
    public int team;
    public int currentX;
    public int currentY;
    public WarBoardPieceType type;
    /// <summary>
    /// Scratch slot that the board scans overwrite with the square being examined, so its value
    /// after a call is only the last square read.
    /// </summary>
    public WarBoardPiece endPiece;
    private void Update()
    {
        // Unity's Vector3 equality is approximate, so values very close to the sentinel also count
        // as no second target.
        if (desiredPosition2 == new Vector3(10,10,10))
        {
            transform.position = Vector3.MoveTowards(transform.position, desiredPosition, this.speed * Time.deltaTime);  
        } else {
            transform.position = Vector3.MoveTowards(transform.position, desiredPosition2, 1.1f*this.speed * Time.deltaTime);  
            // The 0.01 tolerance ends the second leg, and after that the first target is followed
            // again.
            if (Vector3.Distance(transform.position, desiredPosition2) < 0.01f)
            {
                desiredPosition2 = new Vector3(10, 10, 10);
            }
        }
        // The lerp factor is deltaTime*10, so at 60 fps each frame closes about a sixth of the
        // remaining scale gap.
        transform.localScale = Vector3.Lerp(transform.localScale, desiredScale, Time.deltaTime*10);
    }
    public virtual Dictionary<int, Move> GetAvailableMoves(ref WarBoardPiece[,] board, int tileCountX, int tileCountY) { return new Dictionary<int, Move>(); }
    public virtual List<WarBoardPiece> CheckFreeze(ref WarBoardPiece[,] board) { return new List<WarBoardPiece>(); }
    public virtual List<(int, int)> CheckZone(ref WarBoardPiece[,] board) { return new List<(int, int)>(); }

    public virtual void SetPosition(Vector3 position, bool force = false)
    {
        desiredPosition = position;
        if (force)
            transform.position = desiredPosition;
    }
    public virtual void SetPosition2(Vector3 position, bool force = false)
    {
        desiredPosition2 = position;
        if (force)
            transform.position = desiredPosition2;
    }
    public virtual void SetScale(Vector3 scale, bool force = false)
    {
        desiredScale = scale;
        if (force)
            transform.localScale = desiredScale;
    }

    /// <summary>
    /// Only acts if this piece is already in the frozen list; the list is changed in place.
    /// </summary>
    public void CheckUnFreeze(ref WarBoardPiece[,] board, List<WarBoardPiece> frozen)
    {
        if (frozen.Contains(this))
        {
            List<(int, int)> freezePattern = new List<(int, int)>();
            freezePattern.Add((-1,1));
            freezePattern.Add((1,1));
            freezePattern.Add((1,-1));
            freezePattern.Add((-1,-1));
            foreach (var (dirX, dirY) in freezePattern)
            {
                // Distance goes up to 8, but the bounds check below ends the walk at the board
                // edge first.
                for (int distance=1; distance<9; distance++)
                {
                    int _x = currentX + dirX*distance, _y = currentY + dirY*distance;
                    if (_x >= 9 || _x < 0 || _y >= 9 || _y < 0)
                        break;
                    endPiece = board[_x, _y];
                    // Non-Mage pieces do not block the diagonal. An opposing Mage only ends this
                    // one diagonal, and the other three are still scanned.
                    if (endPiece != null && endPiece.team != team && endPiece.type == WarBoardPieceType.Mage)
                        break;
                    if (endPiece != null && endPiece.team == team && endPiece.type == WarBoardPieceType.Mage)
                    {
                        frozen.Remove(this);
                        break;
                    }
                }
            }
        }
    }
}
