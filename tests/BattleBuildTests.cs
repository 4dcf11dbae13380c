using System.Text.RegularExpressions;
using Xunit;

namespace MELTAZO.Tests
{
	/// <summary>Building, training and towers in battle, and the rules they rest on, played in Honolulu.</summary>
	public class BattleBuildTests
	{
		const string Fresh = Play.ToTitle + Play.NewCampaign + Play.ToBattle, Live = "wait 4500\n";
		// Castle (stage at 0) and its buttons; the tower (stage at -2592) and its buttons; a queue's second helmet.
		const string Castle = "tap 96 400\nwait 300\n", Infantry = "tap 243 52\n", Archer = "tap 188 129\n", Upgrade = "tap 134 52\n";
		const string Tower = "tap 480 250\nwait 300\n", TowerInfantry = "tap 637 207\n", TowerArcher = "tap 693 129\n", TowerUpgrade = "tap 585 129\n";
		const string Helmet2 = "tap 155 498\n";
		// A tap on the empty stage shows the minimap again; its middle shows the tower, its left end the castle.
		const string ToTower = "tap 700 250\nwait 500\ntap 480 496\nwait 3000\n", ToCastle = "tap 800 250\nwait 500\ntap 265 496\nwait 3000\n";

		static int Money(string screen) { return int.Parse(Play.Labels(screen, "MoneyTime")[0]); }

		/// <summary>
		/// Money paid (refunds negative) between two screens. The income of each second between them is set apart: a second
		/// brings 4^towers popularity and 2 * (towers + 1) money.
		/// </summary>
		static int Paid(string before, string after, int towers = 0)
		{
			string[] a = Play.Labels(before, "MoneyTime"), b = Play.Labels(after, "MoneyTime");
			int seconds = (int.Parse(b[1]) - int.Parse(a[1])) / (int)Math.Pow(4, towers);
			return int.Parse(a[0]) + seconds * 2 * (towers + 1) - int.Parse(b[0]);
		}

		/// <summary>The player's (Butterfly) units on the stage.</summary>
		static UnitAI[] Ours() { return Play.Units(Game.OperaType.Butterfly); }

		/// <summary>
		/// Continues a saved Honolulu battle (hints off) and plays the script from the Continue tap. The enemy is saved at
		/// its unit cap with no money, so it sends no one. Buildings are "life,level" (castle) and "life,level,opera" (tower).
		/// </summary>
		static string Resume(string script, string castle = "1000,0", string tower = "0,0,5", int money = 300, int pop = 0, int units = 0, int ground = 0, string walkers = "", string queues = "")
		{
			string docs = Play.NewDocuments(), p = "\n" + string.Join(",", Enumerable.Repeat("0", 22)) + "\n" + string.Join(",", Enumerable.Repeat("1", 22)) + "\n0,0,0,0,0,0\n";
			File.WriteAllText(Path.Combine(docs, "profiles.dat"), "0\n0.5,0.5,False,False,False\n1,0,0,True,7\nP" + p + "2,1,5,False,23\nP" + p + "3,1,5,False,23\nP" + p);
			File.WriteAllText(Path.Combine(docs, "ng_profile0.dat"), ground + ":" + walkers + ":0,298," + castle + ",0,0/6144,298,1000,0,2,0/3072,298," + tower
				+ ",0///:" + queues + ":0," + money + ",0," + pop + "," + units + "/0,0,0,0,9/:-3.75/-3.75/:");
			return Play.Run(Play.ToTitle + "tap 760 130\n" + script, docs);
		}

		[Fact]
		public void Scroll_DragMovesTheStageAndTheMinimapCentresTheTappedSpot()
		{
			string[] s = Play.Screens(Play.Run(Fresh + "drag 300 800 300 200 300\nwait 2000\nscreen\ntap 480 496\nwait 3000\nscreen\ntap 690 496\nwait 3000\nscreen\n"
				+ "tap 321 496\nwait 3000\nscreen\ntap 639 496\nwait 3000\nscreen\n"));
			Assert.True(int.Parse(Regex.Match(s[0], @"Ground \((-?\d+),").Groups[1].Value) < -300);
			Assert.Contains("Ground (-2592,0", s[1]);   // the stage's middle (3072) at the screen's middle (480)
			Assert.Contains("Ground (-5184,0", s[2]);   // near the end: held at the stage's edge
			// A tap on either castle's icon brings that castle on screen.
			Assert.Contains("Building (0,298 192x192) /Application/Assets/images/armies/army_butterfly/constructions/butterfly_castle_1.png", s[3]);
			Assert.Contains("Building (768,298 192x192) /Application/Assets/images/armies/army_aida/constructions/aida_castle_1.png", s[4]);
		}

