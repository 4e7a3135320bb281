/*
 * Checks that CGameProxy.MakeSkillVO maps a 25-field server row, joined with and split on
 * CHttpDelegate.SPLIT_SECOND, into a CSkillVO.
 */
using UnityEngine;
using Xunit;

public class ServerRowTests
{
	[Fact]
	public void MakeSkillVOTakesTheValuesOfAServerRow()
	{
		Engine.Reset();
		new GameObject("GameController").AddComponent<CGameProxy>();
		// Cast to char so the row can be joined and split on it; the blank strings stay as empty
		// fields, so the row keeps its 25 fields.
		char s = (char)CHttpDelegate.SPLIT_SECOND;
		// a skill without effect art or sounds
		string sRow = string.Join(s.ToString(), new[] { "101", "Fire", "12.5", "3", "1.5", "8", "ico_fire", "", "", "", "", "", "",
			"Burns", "A", "5", "1.2", "ATK", "", "obj", "1", "dmg", "0.5", "2", "3.5" });

		CSkillVO vo = CGameProxy.MakeSkillVO(sRow.Split(s));

		Assert.Equal("Fire", vo.skillName);
		Assert.Equal(6.25f, vo.skillAttackPoint);		// 12.5 over the skill's 2 hits
		Assert.Equal(3f, vo.skillRange);
		Assert.Equal(8f, vo.skillCoolDownTime);
		Assert.Equal("ico_fire", vo.skillImage);
		Assert.Equal("Burns", vo.Description);
		Assert.Equal("A", vo.skillType);
		Assert.Equal(5, vo.effectTime);
		Assert.Equal("ATK", vo.stat);
		// SkillCount 2 and SkillDuration 3.5 come from the row's last two fields.
		Assert.Equal(2, vo.SkillCount);
		Assert.Equal(3.5f, vo.SkillDuration);
	}
}
