using System;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace IxnoDex.Tests
{
    public class MainPageTests : AppTest
    {
        [Fact]
        public void ShowsServerNoticesRoutesAndVersion()
        {
            var notices = Get<Label>("InfoMessage");
            Assert.True(notices.IsVisible);
            Assert.Equal(string.Join(Environment.NewLine, Server.Data.Messages.Select(m => "- " + m)), notices.Text);
            Assert.Equal(new[] { 11, 12 }, ((MainPage)Page).Routers.Select(r => r.Id));
            Assert.Equal(new[] { "Hà Nội - Hải Phòng Limo", "Hải Phòng - Hà Nội Limo" }, Get<Picker>("fromPoint").Items);
            Assert.Equal("Version: " + typeof(App).Assembly.GetName().Version, Text("VersionNameLabel"));
        }

        [Fact]
        public void HidesNotices_WhenServerHasNoneOrCannotBeReached()
        {
            Server.Data.Messages.Clear();
            Server.Data.EngMessages.Clear();
            StartApp();
            Assert.False(Get<Label>("InfoMessage").IsVisible);

            Server.App.StopAsync().Wait();
            StartApp();
            Assert.False(Get<Label>("InfoMessage").IsVisible);
        }

        [Fact]
        public void LanguageButton_TurnsMainAndNextPagesToEnglishAndBack()
        {
            Run(Get<ImageButton>("LanguageButton").SendClicked);
            Assert.Equal("Search buses", Get<Button>("NextScreen").Text);
            Assert.Equal("North-South tickets", Get<Button>("BacNamSelectShift").Text);
            Assert.StartsWith("- " + Server.Data.EngMessages[0], Text("InfoMessage"));
            OpenShifts();
            Assert.Equal("Select buses", Page.Title);
            Assert.StartsWith("Departure date: ", Text("DateSelected"));

            Back();
            Run(Get<ImageButton>("LanguageButton").SendClicked);
            Assert.Equal("Tìm chuyến", Get<Button>("NextScreen").Text);
            Assert.StartsWith("- " + Server.Data.Messages[0], Text("InfoMessage"));
            OpenShifts();
            Assert.Equal("Chọn chuyến", Page.Title);
        }
    }
}
