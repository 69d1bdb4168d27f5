/*
 * Switches a TextMeshPro label between two configurable font styles as its UI element gains or
 * loses EventSystem selection. OnEnable matches the style to the current selection, OnDisable
 * forces the unselected style, and the select and deselect events apply the matching style. Every
 * path does nothing while no text is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class ChangeFontStyle : MonoBehaviour, ISelectHandler, IDeselectHandler
{

	[SerializeField] private TextMeshProUGUI text;
	[SerializeField] private bool selectedBold = true;
	[SerializeField] private bool unselectedBold;
	[SerializeField] private bool selectedUnderline = true;
	[SerializeField] private bool unselectedUnderline;

	void OnEnable ()
	{
		if (text != null) {
			// With no EventSystem, enabling leaves the current style unchanged.
			if (EventSystem.current != null) {
				// Compares against this GameObject, so the component must sit on the selectable
				// object itself.
				if (EventSystem.current.currentSelectedGameObject == gameObject) {
					Select ();
				} else {
					Deselect ();
				}
			}
		}
	}

	void OnDisable ()
	{
		if (text != null) {
			Deselect ();
		}
	}

	public void OnSelect (BaseEventData eventData)
	{
		if (text != null) {
			Select ();
		}
	}

	public void OnDeselect (BaseEventData eventData)
	{
		if (text != null) {
			Deselect ();
		}
	}

	private void Select ()
	{
		if (selectedBold && selectedUnderline) {
			// Style flags combine bitwise; both flags true gives bold underlined text, and both
			// false falls through to Normal.
			text.fontStyle = FontStyles.Bold | FontStyles.Underline;
			return;
		} else if (selectedBold && !selectedUnderline) {
			text.fontStyle = FontStyles.Bold;
			return;
		} else if (!selectedBold && selectedUnderline) {
			text.fontStyle = FontStyles.Underline;
			return;
		} else {
			text.fontStyle = FontStyles.Normal;
			return;
		}
	}

	private void Deselect ()
	{
		// Same mapping as Select but uses the unselected flags, which default to false and so give
		// Normal.
		if (unselectedBold && unselectedUnderline) {
			text.fontStyle = FontStyles.Bold | FontStyles.Underline;
			return;
		} else if (unselectedBold && !unselectedUnderline) {
			text.fontStyle = FontStyles.Bold;
			return;
		} else if (!unselectedBold && unselectedUnderline) {
			text.fontStyle = FontStyles.Underline;
			return;
		} else {
			text.fontStyle = FontStyles.Normal;
			return;
		}
	}
}
