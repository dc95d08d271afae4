/*
 * Starts the program on an empty temporary data folder, then checks the callbacks made during
 * start, the savedata folder created under packages, and that later frames run without logged
 * errors.
 */
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartAnswersInitResourceManagerAndIsReady()
	{
		using (HostFixture host = new HostFixture())
		{
			Assert.Single(host.Calls("onInitVrSurface"));
			// A new data folder has nothing to reset: (isNeedReset, isVr).
			Assert.Equal(2, host.Calls("onResetState").Count);
			Assert.Equal(new[] { "false", "false" }, host.Calls("onResetState")[0].Args);
			Assert.Equal(new[] { "false", "true" }, host.Calls("onResetState")[1].Args);
			Assert.Single(host.Calls("OnInitVideoTexture"));
			Assert.Single(host.Calls("OnUnity3dReady"));
			Assert.True(Directory.Exists(Path.Combine(host.PackageFolder, "savedata")));
			// Runs frames after start, so an error logged while updating fails the test as well as
			// one logged during start.
			host.Step(30);
			host.AssertNoErrors();
		}
	}
}
