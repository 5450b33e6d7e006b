/*
 * Describes one achievement and works out its state from saved progress. GetByType finds an entry
 * in CoreData's list. UpdateStatus reads the saved status from PlayerPrefs and may recompute
 * current and LOCK/UNLOCK from best scores, stars, open songs, balls, themes or PlayerPrefs
 * counters. SetStatus both sets the field and writes it back, which keeps the in-memory list and
 * the saved data in step. CheckTypes forces a recheck of the given types and opens a pop-up for
 * each one that has just turned UNLOCK.
 */
using System;
using UnityEngine;

[Serializable]
 public class AchievementObj
{
	/// <summary>
	/// The status is saved under this prefix plus the enum name, for example achie_SCORE_100.
	/// </summary>
	public static string PRE_STATUS = "achie_";
	public AchievementType type;

	public Sprite icon;
    public int diamonds;

	[HideInInspector]
	public AchievementStatus status;
	/// <summary>
	/// A goal of zero is filled in at runtime for the STARS, UNLOCK_SONG, UNLOCK_BALL and
	/// UNLOCK_THEME groups, using the size of the whole set.
	/// </summary>
	public int value; //goal
	[HideInInspector]
	public int current;

	/// <summary>
	/// This is a linear search that returns the first entry with the given type, or null when none
	/// matches.
	/// </summary>
	public static AchievementObj GetByType(AchievementType stype)
	{
		for (int i = 0; i < CoreData.instance.achievementList.Count; i++)
		{
			if (CoreData.instance.achievementList[i].type == stype)
			{
				return CoreData.instance.achievementList[i];
			}
		}
		return null;
	}

	public static void CheckTypes(AchievementType[] types)
	{
		// The array is walked from last to first, so types are checked and pop-ups are requested
		// in that order.
		for (int i = types.Length - 1; i >= 0; i--)
		{
			AchievementObj obj = GetByType(types[i]);
			// Only LOCK entries are rechecked, so an entry that is already UNLOCK or RECEIVED
			// never raises a second pop-up.
			if (obj.status == AchievementStatus.LOCK)
			{
				obj.UpdateStatus(true);
				if (obj.status == AchievementStatus.UNLOCK)
				{
					GameObject go = Util.ShowPopUp("AchievementPopUp");
					go.GetComponent<AchievementPopUp>().SetObj(obj);
				}
			}
		}
	}

