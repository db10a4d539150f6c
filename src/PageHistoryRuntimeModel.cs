using UnityEngine;

/// <summary>
/// The page a unit screen was opened from, when the page history alone cannot tell (e.g. "party_edit_page").
/// </summary>
public class PageHistoryRuntimeModel : ScriptableObject
{
	public string fromPage;
}
