/*
 * Keeps one scene-wide registry of five modal dialog panels, reached through static methods that
 * forward to the instance set in Awake. Show activates a panel and records it in activeDialogs,
 * and Hide deactivates it and removes it. The shared background overlay and dialog camera stay on
 * while that list is non-empty. Awake must run before any static call, since each call
 * dereferences the instance.
 */
using UnityEngine;
using System.Collections.Generic;


public class Dialog : MonoBehaviour
{
    public enum DialogType
    {
        Status,
        MessageBox,
        PurchaseCoins,
        AvatarSelect,
        About,
    }

    public Camera dialogCamera;
    public GameObject backgroundOverlay;

    [SerializeField] public DialogBase dialogStatus;
    [SerializeField] public DialogBase dialogMessageBox;
    [SerializeField] public DialogBase dialogPurchaseCoins;
    [SerializeField] public DialogBase dialogAvatarSelect;
    [SerializeField] public DialogBase dialogAbout;

    private static Dialog instance = null;
    /// <summary>
    /// Holds each shown panel at most once, since InternalShow skips a panel already listed; its
    /// count drives the overlay and camera.
    /// </summary>
    private List<GameObject> activeDialogs = new List<GameObject>();

    public static bool IsLoaded
    {
        get
        {
            return instance != null;
        }
    }

    public static bool AnyDialogActive
    {
        get
        {
            return instance.activeDialogs.Count > 0;
        }
    }

    // Use this for initialization
    void Awake()
    {
        instance = this;

        // Each panel's Init runs while the panel is still active, before the lines below hide them
        // all.
        dialogStatus.Init();
        dialogMessageBox.Init();
        dialogPurchaseCoins.Init();
        dialogAvatarSelect.Init();
        dialogAbout.Init();

        // Hide all the dialog panels
        dialogStatus.gameObject.SetActiveRecursively(false);
        dialogMessageBox.gameObject.SetActiveRecursively(false);
        dialogPurchaseCoins.gameObject.SetActiveRecursively(false);
        dialogAvatarSelect.gameObject.SetActiveRecursively(false);
        dialogAbout.gameObject.SetActiveRecursively(false);
        backgroundOverlay.SetActiveRecursively(false);
        dialogCamera.enabled = false;
    }

    public static bool IsDialogActive(DialogType type)
    {
        GameObject objectToShow = instance.GetDialogForType(type);
        if (objectToShow == null)
        {
            return false;
        }

        return instance.activeDialogs.Contains(objectToShow);
    }

    public static void Show(DialogType type)
    {
        instance.InternalShow(type);
    }

    private void InternalShow(DialogType type)
    {
        GameObject objectToShow = GetDialogForType(type);
        if (objectToShow == null)
        {
            return;
        }

        // Showing an already-shown panel does nothing, which keeps one list entry per panel so a
        // single Hide closes it.
        if (activeDialogs.Contains(objectToShow))
        {
            return;
        }

        activeDialogs.Add(objectToShow);

        // Show the dialog
        objectToShow.SetActiveRecursively(true);
        backgroundOverlay.SetActiveRecursively(true);
        dialogCamera.enabled = true;
    }

    public static void Hide(DialogType type)
    {
        instance.InternalHide(type);
    }

    private void InternalHide(DialogType type)
    {

        GameObject objectToHide = GetDialogForType(type);
        if (objectToHide == null)
        {
            return;
        }

        // Hide the dialog
        objectToHide.SetActiveRecursively(false);

        activeDialogs.Remove(objectToHide);
        // The overlay and camera go off only when the last panel closes: show MessageBox then
        // About, hide MessageBox, and the count is 1 so both stay on; hiding About then drops it
        // to 0.
        if (activeDialogs.Count <= 0)
        {
            backgroundOverlay.SetActiveRecursively(false);

            dialogCamera.enabled = false;
        }
    }

    private GameObject GetDialogForType(DialogType type)
    {

        switch (type)
        {
            case DialogType.Status:
                return dialogStatus.gameObject;
            case DialogType.MessageBox:
                return dialogMessageBox.gameObject;
            case DialogType.PurchaseCoins:
                return dialogPurchaseCoins.gameObject;
            case DialogType.AvatarSelect:
                return dialogAvatarSelect.gameObject;
            case DialogType.About:
                return dialogAbout.gameObject;
            default:
                // Values outside the five declared types map to null, which the callers treat as
                // nothing to show or hide.
                return null;
        }
    }
}

public abstract class DialogBase : MonoBehaviour
{
    public abstract void Init();
}
