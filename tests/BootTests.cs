/*
 * Boots the game once and checks the result: the Menu scene is loaded, its texts are set, the
 * loading HUD exists and no VD_GameLoader remains.
 */
using UnityEngine;
using Xunit;

public class BootTests {
	
	[Fact]
	public void BootRunsAllStepsAndLoadsTheMenu() {
		GameFixture.Boot();
		
		Assert.Equal("Menu", Application.loadedLevelName);
		VD_TextManager textManager = GameFixture.Find<VD_TextManager>();
		Assert.Equal("Voice", textManager.GetText("Menu", "voice").GetText());
		Assert.NotNull(GameObject.Find("HudLoading"));
		Assert.Null(GameFixture.Find<VD_GameLoader>());
	}
}
