/*
 * Shows the achievement list screen. Awake makes one copy of the row template per achievement.
 * Each OnEnable sorts the shared list by status and then by type, and fills the rows in that
 * order. It then places the rows one row height apart below the template and sizes the scroll
 * container to fit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Achievements : MonoBehaviour
{	
	public GameObject item;
	public RectTransform container;
	public static Achievements instance;

	List<GameObject> items = new List<GameObject>();

	void Awake()
	{
		instance = this;
		for (int i = 0; i < CoreData.instance.achievementList.Count; i++)
		{
			GameObject go = Object.Instantiate(item);
			items.Add(go);
		}

		Util.UpdateBannerContent(transform);
	}

	void OnEnable()
	{
		float y = 0;

		// Sort reorders CoreData's list in place, so any other code that indexes the list sees the
		// new order.
		CoreData.instance.achievementList.Sort((x, yy) => {
			var c = x.status.CompareTo(yy.status);
			if (c == 0)
				c = x.type.CompareTo(yy.type);
			return c;
		});

		for (int i = 0; i < CoreData.instance.achievementList.Count; i++)
		{
			items[i].GetComponent<AchievementItem>().SetValues(CoreData.instance.achievementList[i]);
			items[i].SetActive(true);
			items[i].transform.SetParent(item.transform.parent, false);
			// The position is applied one frame later, after the SetParent above. For example, the
			// row at index 2 sits 2 * itemHeight below the template.
			StartCoroutine(DelayUpdate(items[i], item.transform.localPosition + Vector3.down * y));
			y += SongList.itemHeight;
		}
		// The container height is the summed row heights plus 200 of extra room.
		container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, y + 200);
	}

	private IEnumerator DelayUpdate(GameObject item, Vector3 localPosition)
	{
		yield return null;
		item.transform.localPosition = localPosition;
	}

	public void Close()
	{
		gameObject.SetActive(false);
		SoundManager.instance.PlayGameButton();
		HomeManager.instance.ShowHome();
	}
}
