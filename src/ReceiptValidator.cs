/*
 * Passes true to the result callback immediately for every transaction, without examining it.
 */
using UnityEngine;

public class ReceiptValidator : MonoBehaviour
{
    #region Public methods

    public void ValidateReceipt(Iap.Transaction transaction, System.Action<bool> result)
    {
        result(true);
    }

    #endregion
}
