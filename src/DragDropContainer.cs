using UnityEngine;

/// <summary>
/// Marks an object that a DragDropUnit may be dropped on (the slots of the party edit page).
/// </summary>
public class DragDropContainer : MonoBehaviour
{
}
