/*
 * Checks that the app starts on a login page with both entries, a login button and no alert, and
 * that the side menu lists its six entries and opens one of them.
 */
using Xunit;

namespace ralvoria.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void StartShowsLoginAndTheSideMenuOpensItsPages()
        {
            var login = Phone.Screen();
            Assert.Contains("== Login ==", login);
            Assert.Contains("entry txt_username:", login);
            Assert.Contains("entry txt_password:", login);
            Assert.Contains("button: Login", login);
            Assert.DoesNotContain("[alert]", login);

            var menu = Do("menu");
            foreach (var entry in new[] { "Shop", "O Level Content", "A Level Content", "Job Adverts", "Online Resources", "Subscription" })
                Assert.Contains("- " + entry, menu);

            Assert.Contains("== Job Adverts ==", Do("tap Job Adverts"));
        }
    }
}
