using System;
using UnityEngine;

// One player level: the XP it starts at, its rank (a localization key), its badges and the rewards for reaching it.
[Serializable]
public class UserLevelData
{
	[SerializeField] int _xp;
	[SerializeField] string _rank;
	[SerializeField] Texture2D _smallBadge;
	[SerializeField] Texture2D _bigBadge;
	[SerializeField] int _goldReward;
	[SerializeField] int _lotteryTicketsReward;

	public int Xp { get { return _xp; } }
	public string Rank { get { return _rank; } }
	public Texture2D SmallBadge { get { return _smallBadge; } }
	public Texture2D BigBadge { get { return _bigBadge; } }
	public int GoldReward { get { return _goldReward; } }
	public int LotteryTicketsReward { get { return _lotteryTicketsReward; } }
}
