/*
 * Plays rounds to the game-over screen and exercises its menus: rewarded and interstitial ads,
 * settings, info and back, the shake of unavailable buttons, outside links, the no-ads purchase,
 * the leaderboard, the back key, pause and the scene buttons. Most tests call StartRound and then
 * Lose so that the game-over menu is up, then click buttons by method name and wait in simulated
 * seconds. The ad timings rest on GlobalManager.lastAdTime, which GameTest clears before each
 * test.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest {
	[Fact]
	public void ARewardedAdGivesCoinsThenTheAdButtonWaitsOutItsCooldown() {
		StartRound(("coins", 5));
		Lose();
		Assert.True(Level.buttonAd.activeSelf);
		Run("click ShowRewardedAd", "wait 2.1");
		// Starting from 5, the ad adds 20 coins to reach 25.
		Assert.Equal(25, PlayerPrefs.GetInt("coins"));
		Assert.Equal("25", Level.coinText.text);
		Run("click LaunchRestart", "wait 0.5", "click StartGame", "wait 1");
		Lose();
		Assert.True(Level.buttonAdUnavailable.activeSelf && !Level.buttonAd.activeSelf);
		// The ad just watched starts the cooldown, so a little under three minutes remain and the
		// label reads 02:5 and a digit.
		Assert.Matches("^02:5[0-9]$", Level.buttonAdUnavailable.GetComponentInChildren<Text>().text);
		// After 180 more seconds the cooldown has run out, and the real button is back while the
		// game-over screen stays open.
		Run("wait 180");
		Assert.True(Level.buttonAd.activeSelf && !Level.buttonAdUnavailable.activeSelf);
		// Moving lastAdTime 181 s into the past checks that a cooldown already over shows no
		// negative time.
		GlobalManager.lastAdTime = System.DateTime.Now.AddSeconds(-181);
		Run("click LaunchRestart", "wait 0.5", "click StartGame", "wait 1");
		Lose();
		Assert.True(Level.buttonAd.activeSelf);
		Assert.DoesNotContain("-", Level.buttonAdUnavailable.GetComponentInChildren<Text>().text);
	}

	[Fact]
	public void ARestartReloadsTheRoundWithAnInterstitialAfterGames1And5And9UnlessAdsAreBought() {
		// Each gamesCount is tried in turn on the current Level, and an interstitial counts as
		// shown when the number of printed "interstitial" lines rises.
		int[] shown = new[] { 0, 1, 2, 4, 5, 9 }.Where(plays => {
			PlayerPrefs.SetInt("gamesCount", plays);
			int before = Count(Printed, "interstitial");
			Level.LaunchRestart();
			return Count(Printed, "interstitial") > before;
		}).ToArray();
		Assert.Equal(new[] { 1, 5, 9 }, shown);
		// Each LaunchRestart adds one to gamesCount, so the last one, called with 9, leaves 10.
		Assert.Equal(10, PlayerPrefs.GetInt("gamesCount"));
		ObscuredPrefs.SetBool("no_ads", true);
		StartRound(("gamesCount", 5));
		Lose();
		LevelManager old = Level;
		Run("click LaunchRestart", "wait 0.3");
		// With no_ads set, the restart at gamesCount 5 shows none; the three counted are those for
		// 1, 5 and 9 above.
		Assert.Equal(3, Count(Printed, "interstitial shown"));
		// The restart reloads the round, so a different LevelManager is found.
		Assert.NotEqual(old, Level);
	}

	[Fact]
	public void SettingsInfoAndBackSwapTheMenusAndMuteTogglesTheSound() {
		StartRound();
		Lose();
		Animation mute = Level.settingsMenu.GetComponent<MenuAnimated>().userObject.GetComponent<Animation>();
		Run("click OnSettings", "wait 0.1");
		float noAds = Level.settingsMenu.GetComponent<MenuAnimated>().buttons[Level.buttonNoAds].x;
		// 0.1 s into the slide-in, the no-ads button is still more than 100 units left of its slot
		// in the menu's buttons map, and 0.5 s later it is on that slot.
		Assert.True(Level.buttonNoAds.transform.position.x < noAds - 100);
		Run("wait 0.5");
		Assert.Equal(noAds, Level.buttonNoAds.transform.position.x, 1);
		Assert.True(Level.settingsMenu.activeSelf && Level.buttonNoAds.activeSelf && !Level.gameOverMenu.activeSelf);
		Assert.Equal(1, AudioListener.volume);
		// The mute animation loops while the sound is on and plays once after muting sets the
		// volume to 0.
		Assert.Equal(WrapMode.Loop, mute.wrapMode);
		Run("click OnMute");
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal(WrapMode.Once, mute.wrapMode);
		GameObject panel = Level.infoMenu.GetComponent<MenuAnimated>().userObject;
		Run("click OnInfo", "wait 0.6");
		Assert.True(Level.infoMenu.activeSelf && !Level.settingsMenu.activeSelf);
		// The info panel grows to full scale when it opens and shrinks back to zero on Back.
		Assert.Equal(Vector3.one, panel.transform.localScale);
		Run("click OnBack", "wait 0.6");
		Assert.True(Level.gameOverMenu.activeSelf && !Level.infoMenu.activeSelf);
		Assert.Equal(Vector3.zero, panel.transform.localScale);
		// Back on the game-over screen, the roulette button sits exactly at the position stored
		// for it in the buttons map.
		Assert.Equal(Level.gameOverMenu.GetComponent<MenuAnimated>().buttons[Level.buttonRoulette], Level.buttonRoulette.transform.position);
	}

	[Fact]
	public void UnavailableButtonsShakeWhereTheButtonTheyStandForIs() {
		// Setting lastAdTime to now puts the ad on cooldown, so the game-over screen shows its
		// unavailable button.
		GlobalManager.lastAdTime = System.DateTime.Now;
		StartRound();
		Lose();
		MenuAnimated menu = Level.gameOverMenu.GetComponent<MenuAnimated>();
		float ad = menu.buttons[Level.buttonAd].x, roulette = menu.buttons[Level.buttonRoulette].x;
		Run("click OnButtonUnavailableAd", "wait 0.2");
		// 0.2 s into the shake the button is 5 to 15 units right of its slot, and 0.6 s after the
		// next click both unavailable buttons are back on their slots to one decimal.
		Assert.InRange(Level.buttonAdUnavailable.transform.position.x - ad, 5, 15);
		Run("click OnButtonUnavailable", "wait 0.6");
		Assert.Equal(ad, Level.buttonAdUnavailable.transform.position.x, 1);
		Assert.Equal(roulette, Level.buttonRouletteUnavailable.transform.position.x, 1);
	}

	[Fact]
	public void ShareRateFacebookAndMailOpenTheirPages() {
		StartRound();
		Lose();
		Run("click OnShare", "click OnRate", "click OnSettings", "wait 0.6", "click OnInfo", "wait 0.6", "click OnFb", "click MailTo");
		// Share is checked through the Android call chain it prints, the other three through the
		// [open] line of each page.
		Assert.Contains("currentActivity.startActivity(android.content.Intent.createChooser)", Printed);
		Assert.Contains("[open] market://details?id=" + GlobalManager.ANDROID_PACKAGE_NAME, Printed);
		Assert.Contains("[open] https://www.facebook.com/", Printed);
		Assert.Contains("[open] mailto:", Printed);
	}

	[Fact]
	public void NoAdsIsOnlyGivenOnceTheStorePaysAndIsRestored() {
		StartRound();
		Lose();
		// While the store does not pay, neither buying nor restoring sets no_ads, and the button
		// is still there when the settings reopen.
		Run("click OnSettings", "wait 0.6", "click OnNoAds", "wait 0.1", "click OnRestorePurchases", "click OnBack", "wait 0.6", "click OnSettings", "wait 0.6");
		Assert.False(ObscuredPrefs.GetBool("no_ads"));
		Assert.True(Level.buttonNoAds.activeSelf);
		StandInStore.pays = true;
		Run("click OnNoAds", "wait 0.1", "click OnBack", "wait 0.6", "click OnSettings");
		Assert.True(ObscuredPrefs.GetBool("no_ads"));
		Assert.False(Level.buttonNoAds.activeSelf);
		// With the pref cleared, restoring must set no_ads again now that a purchase has gone
		// through.
		ObscuredPrefs.SetBool("no_ads", false);
		Run("wait 0.6", "click OnRestorePurchases");
		Assert.True(ObscuredPrefs.GetBool("no_ads"));
	}

	[Fact]
	public void TheLeaderboardShowsTheReportedScore() {
		StartRound();
		Run("hit platform");
		Lose();
		Run("click OnLeaderboard");
		// One hit platform scores 1, and the leaderboard line pairs that score with the
		// leaderboard id.
		Assert.Matches("\\[leaderboard\\] .*1 on " + GlobalManager.GOOGLE_LEADERBOARD_ID, Printed);
	}

	[Fact]
	public void TheBackKeyQuits() {
		Run("wait 0.1", "key escape");
		Assert.True(Host.quit);
	}

	[Fact]
	public void PauseEndsTheAnalyticsSessionAndResumeStartsANewOne() {
		Run("wait 0.1", "pause");
		// One pause ends the session once, and resume starts a second session, the first having
		// come from boot.
		Assert.Equal(1, Count(Printed, "[flurry] session end"));
		Run("resume");
		Assert.Equal(2, Count(Printed, "[flurry] session start"));
	}

	[Fact]
	public void TheButtonsLeadToCharacterSelectionAndTheRoulette() {
		Load("MainScene");
		Run("click OnCharacterSelect", "wait 0.3");
		Assert.Equal("CharSelectionScene", SceneManager.GetActiveScene().name);
		StartRound(("coins", 100));
		Lose();
		Run("click OnRoulette", "wait 0.3");
		Assert.Equal("RouletteScene", SceneManager.GetActiveScene().name);
		// In the roulette scene the CharacterManager's button reads 100.
		Assert.Equal("100", Characters.button.GetComponentInChildren<Text>().text);
	}
}
