using UnityEngine;

/// <summary>
/// Marker: a menu panel carrying this component hides the title while it is shown.
/// </summary>
public class PanelDisableTitle : MonoBehaviour
{
}
