/*
 * Runs the whole start-up through Program.run and checks that it reaches the main menu and writes
 * the saves, prefs and achievements files into the test's own data folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void startReachesMainMenuWithSavesWritten () {
		Assert.True (Program.run ());
		Assert.Equal ("main_menu", Application.loadedLevelName);
		Assert.True (File.Exists (file ("saves.xml")));
		Assert.True (File.Exists (file ("prefs.xml")));
		Assert.True (File.Exists (file ("achievements.xml")));
		Assert.Empty (Engine.Exceptions);
	}
}