		[Fact]
		public void Inspect_SelectionPanelShowsUnitCastleTowerAndEnemyCastle()
		{
			string[] s = Play.Screens(Resume(Live + "tap 380 454\nscreen\n" + Castle + "screen\n" + ToTower + Tower + "screen\ntap 800 250\nwait 500\ntap 690 496\nwait 3000\ntap 864 400\nscreen\n",
				castle: "1500,1", tower: "350,1,0", walkers: "300,406,0,0,0,77/"));
			Assert.Equal(new[] { "77", "8 - 12" }, Play.Labels(s[0], "InGameSelection"));   // unit: life, attack
			Assert.Equal(new[] { "1", "1500" }, Play.Labels(s[1], "InGameSelection"));      // castle: level, life
			Assert.Equal(new[] { "1", "350" }, Play.Labels(s[2], "InGameSelection"));       // own tower
			Assert.Equal(new[] { "0", "1000" }, Play.Labels(s[3], "InGameSelection"));      // enemy castle
			// Its images load from /Application (relative paths threw at the battle's start).
			Assert.Contains("InGameSelection (645,441 300x90) /Application/Assets/images/menu/hud/background_stats.png /Application/Assets/images/menu/hud/nivel.png /Application/Assets/images/menu/hud/corazon.png\n", s[3]);
			Assert.Contains("/Application/Assets/images/menu/hud/corazon.png /Application/Assets/images/menu/hud/ataque.png\n", s[0]);
			Assert.DoesNotContain("Minimap", s[3]);
		}

		[Fact]
		public void Train_CastlePaysTheCostAndTheUnitWalksOutWhenBuilt()
		{
			string[] s = Play.Screens(Play.Run(Fresh + Castle + "screen\n" + Infantry + "screen\nwait 1700\nscreen\nwait 400\nscreen\nwait 1000\n"));
			Assert.Equal(40, Paid(s[0], s[1]));
			Assert.Equal("1/9", Play.Labels(s[1], "MoneyTime")[2]);
			Assert.DoesNotContain("butterfly_infantry", s[2]);   // 2 s to build
			Assert.Contains("butterfly_infantry", s[3]);
			UnitAI unit = Assert.Single(Ours());
			Assert.True(unit.X > 150);   // out of the castle, walking right
			Assert.Equal(40, SaveSceneData.alliedResource.Points);
		}

		[Fact]
		public void Train_AUnitBuiltWhileTheRopeHaulsADeadOneOffStaysOnTheStage()
		{
			// A dead unit rejoins the pool only when its rope ends, so the new unit is not the one the rope drags away.
			string full = "500,406,0,0,0,100/600,406,2,0,0,1/" + string.Concat(Enumerable.Repeat("1500,406,0,0,0,100/5500,406,2,0,0,100/", 8));
			Resume(Live + "wait 4500\n", units: 9, walkers: full, queues: "0/0,0/");
			Assert.Equal(10, Ours().Count());
			Assert.All(Ours(), u => Assert.True(u.Visible && u.Parent != null));
		}

		[Fact]
		public void Train_RefusedWithTooLittleMoneyAndAtTheUnitCap()
		{
			string[] s = Play.Screens(Resume(Live + Castle + Archer + Infantry + "wait 20000\nscreen\n" + Infantry + "screen\nwait 3000\n", money: 45, units: 8));
			Assert.True(Money(s[0]) >= 40);   // enough for an infantry, but it would be the tenth unit
			Assert.Equal(0, Paid(s[0], s[1]));
			Assert.Equal("9/9", Play.Labels(s[1], "MoneyTime")[2]);
			Assert.Equal(new[] { Game.OperaUnitType.Infantry }, Ours().Select(u => u.UnitType));   // no archer: 50 > 45
		}

		[Fact]
		public void Cancel_TappingAQueuedItemRemovesItAndRefundsItsCost()
		{
			string[] s = Play.Screens(Play.Run(Fresh + Castle + Infantry + Infantry + "screen\n" + Helmet2 + "screen\nwait 5000\n"));
			Assert.Equal(-40, Paid(s[0], s[1]));
			Assert.Equal("1/9", Play.Labels(s[1], "MoneyTime")[2]);
			Assert.Single(Ours());
		}

		[Fact]
		public void Cancel_AnUpgradeRefundsItFreesNoUnitSlotAndCanBeQueuedAgain()
		{
			// Cancelling an upgrade frees no unit slot, as it took none (0/9 stays 0/9, not -1/9).
			string[] s = Play.Screens(Resume(Live + Castle + Upgrade + "screen\ntap 77 498\nscreen\n" + Upgrade + "wait 8500\n", pop: 100));
			Assert.Equal(-150, Paid(s[0], s[1]));
			Assert.Equal("0/9", Play.Labels(s[1], "MoneyTime")[2]);
			Assert.Equal(1, SaveSceneData.Buildings[0].Level);
		}

