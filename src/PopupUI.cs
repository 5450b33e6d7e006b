using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the popups made by Util.ShowPopUp; closing waits a moment, then destroys the popup.
/// </summary>
public class PopupUI : MonoBehaviour
{
    public float hideTime = 0.1f;

    public virtual void Close()
    {
        SoundManager.instance.PlayGameButton();
        StartCoroutine(HidePopup());
    }

    public IEnumerator HidePopup()
    {
        yield return new WaitForSeconds(hideTime);
        Destroy(gameObject);
    }
}
