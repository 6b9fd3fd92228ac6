/*
 * Drives the character selection and roulette scenes and checks the ring of characters, the saved
 * charType pref, the unlock record and the purchase flow. Each test loads a scene with chosen
 * prefs through GameTest's Load, then steps the game with text commands such as drag, click and
 * wait. It reads the results back through the CharacterManager found in the scene, ObscuredPrefs
 * and GlobalManager.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class CharacterTests : GameTest {
	/// <summary>
	/// The ring is taken as the second child of the parent of the CharacterManager's object, so
	/// this depends on that order in the scene's hierarchy.
	/// </summary>
	static Transform Ring { get { return Characters.transform.parent.GetChild(1); } }

	/// <summary>
	/// Index in Scenes.CharNames of the title now shown, or -1 if the title matches no name.
	/// </summary>
	static int Shown { get { return Array.IndexOf(Scenes.CharNames, Characters.wormsTitle.text); } }

	[Fact]
	public void TheRingShowsTenCharactersWithTheSavedOneInFront() {
		Load("CharSelectionScene", ("charType", 3));
		Run("wait 0.1");
		Assert.Equal(10, Ring.childCount);
		Assert.Equal("Nerd", Characters.wormsTitle.text);
		Transform front = Ring.GetChild(3);
		for (int i = 0; i < 10; i++) {
			// With charType 3 saved, child 3 must be the one nearest the camera: no child lies
			// more than 0.001 in front of it on z.
			Assert.True(front.position.z <= Ring.GetChild(i).position.z + 0.001f);
		}
		// The type is read from the second SnappingWorm found under the front slot.
		Assert.Equal(3, front.GetComponentsInChildren<SnappingWorm>()[1].charType);
		Assert.False(Characters.button.activeSelf);
		Assert.Equal("$0.99", Characters.buttonBuy.GetComponentInChildren<Text>().text);
	}

	[Fact]
	public void ADragTurnsTheRingToAnotherCharacterAndItRestsOnASlot() {
		Load("CharSelectionScene");
		Run("drag -300", "wait 3");
		Assert.NotEqual(0, Shown);
		// Ten slots make one every 36 degrees, so the angle's remainder is checked at both ends; a
		// stop at 35.7 and one at 0.3 both count as resting on a slot.
		float rest = Ring.eulerAngles.y % 36;
		Assert.True(rest < 0.6f || rest > 35.4f);
	}

	[Fact]
	public void SelectSavesTheShownCharacterForTheNextRound() {
		// Fifteen 1s unlock every character, so whichever one the drag lands on can be selected.
		ObscuredPrefs.SetString("characters", "111111111111111");
		Load("CharSelectionScene", ("charType", 1));
		Run("drag -300", "wait 3");
		int shown = Shown;
		Run("click OnSelectChar", "wait 0.3");
		Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
		Assert.Equal(shown, ObscuredPrefs.GetInt("charType"));
		Assert.Equal(shown, Apple.charType);
	}

	[Fact]
	public void BackKeepsTheCharacterChosenBefore() {
		Load("CharSelectionScene", ("charType", 4));
		Run("drag -300", "wait 3", "click OnBack", "wait 0.3");
		Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
		Assert.Equal(4, ObscuredPrefs.GetInt("charType"));
	}

	[Fact]
	public void TheRouletteUnlocksTheCharacterItStopsOnForItsCost() {
		Load("RouletteScene", ("coins", 150));
		// With this seed the wheel stops on character 1.
		Run("seed 3", "click RunRoulette");
		// 150 coins less 100 leaves 50, already taken at the click and before the wheel stops.
		Assert.Equal(50, ObscuredPrefs.GetInt("coins"));
		Run("wait 30");
		Assert.True(GlobalManager.IsCharacterAvailable(1));
		Assert.Equal(1, ObscuredPrefs.GetInt("charType"));
		Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void TheRouletteStoppingOnAnOwnedCharacterGoesBackWithNoRefund() {
		ObscuredPrefs.SetString("characters", "111111111111111");
		Load("RouletteScene", ("coins", 100), ("charType", 2));
		Run("click RunRoulette", "wait 30");
		// All 100 coins are gone and charType stays 2, so an owned result gives nothing back.
		Assert.Equal(0, ObscuredPrefs.GetInt("coins"));
		Assert.Equal(2, ObscuredPrefs.GetInt("charType"));
		Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void BuyingACharacterUnlocksItOnlyWhenPaidAndItsParticlesRemoveThemselves() {
		Load("CharSelectionScene", ("charType", 2));
		Run("click BuyCharacter");
		// A SpinnerRing exists right after the click and is gone 0.1 s later, with the buy button
		// still shown and the character still locked.
		Assert.NotNull(Object.FindObjectOfType<SpinnerRing>());
		Run("wait 0.1");
		Assert.Null(Object.FindObjectOfType<SpinnerRing>());
		Assert.True(Characters.buttonBuy.activeSelf && !Characters.button.activeSelf);
		Assert.False(GlobalManager.IsCharacterAvailable(2));
		// GameTest resets pays to false, so the first purchase fails; setting it here lets the
		// second one complete.
		StandInStore.pays = true;
		Run("click BuyCharacter", "wait 0.1");
		Assert.True(GlobalManager.IsCharacterAvailable(2));
		Assert.True(Characters.button.activeSelf && !Characters.buttonBuy.activeSelf);
		Assert.NotNull(Object.FindObjectOfType<JuiceController>());
		// The JuiceController objects made on the unlock must have removed themselves within 2 s.
		Run("wait 2");
		Assert.Null(Object.FindObjectOfType<JuiceController>());
	}
}