		[Fact]
		public void Upgrade_CastleTwiceAndTheTowerAsPopularityAndCastleLevelAllow()
		{
			// One tower: popularity +4 a second from 50, so level 1 (60) comes 3 s in and level 2 (600) about 140 s in.
			string[] s = Play.Screens(Resume(Live + Castle + "screen\n" + Upgrade + "screen\nwait 3500\n" + Upgrade + "wait 8500\n" + ToTower + Tower + TowerUpgrade
				+ "wait 118000\nscreen\n" + TowerUpgrade + "screen\n" + ToCastle + Castle + Upgrade + "wait 12500\n" + ToTower + Tower + TowerUpgrade + "wait 9500\n",
				tower: "0,0,0", money: 1000, pop: 50));
			Assert.Equal(0, Paid(s[0], s[1], 1));   // castle level 1 refused before popularity level 1
			Assert.Equal(0, Paid(s[2], s[3], 1));   // tower level 2 refused before castle level 2
			Assert.Equal(2, SaveSceneData.Buildings[0].Level);
			Assert.Equal(2, SaveSceneData.Buildings[2].Level);
		}

		[Fact]
		public void Repair_RestoresADamagedCastleOnce()
		{
			string[] s = Play.Screens(Resume(Live + Castle + "screen\n" + Upgrade + Upgrade + "screen\nwait 5200\nscreen\n", castle: "400,0"));
			Assert.Equal(new[] { "0", "400" }, Play.Labels(s[0], "InGameSelection"));
			Assert.Equal(60, Paid(s[0], s[1]));   // the second tap queues no second repair
			Assert.Equal(new[] { "0", "1000" }, Play.Labels(s[2], "InGameSelection"));
		}

		[Fact]
		public void Repair_RestoresADamagedLevel1Tower()
		{
			// Repair's button has its own state, not the Archer's, which is locked on a level-1 tower.
			string[] s = Play.Screens(Resume(Live + Tower + TowerUpgrade + "wait 5200\nscreen\n", tower: "200,1,0", ground: -2592));
			Assert.Equal(new[] { "1", "400" }, Play.Labels(s[0], "InGameSelection"));
		}

		[Fact]
		public void TowerQueue_TrainsAtTheTowerAndATapCancelsTheTappedUnit()
		{
			// The tower queue's taps take the slot pitch from the queue, not from its half-width background.
			string[] s = Play.Screens(Resume(Live + Tower + TowerArcher + TowerInfantry + "tap 400 498\nscreen\n" + Helmet2 + "screen\nwait 5000\n",
				castle: "2000,2", tower: "600,2,0", pop: 700, ground: -2592));
			Assert.Equal("2/9", Play.Labels(s[0], "MoneyTime")[2]);
			Assert.Equal(-40, Paid(s[0], s[1], 1));
			UnitAI unit = Assert.Single(Ours());
			Assert.Equal(Game.OperaUnitType.Archer, unit.UnitType);
			Assert.True(unit.X > 3000);   // came out of the tower
		}

		[Fact]
		public void PopularityLevelUp_OffersNoUpgradeOnALevel2Castle()
		{
			// On a level-2 castle the level-up offers nothing (not UpgradeTower1, whose completion would read towers[-1]). The castle is tapped
			// while the resumed battle fades in; popularity levels 1 and 2 come when it starts.
			string[] s = Play.Screens(Resume("wait 3500\n" + Castle + "wait 2000\nscreen\n" + Upgrade + "screen\nwait 8000\n", castle: "2000,2", pop: 700));
			Assert.Equal(0, Paid(s[0], s[1]));
			Assert.Equal(2, SaveSceneData.Buildings[0].Level);
			Assert.DoesNotContain(Game.OperaUnitType.UpgradeTower1, SaveSceneData.queues[3].QueueList);
		}

		[Fact]
		public void Capture_LeavesTheTowerQueueEmptyAndWorkingForItsNewOwner()
		{
			// Clearing the queue on capture resets its count too, so what the new owner queues starts.
			string[] s = Play.Screens(Resume(Live + "wait 1000\n" + Tower + "screen\n" + TowerUpgrade + "wait 6500\n", castle: "1500,1", tower: "0,0,2", pop: 100, ground: -2592,
				walkers: "3000,406,0,0,0,100/", queues: "0,0/"));   // an enemy tower with an infantry queued, our unit at its foot
			Assert.Equal((Game.OperaType.Butterfly, 1), (SaveSceneData.Buildings[2].Opera, SaveSceneData.Buildings[2].Level));
			Assert.Matches("ConstructionQueue .*queue_hud_butterfly.png\n", s[0]);   // and its timer hidden
		}

		[Fact]
		public void Capture_AUnitWalkingOntoTheNeutralTowerTakesIt()
		{
			string[] s = Play.Screens(Resume(Live + "wait 3000\nscreen\n", ground: -2592, walkers: "2950,406,0,0,0,100/"));
			Assert.Contains("/butterfly_tower.png", s[0]);
			Building tower = SaveSceneData.Buildings[2];
			Assert.Equal((Game.BuildingType.Tower, Game.OperaType.Butterfly, 0), (tower.BuildingType, tower.Opera, tower.Alternative));
			Assert.Equal(1, SaveSceneData.alliedResource.ConqueredTowers);   // more money and popularity each second
		}
	}
}
