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
			Assert.Equal(2, host.Calls("onResetState").Count);
			Assert.Single(host.Calls("OnInitVideoTexture"));
			Assert.Single(host.Calls("OnUnity3dReady"));
			Assert.True(Directory.Exists(Path.Combine(host.PackageFolder, "savedata")));
			host.Step(30);
			host.AssertNoErrors();
		}
	}
}
