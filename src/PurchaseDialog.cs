/*
 * Opens and hides the PurchaseCoins dialog by forwarding static Show and Close calls to the shared
 * Dialog manager.
 */
using UnityEngine;

public class PurchaseDialog: DialogBase
{
    public PurchaseDialog()
    {
    }

    public override void Init()
    {
    }

    public static void Show(string status)
    {
        Dialog.Show(Dialog.DialogType.PurchaseCoins);
    }

    public static void Close()
    {
        Dialog.Hide(Dialog.DialogType.PurchaseCoins);
    }
}
