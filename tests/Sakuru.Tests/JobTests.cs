using Sakuru.Scenes;
using Sakuru.Settings;
using Xunit;

namespace Sakuru.Tests
{
    public class JobTests : GameTest
    {
        [Fact]
        public void LaunchRunsTheMainMenuWithTheBestScoreAndCountsTheLaunch()
        {
            Save(s => { s.BestScore = 42; s.RateCounter = 3; });

            var device = Launch();
            device.Wait(0.1);

            Assert.Equal("42", Running<MainMenuScene>().BestScore.Text);
            Assert.Contains("CCLabelTTF \"42\" size 64", device.Screen());
            Assert.Equal(4, new AppSettings().RateCounter);
        }
    }
}
