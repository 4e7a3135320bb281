/*
 * Turns rows of text columns into game value objects, then keeps the proxy's lists of areas,
 * dungeons, monsters, heroes, teams and asset bundles and lets callers look them up. Every Make
 * method reads fixed column positions from a split row; numeric fields use InvariantCulture, so a
 * value like "1.5" parses the same on any device locale. MakeMonsterVO and MakeHeroVO keep the
 * leading columns for themselves and pass the rest of the row to MakeCharacterVO. The lookups are
 * linear scans that return null or -1 on a miss. The dungeon-navigation methods rely on the
 * current area and dungeon codes (m_nAreaCd, m_nDgnCd) and end by calling GetDungeonStageList or
 * Replay.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Linq;
using System.IO.Compression;
using UnityEngine;
using ExitGames.Client.Photon.Chat;
using LitJson;

public partial class CGameProxy : MonoBehaviour, IChatClientListener {
	// MakeVO ------------------------------------------------------------------------------------
	private CCharacterVO MakeCharacterVO2( string[] sArrCols ) {
		// Reads columns 0 to 15 in order, then jumps to column 25 for the rarity level. Columns 16
		// to 24 are never read, but the row still needs at least 26 entries or indexing throws.
		return new CCharacterVO( int.Parse(sArrCols[0])
								, sArrCols[1]
								, sArrCols[2]
								, sArrCols[3]
								, sArrCols[4]
								, int.Parse(sArrCols[5])
								, int.Parse(sArrCols[6])
								, float.Parse(sArrCols[7], CultureInfo.InvariantCulture) 
								, int.Parse(sArrCols[8]) 
								, float.Parse(sArrCols[9], CultureInfo.InvariantCulture)
								, float.Parse(sArrCols[10], CultureInfo.InvariantCulture)
								, float.Parse(sArrCols[11], CultureInfo.InvariantCulture)
								, float.Parse(sArrCols[12], CultureInfo.InvariantCulture)
								, float.Parse(sArrCols[13], CultureInfo.InvariantCulture)
								, float.Parse(sArrCols[14], CultureInfo.InvariantCulture)
								, float.Parse(sArrCols[15], CultureInfo.InvariantCulture)
								, int.Parse(sArrCols[25])// RarityLevel
								);
	}
	
	private CMonsterVO MakeMonsterVO( string[] sArrCols ) {
		// Columns from index 10 onward go to the character parser. For example, a 36-column row
		// gives a 26-entry array whose index 0 is column 10. A row with fewer than 10 columns
		// gives a negative length, and creating the array throws.
		string[] sArr = new string[sArrCols.Length-10];
		Array.Copy(sArrCols, 10, sArr, 0, sArrCols.Length-10);
		// The first ten columns fill the monster's own fields. The copied tail is parsed by
		// MakeCharacterVO, so the character fields have to start exactly at column 10.
		return new CMonsterVO( int.Parse(sArrCols[0])
								, int.Parse(sArrCols[1]) 
								, int.Parse(sArrCols[2]) 
								, sArrCols[3] 
								, float.Parse(sArrCols[4], CultureInfo.InvariantCulture) 
								, int.Parse(sArrCols[5]) 
								, int.Parse(sArrCols[6])
								, float.Parse(sArrCols[7], CultureInfo.InvariantCulture)
								, float.Parse(sArrCols[8], CultureInfo.InvariantCulture)
								, float.Parse(sArrCols[9], CultureInfo.InvariantCulture)
								, MakeCharacterVO(sArr)
								);
	}
	
	/// <summary>
	/// Same column layout as MakeMonsterVO. The only difference is the trailing false passed to the
	/// CMonsterVO constructor.
	/// </summary>
	private CMonsterVO MakeMonsterVO2( string[] sArrCols ) {
		string[] sArr = new string[sArrCols.Length-10];
		Array.Copy(sArrCols, 10, sArr, 0, sArrCols.Length-10);
		return new CMonsterVO( int.Parse(sArrCols[0])
								, int.Parse(sArrCols[1]) 
								, int.Parse(sArrCols[2]) 
								, sArrCols[3] 
								, float.Parse(sArrCols[4], CultureInfo.InvariantCulture) 
								, int.Parse(sArrCols[5]) 
								, int.Parse(sArrCols[6])
								, float.Parse(sArrCols[7], CultureInfo.InvariantCulture)
								, float.Parse(sArrCols[8], CultureInfo.InvariantCulture)
								, float.Parse(sArrCols[9], CultureInfo.InvariantCulture)
								, MakeCharacterVO(sArr)
								, false
								);
	}

	private CTrapVO MakeTrapVO( string[] sArrCols ) {
		// Column 0 is parsed as an integer, and the next nine columns become three Vector3 values
		// from columns 1–3, 4–6 and 7–9, each in x, y, z order.
		return new CTrapVO( int.Parse(sArrCols[0])
							, new Vector3(float.Parse(sArrCols[1], CultureInfo.InvariantCulture), float.Parse(sArrCols[2], CultureInfo.InvariantCulture), float.Parse(sArrCols[3], CultureInfo.InvariantCulture))
							, new Vector3(float.Parse(sArrCols[4], CultureInfo.InvariantCulture), float.Parse(sArrCols[5], CultureInfo.InvariantCulture), float.Parse(sArrCols[6], CultureInfo.InvariantCulture))
							, new Vector3(float.Parse(sArrCols[7], CultureInfo.InvariantCulture), float.Parse(sArrCols[8], CultureInfo.InvariantCulture), float.Parse(sArrCols[9], CultureInfo.InvariantCulture))
							);
	}
	
	/// <summary>
	/// Static, so it can be called without a proxy instance. It needs at least 25 columns and mixes
	/// string columns with int and float columns at fixed positions.
	/// </summary>
	public static CSkillVO MakeSkillVO( string[] sArrCols ) {
		return new CSkillVO(int.Parse(sArrCols[0])
							, sArrCols[1] 
							, float.Parse(sArrCols[2], CultureInfo.InvariantCulture)
							, float.Parse(sArrCols[3], CultureInfo.InvariantCulture)
							, float.Parse(sArrCols[4], CultureInfo.InvariantCulture)
							, float.Parse(sArrCols[5], CultureInfo.InvariantCulture)
							, sArrCols[6]
							, sArrCols[7]
							, sArrCols[8]
							, sArrCols[9]
							, sArrCols[10]
							, sArrCols[11]
							, sArrCols[12]
							, sArrCols[13]
							, sArrCols[14]
							, int.Parse(sArrCols[15])
							, float.Parse(sArrCols[16], CultureInfo.InvariantCulture)
							, sArrCols[17]
							, sArrCols[18]
							, sArrCols[19]
							, int.Parse(sArrCols[20])
							, sArrCols[21]
							, float.Parse(sArrCols[22], CultureInfo.InvariantCulture)
							, int.Parse(sArrCols[23])
							, float.Parse(sArrCols[24], CultureInfo.InvariantCulture)
							);
	}

	/// <summary>
	/// Same 25-column layout as MakeSkillVO. This instance version adds a trailing false to the
	/// constructor call.
	/// </summary>
	private CSkillVO MakeSkillVO2( string[] sArrCols ) {
		return new CSkillVO(int.Parse(sArrCols[0])
							, sArrCols[1] 
							, float.Parse(sArrCols[2], CultureInfo.InvariantCulture)
							, float.Parse(sArrCols[3], CultureInfo.InvariantCulture)
							, float.Parse(sArrCols[4], CultureInfo.InvariantCulture)
							, float.Parse(sArrCols[5], CultureInfo.InvariantCulture)
							, sArrCols[6]
							, sArrCols[7]
							, sArrCols[8]
							, sArrCols[9]
							, sArrCols[10]
							, sArrCols[11]
							, sArrCols[12]
							, sArrCols[13]
							, sArrCols[14]
							, int.Parse(sArrCols[15])
							, float.Parse(sArrCols[16], CultureInfo.InvariantCulture)
							, sArrCols[17]
							, sArrCols[18]
							, sArrCols[19]
							, int.Parse(sArrCols[20])
							, sArrCols[21]
							, float.Parse(sArrCols[22], CultureInfo.InvariantCulture)
							, int.Parse(sArrCols[23])
							, float.Parse(sArrCols[24], CultureInfo.InvariantCulture)
							, false
							);
	}

	private CAccountVO MakeAccountVO( string[] sArrCols ) {
		// Needs at least 33 columns. Column 31 is skipped and column 32 supplies the last
		// argument.
		return new CAccountVO( long.Parse(sArrCols[0])
								, sArrCols[1] 
								, int.Parse(sArrCols[2]) 
								, int.Parse(sArrCols[3]) 
								, int.Parse(sArrCols[4]) 
								, int.Parse(sArrCols[5]) 
								, int.Parse(sArrCols[6]) 
								, int.Parse(sArrCols[7]) 
								, int.Parse(sArrCols[8]) 
								, int.Parse(sArrCols[9]) 
								, sArrCols[10]
								, int.Parse(sArrCols[11]) 
								, int.Parse(sArrCols[12]) 
								, sArrCols[13] 
								, sArrCols[14] 
								, sArrCols[15] 
								, sArrCols[16] 
								, int.Parse(sArrCols[17]) 
								, sArrCols[18] 
								, int.Parse(sArrCols[19]) 
								, int.Parse(sArrCols[20])
								, sArrCols[21]  // Evt_SvEndDt
								, int.Parse(sArrCols[22])// DailyTryCount	
								, int.Parse(sArrCols[23])// ActiveTeam	
								, sArrCols[24]	  	// Tutorial	
								, int.Parse(sArrCols[25])	// SeqNo
								, float.Parse(sArrCols[26], CultureInfo.InvariantCulture)	// BattleTime
								, float.Parse(sArrCols[27], CultureInfo.InvariantCulture)	// ReviveTime
								, float.Parse(sArrCols[28], CultureInfo.InvariantCulture)	// SkillTime
								, sArrCols[29]	// WeekDyWeb
								, sArrCols[30]	// Revive
								, sArrCols[32]	// OptionYn
								);
	}

	/// <summary>
	/// Overwrites the fields of the existing m_acntVO in place rather than building a new object,
	/// so every holder of that reference sees the change. It reads a different column layout from
	/// MakeAccountVO: columns 12, 13, 16, 18 and 31 are skipped, and for example the daily try
	/// count comes from column 19 here but from column 22 there.
	/// </summary>
	public void UpdateAccountVO( string[] sArrCols ) {
		m_acntVO.Update( long.Parse(sArrCols[0])
						, sArrCols[1] 
						, int.Parse(sArrCols[2]) 
						, int.Parse(sArrCols[3]) 
						, int.Parse(sArrCols[4]) 
						, int.Parse(sArrCols[5]) 
						, int.Parse(sArrCols[6]) 
						, int.Parse(sArrCols[7]) 
						, int.Parse(sArrCols[8]) 
						, int.Parse(sArrCols[9]) 
						, sArrCols[10] 
						, int.Parse(sArrCols[11]) 
						, sArrCols[14] 		// CurMapCd
						, sArrCols[15] 		// CurMapUseYn
						, int.Parse(sArrCols[17]) 
						, int.Parse(sArrCols[19]) // DailyTryCount	
						, int.Parse(sArrCols[20])// ActiveTeam	
						, sArrCols[21]	  // Tutorial	
						, int.Parse(sArrCols[22])	// SeqNo
						, int.Parse(sArrCols[23])	// Revive
						, sArrCols[24]	// Nickname
						, int.Parse(sArrCols[25])	// FinalDgnClrCd
						, float.Parse(sArrCols[26], CultureInfo.InvariantCulture)	// BattleTime
						, float.Parse(sArrCols[27], CultureInfo.InvariantCulture)	// ReviveTime
						, float.Parse(sArrCols[28], CultureInfo.InvariantCulture)	// SkillTime
						, sArrCols[29]	// WeekDyWeb
						, sArrCols[30]	// Revive
						, sArrCols[32]	// OptionYn
						);
	}

	private CRewardVO MakeRewardVO( long lnLogNo, string[] sArrCols ) {
		// The log number comes from the caller rather than from the row; the row supplies only
		// four integer columns.
		return new CRewardVO( lnLogNo, int.Parse(sArrCols[0]), int.Parse(sArrCols[1]), int.Parse(sArrCols[2]), int.Parse(sArrCols[3]));
	}

	private CDropItemVO MakeDropItemVO( string[] sArrCols ) {
		// Four integer columns followed by one string column at index 4.
		return new CDropItemVO( int.Parse(sArrCols[0]), int.Parse(sArrCols[1]), int.Parse(sArrCols[2]), int.Parse(sArrCols[3]), sArrCols[4]);
	}

	private CEnchLevelVO MakeEnchLevelVO( string[] sArrCols ) {
		return new CEnchLevelVO( int.Parse(sArrCols[0])
								, int.Parse(sArrCols[1]) 
								, int.Parse(sArrCols[2]) 
								, int.Parse(sArrCols[3]) 
								);
	}

	private CLevelVO MakeLevelVO( string[] sArrCols ) {
		return new CLevelVO( int.Parse(sArrCols[0])
							, int.Parse(sArrCols[1]) 
							, int.Parse(sArrCols[2]) 
							);
	}

	public CItemVO MakeItemVO( string[] sArrCols ) {
		return new CItemVO( int.Parse(sArrCols[0])
							, sArrCols[1]
							, int.Parse(sArrCols[2])
							);
	}

	private CGoodsVO MakeGoodsVO( string[] sArrCols ) {
		return new CGoodsVO( int.Parse(sArrCols[0])
							, int.Parse(sArrCols[1]) 
							, sArrCols[2]
							, sArrCols[3] 
							, float.Parse(sArrCols[4], CultureInfo.InvariantCulture) 
							, int.Parse(sArrCols[5])
							, sArrCols[6] 
							, int.Parse(sArrCols[7])
							, int.Parse(sArrCols[8])
							, int.Parse(sArrCols[9])
							);
	}
	
	private CMessageVO MakeMessageVO( string[] sArrCols ) {
		return new CMessageVO(long.Parse(sArrCols[0])
			, int.Parse(sArrCols[1])
			, sArrCols[2]
			, sArrCols[3]
			);
	}

	private CGameItemVO MakeGameItemVO( string[] sArrCols ) {
		// Needs at least 11 columns; column 0 is kept as a string.
		return new CGameItemVO( sArrCols[0],int.Parse(sArrCols[1]), sArrCols[2],sArrCols[3],float.Parse(sArrCols[4], CultureInfo.InvariantCulture), int.Parse(sArrCols[5]) , int.Parse(sArrCols[6]), int.Parse(sArrCols[7]),  sArrCols[8], sArrCols[9], int.Parse(sArrCols[10])
						);
	}
	private CActiveItemVO MakeActiveItemVO( string[] sArrCols) {
		// Reads columns 11 and 12 for itself and passes the same whole row to MakeGameItemVO,
		// which consumes columns 0 to 10. A single row of at least 13 columns therefore fills both
		// objects.
		return new CActiveItemVO( int.Parse(sArrCols[11]), float.Parse(sArrCols[12], CultureInfo.InvariantCulture), MakeGameItemVO(sArrCols)
		);
	}
	private CPostItemVO MakePostItemVO( string[] sArrCols) {
		return new CPostItemVO( int.Parse(sArrCols[0]), sArrCols[1],int.Parse(sArrCols[2]), int.Parse(sArrCols[3]), sArrCols[4], sArrCols[5], int.Parse(sArrCols[6]), sArrCols[7], sArrCols[8]
		);
	}

	private CFeverAreaVO MakeFeverAreaVO( string[] sArrCols ) {
		// Arguments are not in column order. Columns 1–3 come first, columns 4–6 form a Vector3,
		// and column 0 is passed fifth, followed by column 7.
		return new CFeverAreaVO( int.Parse(sArrCols[1]), sArrCols[2],int.Parse(sArrCols[3]), new Vector3(float.Parse(sArrCols[4], CultureInfo.InvariantCulture), float.Parse(sArrCols[5], CultureInfo.InvariantCulture), float.Parse(sArrCols[6], CultureInfo.InvariantCulture)), int.Parse(sArrCols[0]), int.Parse(sArrCols[7])
						);
	}

	private CAchieveVO MakeAchieveVO( string[] sArrCols ) {
		// Twelve columns, 0 to 11, in order; column 11 is the last constructor argument.
		return new CAchieveVO( int.Parse(sArrCols[0]), int.Parse(sArrCols[1]), int.Parse(sArrCols[2]), sArrCols[3], sArrCols[4], int.Parse(sArrCols[5]), int.Parse(sArrCols[6]), sArrCols[7], int.Parse(sArrCols[8]), int.Parse(sArrCols[9])
		, int.Parse(sArrCols[10]), int.Parse(sArrCols[11]) // ItemNo
						);
	}

	private CDefenseAreaVO MakeDefenseAreaVO( string[] sArrCols ) {
		// Column 1 is read out of order and passed as the seventh argument next to column 7, after
		// columns 0 and 2 to 6.
		return new CDefenseAreaVO( int.Parse(sArrCols[0]), sArrCols[2],int.Parse(sArrCols[3]), int.Parse(sArrCols[4]), int.Parse(sArrCols[5]), int.Parse(sArrCols[6]),
									int.Parse(sArrCols[1]), int.Parse(sArrCols[7]) // BtmCoef,	AdnCoef
						);
	}

	private CLimitClearVO MakeLimitClearVO( string[] sArrCols ) {
		return new CLimitClearVO( int.Parse(sArrCols[0]), sArrCols[1],sArrCols[2],sArrCols[3], sArrCols[4]
						);
	}

	public CUseGoodsVO MakeUseGoodsVO( string[] sArrCols ) {
		return new CUseGoodsVO( int.Parse(sArrCols[0]), sArrCols[1], int.Parse(sArrCols[2]), sArrCols[3]
						);
	}
	
	private CEquipmentVO MakeEquipmentVO( string[] sArrCols ) {
		// Nine columns; column 5 is the only float and columns 6 and 8 stay strings.
		return new CEquipmentVO(int.Parse(sArrCols[0]), int.Parse(sArrCols[1]), int.Parse(sArrCols[2]), int.Parse(sArrCols[3]), int.Parse(sArrCols[4]), float.Parse(sArrCols[5], CultureInfo.InvariantCulture), sArrCols[6], int.Parse(sArrCols[7]), sArrCols[8]);
	}

	private CFriendVO MakeFriendVO( string[] sArrCols ) {
		// Picks one of three row layouts by length: fewer than 9 columns uses the short 8-field
		// form (columns 0–7). A length from 9 to 12 uses the 10-field form, and 13 or more uses
		// the 13-field form.
		if ( sArrCols.Length < 9 ) {
			return new CFriendVO(long.Parse(sArrCols[0]),sArrCols[1],sArrCols[2],sArrCols[3],int.Parse(sArrCols[4]),int.Parse(sArrCols[5])
								,long.Parse(sArrCols[6]),int.Parse(sArrCols[7])
								);
		} else if ( sArrCols.Length < 13 ) {
			// This form reads up to column 9, so it needs at least 10 columns. Column 5 is a long
			// here, while in the short form column 5 is an int and column 6 is the long.
			return new CFriendVO(long.Parse(sArrCols[0]),sArrCols[1],sArrCols[2],sArrCols[3],int.Parse(sArrCols[4])
								,long.Parse(sArrCols[5])
								,sArrCols[6],sArrCols[7],int.Parse(sArrCols[8]),sArrCols[9]
								);
		}
		// The widest form adds columns 10 to 12 to the 10-field form; any columns past 12 are
		// ignored.
		return new CFriendVO(long.Parse(sArrCols[0]),sArrCols[1],sArrCols[2],sArrCols[3],int.Parse(sArrCols[4])
							,long.Parse(sArrCols[5])
							,sArrCols[6],sArrCols[7],int.Parse(sArrCols[8]),sArrCols[9]
							,sArrCols[10],long.Parse(sArrCols[11]),int.Parse(sArrCols[12])
							);
	}

	private CPvpAccountVO MakePvpAccountVO( string[] sArrCols ) {
		// Fifteen columns; column 12 is the only long, and columns 8, 10 and 11 stay strings.
		return new CPvpAccountVO( int.Parse(sArrCols[0])
								, int.Parse(sArrCols[1])
								, int.Parse(sArrCols[2])
								, int.Parse(sArrCols[3])
								, int.Parse(sArrCols[4])
								, int.Parse(sArrCols[5])
								, int.Parse(sArrCols[6])
								, int.Parse(sArrCols[7])
								, sArrCols[8]
								, int.Parse(sArrCols[9])
								, sArrCols[10]
								, sArrCols[11]
								, long.Parse(sArrCols[12])
								, int.Parse(sArrCols[13])
								, int.Parse(sArrCols[14])
						);
	}

	private CPvpRankVO MakePvpRankVO( string[] sArrCols ) {
		// Nine columns, with column 2 parsed as a long.
		return new CPvpRankVO( int.Parse(sArrCols[0])
								, int.Parse(sArrCols[1])
								, long.Parse(sArrCols[2])
								, int.Parse(sArrCols[3])
								, int.Parse(sArrCols[4])
								, sArrCols[5]
								, sArrCols[6]
								, int.Parse(sArrCols[7])
								, int.Parse(sArrCols[8])
						);
	}
	
	private CAccountLevelVO MakeAccountLevelVO( string[] sArrCols ) {
		return new CAccountLevelVO( int.Parse(sArrCols[0]), int.Parse(sArrCols[1]), int.Parse(sArrCols[2]), int.Parse(sArrCols[3]), int.Parse(sArrCols[4]), int.Parse(sArrCols[5]), int.Parse(sArrCols[6]), int.Parse(sArrCols[7]), int.Parse(sArrCols[8])
							);
	}

	private CSceneVO MakeSceneVO( string[] sArrCols ) {
		// Fourteen columns: strings at 1–5 and 9, floats at 6–8 and 10–12, and an integer at 13.
		return new CSceneVO(int.Parse(sArrCols[0]), sArrCols[1], sArrCols[2], sArrCols[3], sArrCols[4], sArrCols[5], float.Parse(sArrCols[6], CultureInfo.InvariantCulture), float.Parse(sArrCols[7], CultureInfo.InvariantCulture), float.Parse(sArrCols[8], CultureInfo.InvariantCulture), sArrCols[9], float.Parse(sArrCols[10], CultureInfo.InvariantCulture), float.Parse(sArrCols[11], CultureInfo.InvariantCulture), float.Parse(sArrCols[12], CultureInfo.InvariantCulture), int.Parse(sArrCols[13]));
	}

	private CSectorVO MakeSectorVO( string[] sArrCols ) {
		return new CSectorVO( int.Parse(sArrCols[0]), int.Parse(sArrCols[1]), float.Parse(sArrCols[2], CultureInfo.InvariantCulture), float.Parse(sArrCols[3], CultureInfo.InvariantCulture), float.Parse(sArrCols[4], CultureInfo.InvariantCulture), float.Parse(sArrCols[5], CultureInfo.InvariantCulture), int.Parse(sArrCols[6]), int.Parse(sArrCols[7]), int.Parse(sArrCols[8]));
	}

	private CSceneItemDropVO MakeSceneItemDropVO( string[] sArrCols ) {
		// Column 0 stays a string and the following four columns are integers.
		return new CSceneItemDropVO(sArrCols[0], int.Parse(sArrCols[1]), int.Parse(sArrCols[2]), int.Parse(sArrCols[3]), int.Parse(sArrCols[4]));
	}
	private CAttendRewardVO MakeAttendRewardVO( string[] sArrCols ) {
		return new CAttendRewardVO( int.Parse(sArrCols[0])
		, int.Parse(sArrCols[1])
		, int.Parse(sArrCols[2])
		, sArrCols[3]
		, sArrCols[4]
						);
	}
	private CAchieveDyVO MakeAchieveDyVO( string[] sArrCols ) {
		return new CAchieveDyVO( int.Parse(sArrCols[0])
		, sArrCols[1]
		, sArrCols[2]
		, int.Parse(sArrCols[3])
		, int.Parse(sArrCols[4])
		, int.Parse(sArrCols[5])
		, int.Parse(sArrCols[6])
		, sArrCols[7]
						);
	}
	private CShopEventVO MakeShopEventVO( string[] sArrCols ) {
		// Columns are passed out of order: integers from 0, 3, 7 and 4, then strings from 6, 5, 1
		// and 2. Any change to the row layout must be checked against this mapping.
		return new CShopEventVO(int.Parse(sArrCols[0]), int.Parse(sArrCols[3]),int.Parse(sArrCols[7]), int.Parse(sArrCols[4])
		, sArrCols[6],sArrCols[5],sArrCols[1],sArrCols[2]
		);
	}

	private CGuildVO MakeGuildVO( string[] sArrCols ) {
		return new CGuildVO( int.Parse(sArrCols[0]), sArrCols[1], int.Parse(sArrCols[2]), int.Parse(sArrCols[3]), sArrCols[4], int.Parse(sArrCols[5]), int.Parse(sArrCols[6]), int.Parse(sArrCols[7]), int.Parse(sArrCols[8]));
	}

	private CGuildNotiVO MakeGuildNotiVO( string[] sArrCols ) {
		return new CGuildNotiVO( int.Parse(sArrCols[0]), sArrCols[1], sArrCols[2]);
	}

	private CGuildMemVO MakeGuildMemVO( string[] sArrCols ) {
		// Columns 0 and 2 are parsed as longs; the other numeric columns are ints.
		return new CGuildMemVO( long.Parse(sArrCols[0]), int.Parse(sArrCols[1]), long.Parse(sArrCols[2]), int.Parse(sArrCols[3]), sArrCols[4], sArrCols[5], sArrCols[6], int.Parse(sArrCols[7]), sArrCols[8], sArrCols[9], sArrCols[10]);
	}
	
	private CGuildAppVO MakeGuildAppVO( string[] sArrCols ) {
		return new CGuildAppVO( long.Parse(sArrCols[0]), int.Parse(sArrCols[1]), int.Parse(sArrCols[2]), sArrCols[3], sArrCols[4], sArrCols[5]);
	}
	
	private CGuildBdVO MakeGuildBdVO( string[] sArrCols ) {
		// Column 0 is never read; the arguments start at column 1. Columns 15 to 17 form a
		// Vector3, so the row needs at least 18 entries.
		return new CGuildBdVO(int.Parse(sArrCols[1]), int.Parse(sArrCols[2]), int.Parse(sArrCols[3]), int.Parse(sArrCols[4]), int.Parse(sArrCols[5]), int.Parse(sArrCols[6]), int.Parse(sArrCols[7]), sArrCols[8], sArrCols[9], int.Parse(sArrCols[10]), sArrCols[11], sArrCols[12],int.Parse(sArrCols[13]),int.Parse(sArrCols[14]),new Vector3(float.Parse(sArrCols[15], CultureInfo.InvariantCulture), float.Parse(sArrCols[16], CultureInfo.InvariantCulture), float.Parse(sArrCols[17], CultureInfo.InvariantCulture)));
	}

	private CAreaRewardsVO MakeAreaRewardsVO( string[] sArrCols ) {
		return new CAreaRewardsVO( int.Parse(sArrCols[0]), sArrCols[1]);
	}

	private CTipVO MakeTipVO( string[] sArrCols ) {
		return new CTipVO( int.Parse(sArrCols[0]), sArrCols[1], int.Parse(sArrCols[2]), int.Parse(sArrCols[3]));
	}
	
	private CAchieveMstVO MakeAchieveMstVO( string[] sArrCols ) {
		return new CAchieveMstVO( int.Parse(sArrCols[0]), int.Parse(sArrCols[1]), int.Parse(sArrCols[2]), sArrCols[3], sArrCols[4], int.Parse(sArrCols[5]), int.Parse(sArrCols[6]), sArrCols[7], int.Parse(sArrCols[8]), int.Parse(sArrCols[9]),int.Parse(sArrCols[10]));
	}
	
	private CEvtDgnVO MakeEvtDgnVO( string[] sArrCols ) {
		return new CEvtDgnVO( int.Parse(sArrCols[0]), sArrCols[1], sArrCols[2], sArrCols[3], int.Parse(sArrCols[4]), int.Parse(sArrCols[5]), sArrCols[6], int.Parse(sArrCols[7]));
	}
	private CEvtDgnRankVO MakeEvtDgnRankVO( string[] sArrCols ) {
		// Column 1 is the only value in this file parsed as a double rather than a float.
		return new CEvtDgnRankVO( long.Parse(sArrCols[0]), double.Parse(sArrCols[1], CultureInfo.InvariantCulture), sArrCols[2], sArrCols[3], int.Parse(sArrCols[4]));
	}
	
	private CGuildBtlAccountVO MakeGuildBtlAcntVO( string[] sArrCols ) {
		// Column 1 is skipped; column 2 is parsed as a long.
		return new CGuildBtlAccountVO( int.Parse(sArrCols[0]), long.Parse(sArrCols[2]), sArrCols[3], sArrCols[4], int.Parse(sArrCols[5]));
	}
	
	private CGuildBdThemeVO MakeGuildBdThemeVO( string[] sArrCols ) {
		return new CGuildBdThemeVO(long.Parse(sArrCols[0]), int.Parse(sArrCols[1]), int.Parse(sArrCols[2]), long.Parse(sArrCols[3]), sArrCols[4]);
	}
	#region CHeroVO -----------------------------------------
	public CHeroVO MakeHeroVO( string[] sArrCols ) {
		// The first 13 columns are the hero's own fields, and everything from column 13 onward is
		// the character row. For example, 39 columns give a 26-entry character array starting at
		// column 13.
		string[] sArr = new string[sArrCols.Length-13];
		Array.Copy(sArrCols, 13, sArr, 0, sArrCols.Length-13);
		return new CHeroVO( int.Parse(sArrCols[0])
							, sArrCols[1]
							, int.Parse(sArrCols[2])
							, int.Parse(sArrCols[3])
							, int.Parse(sArrCols[4])
							, int.Parse(sArrCols[5])
							, int.Parse(sArrCols[6])
							, int.Parse(sArrCols[7])
							, int.Parse(sArrCols[8])
							, int.Parse(sArrCols[9])
							, int.Parse(sArrCols[10])
							, int.Parse(sArrCols[11])
							, int.Parse(sArrCols[12])
							, MakeCharacterVO(sArr)
							);
	}

	private void UpdateHeroVO( CHeroVO heroVO, string[] sArrCols ) {
		// Refreshes only the 13 hero fields of an existing object. Columns past 12 are ignored,
		// and the attached character object is not touched by this call.
		heroVO.Update(int.Parse(sArrCols[0])
						, sArrCols[1]
						, int.Parse(sArrCols[2])
						, int.Parse(sArrCols[3])
						, int.Parse(sArrCols[4])
						, int.Parse(sArrCols[5])
						, int.Parse(sArrCols[6])
						, int.Parse(sArrCols[7])
						, int.Parse(sArrCols[8])
						, int.Parse(sArrCols[9])
						, int.Parse(sArrCols[10])
						, int.Parse(sArrCols[11])
						, int.Parse(sArrCols[12])
						);
	}
	#endregion -----------------------------------------------	
	#region 캐릭터 팀 작업 ------------------------------
	/// <summary>
	/// Empties every slot of the jagged team array but keeps the inner arrays, so later slot
	/// assignments still find arrays of the same sizes.
	/// </summary>
	private void ClearTeam() {
		for (int i = 0; i < m_teamList.Length; i++) {
			for (int j = 0; j < m_teamList[i].Length; j++) {
				m_teamList[i][j] = null;
			}
		}
	}
	#endregion 캐릭터 팀 작업 ------------------------------

	/// <summary>
	/// Linear scan that returns the first area with a matching code, or null if none matches.
	/// </summary>
	public CAreaVO GetArea( int nAreaCd ) {
		for (int i = 0; i < m_areaList.Count; i++) {
			if( m_areaList[i].AreaCode == nAreaCd ) {
				return m_areaList[i];
			}
		}
		return null;
	}

	
	/// <summary>
	/// Returns the list position rather than the object, which lets the dungeon-navigation methods
	/// step to a neighbouring area; returns -1 on a miss.
	/// </summary>
	private int GetAreaIndex( int nAreaCd ) {
		for (int i = 0; i < m_areaList.Count; i++) {
			if( m_areaList[i].AreaCode == nAreaCd ) {
				return i;
			}
		}
		return -1;
	}

	private CDungeonVO GetDungeon( int nAreaCd, int nDgnCd ) {
		// There is no null check, so an unknown area code throws when GetDungeon is called on the
		// null result.
		CAreaVO areaVO = GetArea(nAreaCd);
		return areaVO.GetDungeon(nDgnCd);
	}

	public CDungeonVO GetCurrentDungeon() {
		// Uses the proxy's current area and dungeon codes, so it is only valid after those have
		// been set to an existing pair.
		return GetDungeon(m_nAreaCd, m_nDgnCd);
	}
	
	private CStageVO GetStage( int nAreaCd, int nDgnCd, int nStgCd ) {
		// Depends on GetDungeon finding the dungeon; a null dungeon throws here rather than
		// returning null.
		CDungeonVO dgn = GetDungeon(nAreaCd, nDgnCd);
		return dgn.GetStage(nStgCd);
	}
	
	public CMonsterVO GetMonster( int nMonCd ) {
		for (int i = 0; i < m_monList.Count; i++) {
			if( m_monList[i].MonsterCode == nMonCd ) {
				return m_monList[i];
			}
		}
		return null;
	}	

	/// <summary>
	/// Same first-match search as the public overload, but over a list supplied by the caller
	/// instead of m_monList.
	/// </summary>
	private CMonsterVO GetMonster( List<CMonsterVO> monList, int nMonCd ) {
		for (int i = 0; i < monList.Count; i++) {
			if( monList[i].MonsterCode == nMonCd ) {
				return monList[i];
			}
		}
		return null;
	}	

	public CCharacterVO GetCharacter( int nCharNo ) {
		// Looks up characters through the monster list, not the hero list, and returns the
		// matching monster's CharacterVO.
		for ( int i = 0; i < m_monList.Count; i++ ) {
			if( m_monList[i].CharacterNo == nCharNo ) {
				return m_monList[i].CharacterVO;
			}
		}
		return null;
	}

	public CDungeonVO GetSelectedDungeon() {
		// Only the exact string "Y" selects the current dungeon. Any other value, including null
		// or "y", falls through to the first tutorial dungeon.
		if( m_acntVO.Tutorial == "Y" ) {
			return GetDungeon(m_nAreaCd, m_nDgnCd);
		}

		return m_areaTutorailVO.DungeonList[0];
	}

	public void AddHero( CHeroVO hero ) {
		// Null is rejected up front so that later scans of m_heroList can read its members without
		// null checks.
		if(hero == null) {
			throw new ArgumentNullException();
		}
		// A hero that List.Contains already finds is ignored, so adding twice leaves one entry.
		if(m_heroList.Contains(hero)) {
			return;
		}
		m_heroList.Add(hero);
	}

	public CHeroVO GetHeroByHeroNo( int nHeroNo ) {
		for (int i = 0; i < m_heroList.Count; i++) {
			if( m_heroList[i].HeroNo == nHeroNo ) {
				return m_heroList[i];
			}
		}
		return null;
	}
	
	public CHeroVO GetHeroByCharcNo( int nCharcNo ) {
		for (int i = 0; i < m_heroList.Count; i++) {
			// Reads Character on each hero, so a hero whose Character is null would throw before
			// the scan reaches a later match.
			if( m_heroList[i].Character.CharacterNo == nCharcNo ) {
				return m_heroList[i];
			}
		}
		return null;
	}

	public int GetHeroIndex( int nHeroNo ) {
		for (int i = 0; i < m_heroList.Count; i++) {
			if( m_heroList[i].HeroNo == nHeroNo ) {
				return i;
			}
		}
		return -1;
	}

	public void DeleteHero( int nHeroNo ) {
		// Removes only the first hero with this number; the loop stops after one RemoveAt.
		for (int i = 0; i < m_heroList.Count; i++) {
			if( m_heroList[i].HeroNo == nHeroNo ) {
				m_heroList.RemoveAt(i);
				break;
			}
		}
		// Every team and deck slot holding a hero with this number is cleared, so no slot keeps a
		// reference to the removed hero. Calling with 0 therefore clears every slot whose hero has
		// HeroNo 0.
		for ( int i = 0; i < m_teamList.Length; i++ ) {
			for ( int j = 0; j < m_teamList[i].Length; j++ ) {
				if( m_teamList[i][j] != null && m_teamList[i][j].HeroNo == nHeroNo ) {	// 동료캐릭의 경우 nHeroNo 0이 들어간다
					m_teamList[i][j] = null;
				}
			}
		}
		for ( int i = 0; i < m_deckList.Length; i++ ) {
			for ( int j = 0; j < m_deckList[i].Length; j++ ) {
				if( m_deckList[i][j] != null && m_deckList[i][j].HeroNo == nHeroNo ) {	// 동료캐릭의 경우 nHeroNo 0이 들어간다
					m_deckList[i][j] = null;
				}
			}
		}
	}
	/// <summary>
	/// Indexes the active team directly. An nIdx outside that team's array throws, and an empty
	/// slot returns null.
	/// </summary>
	public CHeroVO GetHeroByUseIndex( int nIdx ) {
		if( m_teamList[m_acntVO.ActiveTeam][nIdx] == null ) {
			return null;
		}
		return m_teamList[m_acntVO.ActiveTeam][nIdx];
	}

	public AssetBundle GetAssetBundle( string sNm ) {
		// Matches by substring, so a name such as "hero" also matches an entry for "hero_big".
		// Whichever entry comes first in m_verList wins.
		for ( int i = 0; i < m_verList.Count; i++ ) {
			if( m_verList[i].IndexOf(sNm) > -1 ) {
				string[] sArrCols = m_verList[i].Split('\u0002');					// SplitFile.nm + '\u0002' + dPath + '\u0002' + file.version;
				int nVer = 1;
				// The initial 1 is always overwritten; a non-numeric version column throws here.
				nVer = int.Parse(sArrCols[2]);
				string sUrl = CDefine.AST_BDL_URL + sArrCols[0] + nVer;
				AssetBundleRef obj;
				if ( m_dictAssetBundleRefs.TryGetValue(sUrl, out obj) ) {
					return obj.assetBundle;
				}
				// The search stops at the first matching entry even when its bundle is not loaded;
				// later entries are not tried.
				return null;
			}
		}
		return null;
	}
	
	public AssetBundle GetAssetBundle(string url, int version) {
		// Builds the same dictionary key as the name lookup, the URL with the version digits
		// appended. For example, url "a/" with version 2 gives "a/2".
		string sUrl = url + version.ToString();
		AssetBundleRef obj;
		if (m_dictAssetBundleRefs.TryGetValue(sUrl, out obj)) {
			return obj.assetBundle;
		}
		return null;
	}

	public void Unload( string url, int version, bool allObjects ) {
		string sUrl = url + version.ToString();
		AssetBundleRef obj;
		if ( m_dictAssetBundleRefs.TryGetValue(sUrl, out obj) ) {
			// Releases the bundle through Unity and also drops the dictionary entry, so later
			// lookups for this URL and version return null. An unknown key does nothing.
			obj.assetBundle.Unload(allObjects);
			obj.assetBundle = null;
			m_dictAssetBundleRefs.Remove(sUrl);
		}
	}

	public void ResetHeroes() {
		// Assumes slots 0 to 2 of the active team are all filled; an empty slot throws before any
		// of the counters below are reset.
		m_teamList[m_acntVO.ActiveTeam][0].Reset();
		m_teamList[m_acntVO.ActiveTeam][1].Reset();
		m_teamList[m_acntVO.ActiveTeam][2].Reset();
		
		// 쿨타임 시작
		coolTimes[0] = COOL_TIME_CHG_CHAR;
		// Every character slot starts with the full change cooldown, and the health cooldowns are
		// set the same way.
		coolTimes[1] = COOL_TIME_CHG_CHAR;
		coolTimes[2] = COOL_TIME_CHG_CHAR;
		
		healthCoolTimes[0] = COOL_TIME_CHG_CHAR;
		healthCoolTimes[1] = COOL_TIME_CHG_CHAR;
		healthCoolTimes[2] = COOL_TIME_CHG_CHAR;

		// Restores the default order of first, second and third hero for slots 0, 1 and 2.
		m_nCurHeroIdx = 0;
		m_n2ndHeroIdx = 1;
		m_n3rdHeroIdx = 2;
		m_nMonCnt = 0;
		m_nStgIdx = 0;
		m_fPlayTime = 0.0F;
		m_fAccPlayTime = 0.0F;
		m_bStart = false;
		m_bWin = false;
		// Both sets of currency and key counters, the Temp values and the initial gold are zeroed,
		// so a new run starts with no carried-over totals.
		m_nGold = 0;
		m_nJewel = 0;
		m_nGdKey = 0;
		m_nSvKey = 0;
		m_nBrKey = 0;
		m_nGold2 = 0;
		m_nJewel2 = 0;
		m_nGdKey2 = 0;
		m_nSvKey2 = 0;
		m_nBrKey2 = 0;
		m_sUseMers = string.Empty;
		m_sMerHeroes = string.Empty;
		m_nTmAtk = 0;
		TempGold = 0;
		TempJewel = 0;
		TempGdKey = 0;
		TempSvKey = 0;
		TempBrKey = 0;
		m_nInitGold = 0;
		// Clears the drop list in place rather than replacing it, so existing references to the
		// list see it empty.
		m_dropItemList.Clear();
	}

	#region 게임 시작 종료 후 ResultView (초기화 작업) --------------------------------------------
	public void ContinuePlay() {
		// Looks up the current dungeon first, so an unknown area code throws even when the
		// tutorial dungeon would be used.
		CDungeonVO dgn = GetDungeon(m_nAreaCd, m_nDgnCd);
		// Only the exact value "N" switches to the tutorial dungeon. This differs from
		// GetSelectedDungeon, where anything other than "Y" does, so a value like "" is handled
		// differently by the two.
		if( Instance.Tutorial == "N" ) {
			dgn = m_areaTutorailVO.DungeonList[0];
		}
		m_nTmAtk = dgn.TimeAttack;

		// Adds the finished segment's time to the running total before clearing it. For example,
		// 30 seconds accumulated plus 12.5 played gives 42.5, and the play time returns to 0.
		m_fAccPlayTime += this.m_fPlayTime;
		m_fPlayTime = 0.0F;
		m_bStart = true;
	}

	public void Replay() {
		// Clears the timer and resets the current dungeon before its stage list is reloaded. The
		// time-attack value is read from the dungeon after the reset.
		m_fSec = 0.0F;
		CDungeonVO dgn = GetDungeon(m_nAreaCd, m_nDgnCd);
		dgn.Reset();
		m_nTmAtk = dgn.TimeAttack;

		// Event dungeons reload their stages from the area's event dungeon data; normal dungeons
		// reload from the area and dungeon codes.
		if( m_bEvtDgn ) {
			CAreaVO area = GetArea(m_nAreaCd);
			GetDungeonStageListByEvent(area.EventDungeonVO);
		} else {
			GetDungeonStageList(m_nAreaCd, m_nDgnCd, false);
		}
	}

	// 이전 던젼
	public void PlayPrevDungeon() {
		//	유저가 플레이 중인 던젼이 첫번째 지역의 첫번째 던젼일때 다시 해당 던젼 실행
		if(m_areaList[0].AreaCode == m_nAreaCd && m_areaList[0].DungeonList[0].DungeonCode == m_nDgnCd) {
			// There is no earlier dungeon, so the first dungeon of the first area is replayed
			// instead of stepping back.
			Replay();
			return;
		}

		CAreaVO areaVO = GetArea(m_nAreaCd);
		CDungeonVO dgnVO = GetDungeon(m_nAreaCd, m_nDgnCd);
		//	만약 현재 플레이하고 있는 던젼이 해당 지역의 첫번째 던젼이라면
		if( dgnVO.DungeonCode == areaVO.DungeonList[0].DungeonCode ) {
			
			// Stepping back from the first dungeon of an area moves to the last dungeon of the
			// previous area. For example, from area index 2 the method moves to area index 1 and
			// takes its last dungeon.
			int nCurAreaIdx = GetAreaIndex(m_nAreaCd);
			areaVO = m_areaList[nCurAreaIdx - 1];
			dgnVO = areaVO.DungeonList[areaVO.DungeonList.Count-1];
		} else {
			//	이전 던젼으로 -1 이동한다
			int nCurDgnIdx = areaVO.GetDungeonIndex(m_nDgnCd);
			// Within an area, this moves back one position in DungeonList.
			dgnVO = areaVO.DungeonList[nCurDgnIdx-1];
		}

		// Starts the chosen dungeon through the normal path even if the current one was an event
		// dungeon.
		GetDungeonStageList(areaVO.AreaCode, dgnVO.DungeonCode, false);
	}
	
	// 다음 던젼
	public bool IsEndDungeon() {
		// True only when both the area and the dungeon are the last ones in the list order. An
		// empty area list or an empty last dungeon list throws.
		if(m_areaList[m_areaList.Count-1].AreaCode == m_nAreaCd 
			&& m_areaList[m_areaList.Count-1].DungeonList[m_areaList[m_areaList.Count-1].DungeonList.Count-1].DungeonCode == m_nDgnCd) {
			return true;
		}
		return false;
	}

	public void PlayNextDungeon() {
		//	유저가 플레이 중인 던젼이 마지막 지역의 마지막 던젼일때 다시 해당 던젼 실행
		if(m_areaList[m_areaList.Count-1].AreaCode == m_nAreaCd 
				&& m_areaList[m_areaList.Count-1].DungeonList[m_areaList[m_areaList.Count-1].DungeonList.Count-1].DungeonCode == m_nDgnCd) {
			// At the end of the last area there is nothing to move to, so the current dungeon is
			// replayed.
			Replay();
			return;
		}

		CAreaVO areaVO = GetArea(m_nAreaCd);
		CDungeonVO dgnVO = GetDungeon(m_nAreaCd, m_nDgnCd);
		//	만약 현재 플레이하고 있는 던젼이 해당 지역의 마지막 던젼이라면
		if( dgnVO.DungeonCode == areaVO.DungeonList[areaVO.DungeonList.Count-1].DungeonCode ) {
			// Stepping past an area's last dungeon moves to the first dungeon of the next area.
			// The first check guarantees this is not the last area.
			int nCurAreaIdx = GetAreaIndex(m_nAreaCd);
			areaVO = m_areaList[nCurAreaIdx + 1];
			dgnVO = areaVO.DungeonList[0];
		} else {
			//	다음 던젼으로 +1 이동한다
			int nCurDgnIdx = areaVO.GetDungeonIndex(m_nDgnCd);
			// Within an area, this moves forward one position in DungeonList.
			dgnVO = areaVO.DungeonList[nCurDgnIdx + 1];
		}

		// Starts the selected dungeon by loading its stage list with the normal, non-event path.
		GetDungeonStageList(areaVO.AreaCode, dgnVO.DungeonCode, false);
	}
	#endregion
}
