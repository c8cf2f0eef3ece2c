/*
 * Drives a slot gauge from a float amount clamped to the slot count. Each whole unit is a filled
 * piece kept on a stack of prefab clones, and the fractional part is a single charging piece whose
 * fill shows that fraction. Pieces are cloned into piecePositions at the index equal to the stack
 * count, so a new piece lands in the next free slot. Animator triggers play the fill, consume and
 * charge animations, and currentAmount holds the last amount shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SAGaugeManager : MonoBehaviour
{
    [SerializeField]
    private GameObject piece;

    [SerializeField]
    private Transform[] piecePositions;

    private Stack<GameObject> filledPieceStack = new Stack<GameObject>();

    private GameObject chargingPiece;

    private float currentAmount;

    private float maxAmount;
    public float MaxAmount
    {
        get
        {
            if (maxAmount == 0)
            {
                // The maximum is the slot count, computed on first read and cached once it is
                // nonzero.
                return maxAmount = this.piecePositions.Length;
            }

            return maxAmount;
        }
    }

    public void UpdateGauge(float amount)
    {
        if (amount > this.MaxAmount)
        {
            amount = this.MaxAmount;
        }

        // An unchanged amount skips all work.
        if (amount == this.currentAmount)
        {
            return;
        }

        this.ManageFilledPieces(amount);

        this.ManageChargingPiece(amount);

        this.currentAmount = amount;
    }

    private void ManageFilledPieces(float amount)
    {
        // Only integer parts count here; for example, 1.4 to 3.2 gives a diff of 2, so two pieces
        // are pushed.
        int diff = Mathf.FloorToInt(amount) - Mathf.FloorToInt(this.currentAmount);
        if (diff == 0)
        {
            return;
        }

        if (diff > 0)
        {
            this.IncreaseFilledPieces(Mathf.Abs(diff));
        }
        else if (diff < 0)
        {
            this.DecreaseFilledPieces(Mathf.Abs(diff));
        }
    }

    private void ManageChargingPiece(float amount)
    {
        // For example, 2.5 gives 0.5. A whole amount such as 3 removes the charging piece.
        float decimals = amount % 1;
        if (decimals == 0)
        {
            this.DeleteChargingPiece();
            return;
        }

        int diff = Mathf.FloorToInt(amount) - Mathf.FloorToInt(this.currentAmount);
        // This runs after ManageFilledPieces has updated the stack. When the integer part changes,
        // the old charging piece sits in the wrong slot, so it is removed and recloned at the new
        // stack-count slot, for example slot 2 for 2.5.
        if (diff != 0)
        {
            this.DeleteChargingPiece();
        }

        this.UpdateChargingPiece(decimals);
    }

    private void IncreaseFilledPieces(int number)
    {
        for (int i = 0; i < number; i++)
        {
            GameObject cloned = this.ClonePiece();
            this.filledPieceStack.Push(cloned);

            cloned.GetComponent<Animator>().SetTrigger("filled");
        }
    }

    private void DecreaseFilledPieces(int number)
    {
        for (int i = 0; i < number; i++)
        {
            GameObject cloned = this.filledPieceStack.Pop();
            // Destruction is delayed one second so the consumes animation can play.
            MonoBehaviour.Destroy(cloned, 1);

            cloned.GetComponent<Animator>().SetTrigger("consumes");
        }
    }

    private void UpdateChargingPiece(float chargedAmount)
    {
        if (this.chargingPiece == null)
        {
            this.chargingPiece = this.ClonePiece();
            this.chargingPiece.GetComponent<Animator>().SetTrigger("charges");
        }

        SAGaugePieceManager chargingPieceMng = this.chargingPiece.GetComponent<SAGaugePieceManager>();
        chargingPieceMng.ChargingFill.fillAmount = chargedAmount;
    }

    private void DeleteChargingPiece()
    {
        if (this.chargingPiece == null)
        {
            return;
        }

        this.chargingPiece.SetActive(false);
        MonoBehaviour.Destroy(this.chargingPiece);
        this.chargingPiece = null;
    }

    private GameObject ClonePiece()
    {
        // The slot index is the stack count. At MaxAmount the fraction is zero, so no charging
        // piece needs a slot past the end.
        Transform currentParent = this.piecePositions[this.filledPieceStack.Count];
        GameObject clone = MonoBehaviour.Instantiate(this.piece, currentParent) as GameObject;

        clone.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        clone.transform.localScale = Vector3.one;
        return clone;
    }
    public Vector3 GetCurrentPositin()
    {
        // Returns the slot at the integer part of currentAmount, clamped to the last slot.
        int index = Mathf.FloorToInt(currentAmount);
        if (piecePositions.Length <= index)       //オーツルイチのコンボ回数と器の数が噛み合ってない
            index = piecePositions.Length - 1; //のでゲージ最後尾にする
        return piecePositions[index].position;
    }
}
