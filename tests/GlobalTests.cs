/*
 * Checks GlobalManager on its own: the instance made at boot, sounds and background music played
 * by name, the per-character unlock string, the iOS version parser and scene preloading. The tests
 * call the manager's static and instance members directly and read the log lines it prints through
 * Printed.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GlobalTests : GameTest {
	[Fact]
	public void BootSignsInStartsAnalyticsFetchesAnAdAndKeepsTheManagerAcrossScenes() {
		GlobalManager first = GlobalManager.GetInstance();
		Run("wait 0.1");
		Assert.Contains("You've successfully logged in", Printed);
		Assert.Contains("[flurry] session start", Printed);
		Assert.Contains("[ads] rewarded ad fetched", Printed);
		Host.LoadScene("CharSelectionScene");
		// The same instance must survive the scene load and hold one name for each character.
		Assert.Same(first, GlobalManager.GetInstance());
		Assert.Equal(GlobalManager.totalChars, first.charNames.Length);
	}

	[Fact]
	public void SoundsPlayByNameAndTheMusicKeepsItsTrack() {
		GlobalManager gm = GlobalManager.GetInstance();
		gm.PlaySound("coin");
		Assert.Contains("[sound] dzin0", Printed);
		Assert.Throws<KeyNotFoundException>(() => gm.PlaySound("unknown"));
		gm.PlayBgr("bgr0");
		// While bgr0 plays, asking for kar leaves the clip as it is; kar starts, as clip kar0,
		// only after PlayBgr(null) has stopped the music.
		gm.PlayBgr("kar");
		Assert.Equal("bgr0", gm.audioBgr.clip.name);
		Assert.True(gm.audioBgr.isPlaying && gm.audioBgr.loop);
		gm.PlayBgr(null);
		Assert.False(gm.audioBgr.isPlaying);
		gm.PlayBgr("kar");
		Assert.Equal("kar0", gm.audioBgr.clip.name);
	}

	[Fact]
	public void UnlockRecordsKeepOneDigitPerCharacter() {
		Assert.True(GlobalManager.IsCharacterAvailable(0));
		Assert.False(GlobalManager.IsCharacterAvailable(1));
		GlobalManager.makeCharacterAvailable(3);
		// Character 0 starts unlocked, and unlocking 3 sets the fourth of fifteen digits, giving
		// 100100000000000.
		Assert.Equal("100100000000000", ObscuredPrefs.GetString("characters"));
		Assert.True(GlobalManager.IsCharacterAvailable(3));
		// Index 15 is one past the fifteen digits, so both reading and writing it throw.
		Assert.Throws<IndexOutOfRangeException>(() => GlobalManager.IsCharacterAvailable(15));
		Assert.Throws<ArgumentOutOfRangeException>(() => GlobalManager.makeCharacterAvailable(15));
	}

	[Theory]
	[InlineData("iPhone OS 9.3.2", 9)]
	[InlineData("iPhone OS 12.1", 12)]
	[InlineData("iPhone OS 8", 8)]
	[InlineData("iPhone OS .5", 0)]
	[InlineData("Android OS 10", 0)]
	public void GetIOSVersionGivesTheMajorVersion(string system, float version) {
		string saved = SystemInfo.operatingSystem;
		SystemInfo.operatingSystem = system;
		try {
			Assert.Equal(version, GlobalManager.GetIOSVersion());
		} finally {
			// The static is put back even when the assert fails, so the next test sees the saved
			// value.
			SystemInfo.operatingSystem = saved;
		}
	}

	[Fact]
	public void APreloadedSceneWaitsForActivation() {
		GlobalManager.GetInstance().PreloadScene("RouletteScene");
		Run("wait 1");
		// A full second after the preload the active scene has still not changed.
		Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
	}
}