	/// <summary>
	/// Updates the status Automaticly
	/// </summary>
	/// <param name="forceChange">檢查有無更新, 如果有更改, 就真的更新狀態並 Show PopUp. </param>
	public void UpdateStatus(bool forceChange = false)
	{
		// A missing key reads as 0. Without forceChange, only a saved 0 is recomputed; any other
		// saved status is used as it is.
		AchievementStatus tempStatus = (AchievementStatus)PlayerPrefs.GetInt(PRE_STATUS + type.ToString(), 0);

		if ((int)tempStatus == 0 || forceChange)
		{
			// A RECEIVED status is never recomputed, so a claimed reward stays claimed.
			if (tempStatus != AchievementStatus.RECEIVED)
			{
				switch (type)
				{
					// This achievement is done only when the PlayerPrefs flag bonus_fb_login is 1.
					// In that case it goes straight to RECEIVED, so it never passes through UNLOCK
					// and is never claimed in the list.
					case AchievementType.LOGIN_1ST:
						if (PlayerPrefs.GetInt("bonus_fb_login", 0) == 1)
						{
							// 判斷 連結成就獲得鑽石用
							tempStatus = AchievementStatus.RECEIVED;
							current = 1;
						}
						else
						{
							tempStatus = AchievementStatus.LOCK;
						}
						break;

					case AchievementType.SCORE_100:
					case AchievementType.SCORE_250:
					case AchievementType.SCORE_500:
					case AchievementType.SCORE_1000:
						// IsReachScore sets current to the best score it saw. On success, current
						// is capped to the goal, so a best of 320 against a goal of 250 shows
						// 250/250.
						if (IsReachScore(value, out current))
						{
							current = value;
							tempStatus = AchievementStatus.UNLOCK;
						}
						else
						{
							tempStatus = AchievementStatus.LOCK;
						}
						break;

					// 可獲得星星 (累積)
					case AchievementType.STARS_1:
					case AchievementType.STARS_10:
					case AchievementType.STARS_ALL:
						// A zero goal means every song. value becomes the song count and stays on
						// this object for later calls.
						if (value == 0) 
						{
                            value = RemoteFilesData.instance.songList.Count;
						}

						if (IsReachStars(value, out current))
						{
							current = value;
							tempStatus = AchievementStatus.UNLOCK;
						}
						else
						{
							tempStatus = AchievementStatus.LOCK;
						}
						break;

					// 解鎖新的歌曲 (累積)
					case AchievementType.UNLOCK_SONG_5:
					case AchievementType.UNLOCK_SONG_10:
					case AchievementType.UNLOCK_SONG_ALL:
						if (value == 0) 
						{
							value = RemoteFilesData.instance.songList.Count;
						}
 
						if (IsReachUnlocks(value, out current	))
						{
							current = value;
							tempStatus = AchievementStatus.UNLOCK;
						}
						else
						{
							tempStatus = AchievementStatus.LOCK;
						}
						break;

					case AchievementType.UNLOCK_BALL_5:
					case AchievementType.UNLOCK_BALL_10:
					case AchievementType.UNLOCK_BALL_ALL:
						if (value == 0)
						{
							value = CoreData.instance.ballGradient.Length;
						}

						if (IsReachBalls(value, out current))
						{
							current = value;
							tempStatus = AchievementStatus.UNLOCK;
						}
						else
						{
							tempStatus = AchievementStatus.LOCK;
						}
						break;

					case AchievementType.UNLOCK_THEME_2:
					case AchievementType.UNLOCK_THEME_ALL:
						if (value == 0)
						{
							// Five themes, matching the fixed loop bound in IsReachThemes.
							value = 5;
						}

						if (IsReachThemes(value, out current))
						{
							current = value;
							tempStatus = AchievementStatus.UNLOCK;
						}
						else
						{
							tempStatus = AchievementStatus.LOCK;
						}
						break;

					case AchievementType.RETRY_50:
					case AchievementType.RETRY_100:
						// Counter achievements compare a PlayerPrefs tally with the goal and cap
						// current at the goal. For example, retry 63 with a goal of 50 gives
						// UNLOCK and 50/50.
						current = PlayerPrefs.GetInt("retry", 0);

						if (current >= value)
						{
							current = value;
							tempStatus = AchievementStatus.UNLOCK;
						}
						else
						{
							tempStatus = AchievementStatus.LOCK;
						}
						break;


					case AchievementType.REVIVE_20:
					case AchievementType.REVIVE_50:
						current = PlayerPrefs.GetInt("revive", 0);

						if (current >= value)
						{
							current = value;
							tempStatus = AchievementStatus.UNLOCK;
						}
						else
						{
							tempStatus = AchievementStatus.LOCK;
						}
						break;

					case AchievementType.HIGHEST_SCORE:
						current = PlayerPrefs.GetInt("istop1", 0);

						if (current >= value)
						{
							current = value;
							tempStatus = AchievementStatus.UNLOCK;
						}
						else
						{
							tempStatus = AchievementStatus.LOCK;
						}
						break;

					case AchievementType.PERFECT_10:
						current = PlayerPrefs.GetInt("perfect_count", 0);

						if (current >= value)
						{
							current = value;
							tempStatus = AchievementStatus.UNLOCK;
						}
						else
						{
							tempStatus = AchievementStatus.LOCK;
						}
						break;

					default:
						// Any type not listed here stays LOCK.
						tempStatus = AchievementStatus.LOCK;
						break;
				}
			}
		}


		// This runs on every path, so even an unchanged status is written back to PlayerPrefs.
		SetStatus(tempStatus);
	}

	public void SetStatus(AchievementStatus status)
	{
		this.status = status;
		PlayerPrefs.SetInt(PRE_STATUS + type.ToString(), (int)status);
	}

	public void SetType(AchievementType type)
	{
		this.type = type;
	}

	/// <summary>
	/// Returns at the first song whose best score meets the goal. Otherwise current ends as the
	/// highest best score seen; for example, bests of 80, 140 and 90 against 250 return false with
	/// current 140.
	/// </summary>
	bool IsReachScore(int score, out int current)
	{
		current = 0; // 最高分記錄

		foreach (Item item in RemoteFilesData.instance.songList.Values)
		{
			int tempScore = CoreData.GetBestScore(item.path);
			if (tempScore >= score)
			{
				return true;
			}
			else if(tempScore > current)
			{
				current = tempScore; // 最高分記錄
			}
		}
		return false;
	}

	/// <summary>
	/// Counts songs with at least 3 best stars and returns true as soon as the count equals the
	/// goal, so current never passes the goal.
	/// </summary>
	bool IsReachStars(int count, out int current)
	{
		current = 0;
		foreach (Item item in RemoteFilesData.instance.songList.Values)
		{
			if (CoreData.GetBestStars(item.path) >= 3)
			{
				current++;
				if (count == current)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the same counting as IsReachStars, but counts songs whose CoreData.GetSongType is OPEN.
	/// </summary>
	bool IsReachUnlocks(int count, out int current)
	{
		current = 0;
		foreach (Item item in RemoteFilesData.instance.songList.Values)
		{
			if (CoreData.GetSongType(item.path, item.type) == SONGTYPE.OPEN)
			{
				current++;

				if (count == current)
				{
					return true;
				}
			}
		}
		return false;
	}

	bool IsReachBalls(int count, out int current)
	{
		current = 0;
		for (int i = 0; i < CoreData.instance.ballGradient.Length; i++)
		{
			if (CoreData.IsOpenBall(i))
			{
				current++;
				if (count == current)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Only theme indices 0 to 4 are checked.
	/// </summary>
	bool IsReachThemes(int count, out int current)
	{
		current = 0;
		for (int i = 0; i < 5; i++)
		{
			if (CoreData.IsOpenTheme(i))
			{
				current++;
				if (count == current)
				{
					return true;
				}
			}
		}

		return false;
	}	
}
