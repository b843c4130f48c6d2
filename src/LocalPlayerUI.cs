/*
 * Unread-message badge: the count never drops below zero, and the badge hides at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalPlayerUI : MonoBehaviour
{
    [SerializeField] private Text badge = null;
    private int _cantMessages;

    public void SetCantMessages(int delta)
    {
        // From a count of 2, a delta of -5 gives 0 and hides the badge.
        _cantMessages = Mathf.Max(0, _cantMessages + delta);
        badge.text = _cantMessages.ToString();
        badge.gameObject.SetActive(_cantMessages > 0);
    }

    public void ResetCantMessages() => SetCantMessages(-_cantMessages);
}
