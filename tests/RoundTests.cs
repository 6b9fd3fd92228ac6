/*
 * Plays rounds in MainScene and checks the gameplay: the pre-game and tutorial starts, the branch,
 * the platforms and coins drawn from pools, the legs, scoring and milestones, the bird, losing,
 * revives, restarts, the camera and the scrolling cloud. Tests move the apple with roll, move,
 * press and hit commands, wait in simulated seconds, then read the LevelManager, the
 * AppleController and objects found by type. The revive tests seed Random to make a draw pass, so
 * their outcome depends on the stub generator's sequence.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class RoundTests : GameTest {
	static PlatformController[] Platforms() {
		// The platforms are sorted by x, so neighbours in the array are neighbours in the level.
		return Object.FindObjectsOfType<PlatformController>().OrderBy(p => p.transform.position.x).ToArray();
	}

	[Fact]
	public void RoundSetupShowsThePreGameMenuAndAFirstPlatformAheadOfTheApple() {
		Load("MainScene", ("coins", 12));
		Assert.True(Level.preGameMenu.activeSelf);
		Assert.False(Level.inGameMenu.activeSelf || Level.gameOverMenu.activeSelf);
		Assert.Equal("12", Level.coinText.text);
		// The first Text under the coin text's parent must also read 12.
		Assert.Equal("12", Level.coinText.transform.parent.GetComponentInChildren<Text>().text);
		// The first platform lies 6 units right of the apple, to three decimals.
		Assert.Equal(Level.character.transform.position.x + 6, Platforms()[0].transform.position.x, 3);
		Assert.Contains("worm2", Level.character.GetComponentsInChildren<Animator>()[0].triggers);
	}

	[Fact]
	public void TheTutorialRoundStartsByItselfWithTheTapSignAndIgnoresStartGame() {
		// Without Load, tutorialFinished is never set to 1, so the round is the tutorial one and
		// starts within a second.
		Run("wait 1");
		Level.StartGame();
		Assert.True(Level.inGameMenu.activeSelf && Level.tapSign.activeSelf);
		// The StartGame call was ignored, because the start button is still active.
		Assert.True(Level.buttonStartGame.activeSelf);
		Assert.Contains("Snap", Apple.snappingWorm.GetComponent<Animator>().triggers);
		Run("tap");
		Assert.False(Level.tapSign.activeSelf);
	}

	[Fact]
	public void StartGameHidesThePreGameMenuAndLoosensTheBranchAfterFiveSeconds() {
		StartRound();
		Assert.True(Level.inGameMenu.activeSelf);
		Assert.False(Level.preGameMenu.activeSelf || Level.buttonStartGame.activeSelf);
		Run("wait 4");
		// StartRound's 1 s plus these 4 make five seconds; by then the branch joint is gone and
		// the branch's SpringJoint2D distance is 8.
		Assert.Null(Level.branchJoint);
		Assert.Equal(8, Object.FindObjectOfType<BranchController>().GetComponent<SpringJoint2D>().distance);
	}

	[Fact]
	public void PlatformsKeepComingFromThePoolsAndLeaveAGapBetweenThem() {
		StartRound();
		Run("roll 12 0", "wait 20");
		// Rolling right for 20 s keeps drawing platforms, more than 14 creations in all.
		Assert.True(Count(Printed, "create platform") > 14);
		PlatformController[] platforms = Platforms();
		Assert.Contains(platforms, p => p.transform.position.x > Level.character.transform.position.x);
		for (int i = 1; i < platforms.Length; i++) {
			PlatformController a = platforms[i - 1], b = platforms[i];
			// The gap is the distance between centres less half of each platform's width plus
			// height; centres 10 apart with sums 4 and 6 give 10 - 5 = 5, which lies within 1.9 to
			// 7.21.
			float gap = b.transform.position.x - a.transform.position.x - (a.width + a.height + b.width + b.height) / 2;
			Assert.InRange(gap, 1.9f, 7.21f);
			// Each collider is as wide as its platform's width plus height.
			Assert.Equal(b.width + b.height, b.GetComponent<BoxCollider2D>().size.x, 3);
		}
	}

	[Fact]
	public void WhenThePoolRunsDryNoPlatformIsMade() {
		// A very wide screen asks for more platforms than the pools hold; the width goes back to
		// 1920 even if the round fails.
		Screen.width = 100000;
		try {
			StartRound();
			Run("wait 1");
		} finally {
			Screen.width = 1920;
		}
		// Seven platforms exist and seven were created, so once the pool is empty no further
		// platform is made.
		Assert.Equal(7, Platforms().Length);
		Assert.Equal(7, Count(Printed, "create platform"));
	}

	[Fact]
	public void APressEjectsTheLegsAndAReleaseHidesThem() {
		StartRound(("charType", 2));
		// j1's distance before the press is the hidden length that both legs must then exceed.
		float hidden = Apple.j1.distance;
		Run("press");
		Assert.True(Apple.ejected);
		Assert.True(Apple.j1.distance > hidden && Apple.j2.distance > hidden);
		Assert.Contains("[sound] shaolinEject2", Printed);
		Run("release");
		Assert.False(Apple.ejected);
		Assert.Contains("[sound] shaolinHide", Printed);
	}

	[Fact]
	public void EachNewPlatformScoresOnceAndABestScoreShowsTheMessageOnce() {
		StartRound(("bestScore", 1));
		Run("hit platform", "hit platform");
		// Two hits on the same platform score only once.
		Assert.Equal(1, Level.score);
		Run("move 30 0", "hit platform");
		Assert.Equal("2", Level.scoreText.text);
		// Score 2 beats the saved best of 1, so it is stored and the message shown; the third
		// platform beats the best again, yet the message sound plays only once.
		Assert.Equal(2, PlayerPrefs.GetInt("bestScore"));
		Assert.Equal("New high score!", Level.message.GetComponent<Text>().text);
		Run("move 30 0", "hit platform");
		Assert.Equal(1, Count(Printed, "[sound] message"));
	}

	[Fact]
	public void MilestonesAreLoggedOnceWhenTheScoreReachesThem() {
		StartRound();
		for (int i = 0; i < 7; i++) {
			// Each pass moves 25 units right so that every hit is on a new platform, and the score
			// reaches 7.
			Run("move 25 0", "wait 0.1", "hit platform");
		}
		Assert.Equal(7, Level.score);
		// Only one "5 reached" line is printed even though the score goes past 5.
		Assert.Equal(1, Count(Printed, "5 reached"));
	}

	[Fact]
	public void CoinsLieOverTheGapsArePickedUpAndGoBackToTheirPool() {
		StartRound(("coins", 3));
		Run("roll 12 0", "wait 4", "roll 0 0");
		// The coin nearest the apple after 4 s of rolling.
		CoinController coin = Object.FindObjectsOfType<CoinController>().OrderBy(c => (c.transform.position - Level.character.transform.position).magnitude).First();
		// It lies at least 2 units up, over a gap.
		Assert.True(coin.transform.position.y >= 2);
		Run("hit coin");
		Assert.Equal(4, PlayerPrefs.GetInt("coins"));
		Assert.Equal("4", Level.coinText.text);
		// A second hit on the same coin adds nothing, so coins stay at 4, and 0.6 s later the coin
		// is inactive, back in its pool.
		Run("hit coin", "wait 0.6");
		Assert.Equal(4, LevelManager.coins);
		Assert.False(coin.gameObject.activeSelf);
		Run("roll 12 0", "wait 5");
		// After 5 more seconds no coin is left more than 21 units behind the apple.
		Assert.DoesNotContain(Object.FindObjectsOfType<CoinController>(), c => c.transform.position.x < Level.character.transform.position.x - 21);
	}

	[Fact]
	public void TheBirdCarriesTheAppleForCoinsAndDropsItOnTheUpperFloorAndBack() {
		StartRound();
		Level.SendMessage("GenerateBird");
		Run("hit bird");
		// Without a press the bird does not catch the apple; with one it does and the legs are
		// pulled in.
		Assert.False(Apple.catched);
		Run("press", "hit bird");
		Assert.True(Apple.catched && !Apple.ejected);
		Run("wait 2.2");
		// Being carried for 2.2 s earns 3 coins, and the drop brings the total to 8.
		Assert.Equal(3, LevelManager.coins);
		Run("move 0 17", "wait 4");
		Assert.False(Apple.catched);
		Assert.Equal(8, LevelManager.coins);
		float appleY = Level.character.transform.position.y;
		// The drop leaves a platform 8 units below the apple.
		Assert.Contains(Platforms(), p => Mathf.Abs(p.transform.position.y - (appleY - 8)) < 0.01f);
		Run("move 0 -12", "wait 0.1");
		// Back down at y 0, a platform stands 3 units right of the apple.
		Assert.Contains(Platforms(), p => p.transform.position == new Vector3(Level.character.transform.position.x + 3, 0));
		Run("wait 2");
		// The coins stay at 8 afterwards, so the bird pays nothing more.
		Assert.Equal(8, LevelManager.coins);
	}

	[Fact]
	public void FallingLosesTheRoundShowsTheGameOverScreenAndReportsTheScore() {
		StartRound(("bestScore", 5));
		Run("hit platform", "wait 3");
		Lose();
		Assert.True(Level.gameOverMenu.activeSelf);
		// Score 1 does not beat the best of 5, so the label reads Top 5.
		Assert.Equal("Top 5", Level.bestScoreText.text);
		Assert.Contains("1 on " + GlobalManager.GOOGLE_LEADERBOARD_ID, Social.scores);
		// The camera's orthographic size is 4, to two decimals.
		Assert.Equal(4, Level.cameraMain.orthographicSize, 2);
		Assert.True(Level.buttonRouletteUnavailable.activeSelf);
		// The roulette stays unavailable, with 0 of the 100 coins it needs.
		Assert.Equal("0/100", Level.buttonRouletteUnavailable.GetComponentInChildren<Text>().text);
		Run("wait 3");
		// Three more seconds bring no second report.
		Assert.Equal(1, Count(Printed, "Reporting score"));
	}

	[Fact]
	public void TheTutorialEndsWithItsGameOverAndSavesNoBestScore() {
		Run("wait 1", "hit platform");
		Lose();
		Assert.True(Level.gameOverMenu.activeSelf);
		// The tutorial's game over hides the best-score text and leaves bestScore at 0.
		Assert.False(Level.bestScoreText.gameObject.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialFinished"));
		Assert.Equal(0, PlayerPrefs.GetInt("bestScore"));
	}

	[Fact]
	public void TheReviveCountdownEndsInTheGameOverScreen() {
		StartRound();
		// With this seed the revive offer's draw passes.
		Run("roll 0 -10", "seed 2", "wait 2");
		Assert.True(Level.reviveMenu.activeSelf);
		Text count = Object.FindObjectOfType<SpinnerRing>().text;
		Assert.Equal("3", count.text);
		Run("wait 1");
		// The count goes 3, then 2, then 0 after three seconds in all, and the game-over screen
		// waits another 1.5 s, by which time the ring is gone.
		Assert.Equal("2", count.text);
		Run("wait 2");
		Assert.Equal("0", count.text);
		Assert.False(Level.gameOverMenu.activeSelf);
		Run("wait 1.5");
		Assert.True(Level.gameOverMenu.activeSelf);
		Assert.Null(Object.FindObjectOfType<SpinnerRing>());
	}

	[Fact]
	public void ARevivePutsTheAppleBackOnAPlatformAndIsOfferedOnceAndTheNextAdPaysCoins() {
		StartRound();
		Run("roll 0 -10", "seed 2", "wait 2", "click ShowAdForRevive", "wait 0.1");
		Assert.True(Apple.reviveUsed && Apple.justRevived);
		Assert.True(Level.character.transform.position.y > 0);
		Run("roll 2 -1", "wait 0.1");
		Assert.False(Apple.justRevived);
		// A platform at y 0 whose left edge, x less half its width, lies left of the apple shows
		// that the apple landed on one.
		Assert.Contains(Platforms(), p => p.transform.position.y == 0 && p.transform.position.x - p.width / 2 < Level.character.transform.position.x);
		// The second fall uses the same seed, yet no revive is offered because it was already
		// used, so game over comes with no ring.
		Run("wait 4", "roll 0 -20", "seed 2", "wait 6");
		Assert.True(Level.gameOverMenu.activeSelf);
		Assert.False(Level.gameOverMenu.activeSelf && Object.FindObjectOfType<SpinnerRing>());
		// Waiting 181 s lets the rewarded ad be shown, and it pays AD_REWARD on 0 coins.
		Run("wait 181", "click ShowRewardedAd", "wait 0.1");
		Assert.Equal(GlobalManager.AD_REWARD, LevelManager.coins);
		// Revive ran only once in the whole round.
		Assert.Equal(1, Count(Printed, "levelManager Revive"));
	}

	[Fact]
	public void AfterAGameOverAndARestartTheOldAppleIsReleased() {
		StartRound();
		GameObject old = Level.character;
		Lose();
		// Until the restart the GlobalManager still holds the lost apple; afterwards that
		// reference is null and the manager has no children.
		Assert.Equal(old, GlobalManager.GetInstance().character);
		Run("click LaunchRestart", "wait 0.5");
		Assert.NotEqual(old, Level.character);
		Assert.Null(GlobalManager.GetInstance().character);
		Assert.Equal(0, GlobalManager.GetInstance().transform.childCount);
	}

	[Fact]
	public void TheCameraFollowsTheApple() {
		StartRound();
		Run("move 20 5", "wait 5");
		CameraManager follow = Level.cameraMain.GetComponent<CameraManager>();
		Vector3 camera = follow.transform.position, apple = Level.character.transform.position;
		// The camera stays offsetX from the apple on x, and on y between 1 below the apple and
		// offsetY above it.
		Assert.Equal(apple.x + follow.offsetX, camera.x, 1);
		Assert.InRange(camera.y, apple.y - 1, apple.y + follow.offsetY);
	}

	[Fact]
	public void TheCloudScrollsItsTextureOffset() {
		Material material = Object.FindObjectOfType<CloudController>().GetComponent<MeshRenderer>().sharedMaterial;
		material.mainTextureOffset = new Vector2(5, 5);
		Run("wait 0.1");
		float before = material.mainTextureOffset.x;
		Run("wait 1");
		// One second lowers the x offset by about 0.02, while x stays within 0 and the texture
		// scale and y stays 0.
		Assert.InRange(before - material.mainTextureOffset.x, 0.019f, 0.021f);
		Assert.InRange(material.mainTextureOffset.x, 0, material.mainTextureScale.x);
		Assert.Equal(0, material.mainTextureOffset.y);
	}
}
