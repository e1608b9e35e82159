using System.IO;
using Xunit;

namespace FlowerGarden.Tests
{
	public class LaunchTests
	{
		[Fact]
		public void FirstStartCreatesTheDefaultGardenAndQuitSavesIt()
		{
			GameRun.StartFresh();
			Assert.True(GameRun.Data.m_garden.m_plantGroups[4].m_active);
			Host.Quit();
			Assert.True(File.Exists(GameRun.SavePath("Pot04.bin")));
			Assert.True(File.Exists(GameRun.SavePath("State.bin")));

			GameRun.Restart();
			Assert.True(GameRun.Data.m_garden.m_plantGroups[4].m_active);
			Host.Quit();
		}
	}
}
