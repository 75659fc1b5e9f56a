using Xunit;

namespace BusArrivals.Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherOpensFavourites()
        {
            using (var app = new AppSession())
            {
                var screen = app.Screen();
                Assert.Contains("== MainActivity ==", screen);
                Assert.Contains("title: Favourites", screen);
                Assert.Contains("buttonnearby", screen);
            }
        }
    }
}
